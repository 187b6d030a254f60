/*
 * Clickable difficulty icon kept at a screen position above an island. SetIslandIcon sets the
 * camera, target, sprite and island; LateUpdate does nothing until it has been called, then
 * projects the target plus offset each frame. A click plays a sound, opens the trip information
 * canvas if the island can be travelled to, and moves the camera to the target.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using Core.GlobalMap;
using DarkTonic.MasterAudio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OnIslandIcon : MonoBehaviour, IIslandIcon
{
    [SerializeField] private Sprite[] _images;
    /// <summary>
    /// World-space offset from the target. SetIslandIcon adds to it, so repeated calls accumulate
    /// offsets.
    /// </summary>
    [SerializeField] private Vector3 _offset = new Vector3(0, -10, 0);

    private Transform _buttonTarget;
    private RectTransform _ourTransform;
    private Camera _mainCam;
    private bool _initialized = false;

    private AreaIsland _currentIsland;

    private Sprite _currentSprite;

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
        // difficult is 1-based; with no sprite passed, 0 or a value past the array length throws.
        _currentSprite = Image ? Image : _images[difficult - 1];
        GetComponent<UnityEngine.UI.Image>().sprite = _currentSprite;
        _initialized = true;
        _currentIsland = currentIsland;

        _offset += addedOffset;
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

        // A null island or one that cannot be travelled to skips only the canvas; the camera still
        // moves.
        if (_currentIsland != null && _currentIsland.CanTravel())
        {
            TravelManager.instance.ShowStartTripInformationCanvas(_currentIsland.nameKey);
        }
        CameraMover.Instance.SetPositionToMove(_buttonTarget.position);
    }
    
    private void PlayGUISound ()
    {
        MasterAudio.PlaySound ("GUI (1)");
    }
}
