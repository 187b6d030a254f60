using UnityEngine;

/// <summary>
/// Component created for getting target to GlobalMapObjectPointer.
/// Place it on GameObject you want to have Pointer to.
/// Pointer initialized and enabled in OnEnable, disabled\destroyed in OnDisable.
/// </summary>
public class GlobalMapPointerReciever : MonoBehaviour
{
    [SerializeField] private Sprite _icon;
    [SerializeField] private Vector3 _targetWorldOffset;
    private GlobalMapObjectPointer _pointer;
    

    private void OnEnable()
    {
        // Each enable creates a fresh pointer, and OnDisable destroys it, so toggling never leaves
        // duplicates.
        _pointer = GlobalMapObjectPointer.Get();
        _pointer.SetPointer(transform, _icon, _targetWorldOffset);
    }

    private void OnDisable()
    {
        if (_pointer != null)
        {
            _pointer.Remove();
        }
    }
}
