/*
 * Text label that follows an island on screen and also acts as a button. Initialize stores the
 * target and island and returns the label, so the caller writes its text. Update moves it using
 * the fields set by Initialize, so Initialize must run before the first Update. A click works like
 * the island icons: it plays a sound, may open trip information and moves the camera.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using Core.GlobalMap;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OnIslandTimer : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _text;
    [SerializeField] private Vector3 _offset = new Vector3(0, 10, 0);
    
    private Transform _buttonTarget;
    private RectTransform _ourTransform;
    private Camera _mainCam;
    private AreaIsland _currentIsland;

    private Button _button;

    private void Awake()
    {
        _button = GetComponent<Button>();
        // Adds a Button when the object has none, so any label object can receive clicks.
        if (!_button)
            _button = gameObject.AddComponent<Button>();
        _button.onClick.AddListener(OnButtonClick);
    }

    public TextMeshProUGUI Initialize(Transform target, AreaIsland island, Vector3 addedOffsetPos)
    {
        _buttonTarget = target;
        _ourTransform = GetComponent<RectTransform>();
        _mainCam = Camera.allCameras[0];
        _currentIsland = island;
        // Accumulates onto the serialized offset, so calling Initialize twice adds the offset
        // twice.
        _offset += addedOffsetPos;
        return _text;
    }

    private void Update()
    {
        _ourTransform.position = _mainCam.WorldToScreenPoint(_buttonTarget.position + _offset);
    }
    
    private void PlayGUISound()
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySound("GUI (1)");
    }
    
    private void OnButtonClick()
    {
        PlayGUISound();

        if (_currentIsland != null && _currentIsland.CanTravel())
        {
            TravelManager.instance.ShowStartTripInformationCanvas(_currentIsland.nameKey);
        }
        CameraMover.Instance.SetPositionToMove(_buttonTarget.position);
    }
}
