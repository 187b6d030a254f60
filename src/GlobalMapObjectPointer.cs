/*
 * Draws an arrow on the screen edge toward a world target that is off-screen on the global map.
 * Get loads the prefab once and instantiates it under GlobalMapUI's on-map rect. SetPointer stores
 * the target, and LateUpdate does nothing until it has been called. Each frame, the target plus
 * its offset is projected to screen pixels. The arrow shows only when that point falls outside the
 * rectangle inset by the two offsets; it is then clamped to that rectangle's edge and rotated,
 * while the icon is counter-rotated.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pointer set for Global Map object. 
/// Need to set Component GlobalMapPointerReciever on target object. 
/// But pointer also can be discovered by code way.
/// </summary>
public class GlobalMapObjectPointer : MonoBehaviour
{
    [SerializeField] private Vector2 _bottomLineOffset;
    [SerializeField] private Vector2 _topLineOffset;
    [SerializeField] private Image _targetIcon;
    [SerializeField] private GameObject _root;
    [SerializeField] private AimOnGlobalMapUnit _aimOnComponent;
    
    private RectTransform _rectTrans;
    private Camera _mainCam;
    private Vector3 _screenCenter = Vector3.zero;
    private Vector3 _newPos;
    private Vector3 _targetWorldOffset;
    private Transform _buttonTarget;
    private bool _isInited = false;
    
    /// <summary>
    /// Static, so Resources.Load runs only on the first Get and later calls reuse the prefab.
    /// </summary>
    private static GameObject _pointerPrefab;

    public static GlobalMapObjectPointer Get()
    {
        if (_pointerPrefab == null)
        {
            _pointerPrefab = (GameObject) Resources.Load("UI/GlobalMapObjectPointer");
        }

        // Needs GlobalMapUI.Instance to be set. Passing false keeps the prefab's local layout
        // under the on-map rect.
        GlobalMapObjectPointer pointer = Instantiate(_pointerPrefab, GlobalMapUI.Instance.GetOnMapUiTransform(), false).GetComponent<GlobalMapObjectPointer>();
        return pointer;
    }
    
    private void Start()
    {
        // Uses the first entry of Camera.allCameras for every projection.
        _mainCam = Camera.allCameras[0];
        _rectTrans = GetComponent<RectTransform>();

        // Computed once with integer division (a width of 1081 gives 540), so rotation uses the
        // screen size from Start.
        _screenCenter.x = Screen.width / 2;
        _screenCenter.y = Screen.height / 2;

        // Stays hidden until UpdatePointer finds the target outside the inset rectangle.
        SetPointerVisible(false);
    }

    public void Remove()
    {
        Destroy(gameObject);
    }

    public Transform GetTarget()
    {
        return _buttonTarget;
    }

    public void SetPointer(Transform target, Sprite sprite, Vector3 targetWorldOffset)
    {
        _targetWorldOffset = targetWorldOffset;
        _buttonTarget = target;
        _targetIcon.sprite = sprite;
        _aimOnComponent.Init(target);

        _isInited = true;
    }

    private void LateUpdate()
    {
        if (!_isInited)
        {
            return;
        }

        UpdatePointer();
    }

    private void SetPointerVisible(bool isVisible)
    {
        _root.SetActive(isVisible);
    }

    private void UpdatePointer()
    {
        // WorldToScreenPoint returns pixel x and y; z holds depth, which the edge tests ignore.
        _newPos = _mainCam.WorldToScreenPoint(_buttonTarget.position + _targetWorldOffset);
        bool pointerVisible = IsTrackedObjOutOfScreen(_newPos);
        SetPointerVisible(pointerVisible);

        if (!pointerVisible)
        {
            return;
        }

        CalcPosition();
        CalcRotation();
    }
    
    /// <summary>
    /// Locks pointer pos in optional screen bot\top lines
    /// </summary>
    private void CalcPosition()
    {
        // Keeps the arrow inside the inset rectangle. For example, with both x offsets at 50 and a
        // width of 1920, an x of 2500 becomes 1870.
        _newPos.x = Mathf.Clamp(_newPos.x, _bottomLineOffset.x, Screen.width - _topLineOffset.x);
        _newPos.y = Mathf.Clamp(_newPos.y, _bottomLineOffset.y, Screen.height - _topLineOffset.y);

        _rectTrans.position = _newPos;
    }

    /// <summary>
    /// Locks pointer rot relative screen center
    /// </summary>
    private void CalcRotation()
    {
        // Atan2 reads only x and y, so the depth in _newPos.z does not affect the angle.
        Vector3 dirToCenter = _newPos - _screenCenter;
        // Adding 90 makes a target straight right of center give 90 degrees.
        var pointerAngle = Mathf.Atan2(dirToCenter.y, dirToCenter.x) * Mathf.Rad2Deg + 90f;        // Making 90 grad for minus 

        transform.rotation = Quaternion.AngleAxis(pointerAngle, Vector3.forward);
        _targetIcon.transform.localEulerAngles = -transform.localEulerAngles;                   // To not-rotate icon
    }
    
    /// <summary>
    /// Uses the same rectangle as CalcPosition. A point inside it counts as visible and hides the
    /// arrow; any coordinate outside it returns true.
    /// </summary>
    private bool IsTrackedObjOutOfScreen(Vector3 screenPos)
    {
        if (screenPos.x < _bottomLineOffset.x || screenPos.x > Screen.width - _topLineOffset.x)
        {
            return true;
        }

        if (screenPos.y < _bottomLineOffset.y || screenPos.y > Screen.height - _topLineOffset.y)
        {
            return true;
        }

        return false;
    }
}
