/*
 * Clickable icon for a special island, kept at a screen position above its target. It is set up
 * and clicked the same way as the regular island icon, but uses one serialized sprite instead of
 * choosing one by difficulty. LateUpdate does nothing until SetIslandIcon has run.
 */
using ConcreteSharedLogic.src.Items;
using Core.GlobalMap;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class OnSpecialIslandIcon : MonoBehaviour, IIslandIcon
{
    [SerializeField] private Sprite _sprite;
    [SerializeField] private Vector3 _offset = new Vector3(0, -10, 0);
    private Transform _buttonTarget;
    private RectTransform _ourTransform;
    private Camera _mainCam;
    private AreaIsland _currentIsland;

    private bool _initialized = false;
    private Button _btn;
    private Button _button;
    private void Awake()
    {
        _button = GetComponent<Button>();
        _button.onClick.AddListener(OnButtonClick);
    }
    
    public void SetIslandIcon(Transform target, int difficult, bool enableTimer, AreaIsland currentIsland, Vector3 addedOffset, Sprite Image = null)
    {
        _mainCam = Camera.allCameras[0];
        _ourTransform = GetComponent<RectTransform>();
        _buttonTarget = target;
        // A sprite passed in replaces the serialized one; without one, the serialized sprite
        // stays.
        _sprite = Image ? Image : _sprite;
        GetComponent<UnityEngine.UI.Image>().sprite = _sprite;
        _initialized = true;
        // The Button that Awake wired already plays the sound with the click handler.
        _btn = GetComponent<Button>();
        _currentIsland = currentIsland;
        if (_btn != null && _btn != _button)
        {
            _btn.onClick.AddListener(PlayGUISound);
        }

        // Added to the current offset, so repeated calls accumulate.
        _offset += addedOffset;
    }
    
    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }
    
    private Vector3 newPos;
    private Quaternion _lookRotation;

    private void LateUpdate()
    {
        if (!_initialized)
        {
            return;
        }

        newPos = _mainCam.WorldToScreenPoint(_buttonTarget.position + _offset);
        _ourTransform.position = newPos;
    }
    
     
    
    private void OnButtonClick()
    {
        PlayGUISound();

        // Only the trip canvas depends on the island; the camera moves on every click.
        if (_currentIsland != null && _currentIsland.CanTravel())
        {
            TravelManager.instance.ShowStartTripInformationCanvas(_currentIsland.nameKey);
        }
        CameraMover.Instance.SetPositionToMove(_buttonTarget.position);
    }

}
