using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The button of a map pointer: a tap moves the map's camera to the unit the pointer points at.
/// </summary>
[RequireComponent(typeof(Button))]
public class AimOnGlobalMapUnit : MonoBehaviour
{
    private Transform _target;

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(() => CameraMover.Instance.SetPositionToMove(_target.position));
    }

    public void Init(Transform target)
    {
        _target = target;
    }
}
