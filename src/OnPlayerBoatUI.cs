/*
 * Keeps this UI above the raft and shows the remaining travel time as mm:ss while travelling;
 * otherwise the text is empty. Start takes the raft transform from RaftMover and the travel module
 * from shared logic.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using TMPro;
using UnityEngine;

public class OnPlayerBoatUI : MonoBehaviour
{
    [SerializeField] private Vector3 _buttonOffset = new Vector3(0, 5, 0);
    [SerializeField] private Vector3 _timerOffset = new Vector3(0, 3, 0);
    [SerializeField] private TextMeshProUGUI _timerText;
    
    private Transform _buttonTarget;
    private RectTransform _ourTransform;
    private Camera _mainCam;
    private RaftTravelModule _travelModule;

    void Start()
    {
        _mainCam = Camera.allCameras[0];
        _ourTransform = GetComponent<RectTransform>();
        _buttonTarget = RaftMover.instance.transform;
        _travelModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<RaftTravelModule>();
    }

    Vector3 newPos; 
    Quaternion _lookRotation;
    
    private void LateUpdate()
    {
        newPos = _mainCam.WorldToScreenPoint(_buttonTarget.position + _buttonOffset);
        _ourTransform.position = newPos;

        if (_travelModule.GetIsTravel())
        {
            var time = _travelModule.GetTimeLeft();
            // Adds a leading zero to values under 10. A whole-number time of 65 gives 01:05.
            string minutes = time / 60 < 10 ? "0" : string.Empty;
            string seconds = time % 60 < 10 ? "0" : string.Empty;
            _timerText.text = $"{minutes}{time / 60}:{seconds}{time % 60}";

            // The timer uses its own offset and is repositioned only while the raft is travelling.
            _timerText.transform.position = _mainCam.WorldToScreenPoint(_buttonTarget.position + _timerOffset);    
        }
        else
        {
            _timerText.text = string.Empty;
        }
    }
}
