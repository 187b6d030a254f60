using UnityEngine;

/// <summary>
/// The map's camera: it glides over the map until the point it was asked to show is under it.
/// </summary>
public class CameraMover : SingletonMonoBehaviour<CameraMover>
{
    [SerializeField] private float _speed = 5f;

    private Vector3 _target;

    protected override void OnAwake()
    {
        _target = transform.position;
    }

    public void SetPositionToMove(Vector3 position)
    {
        _target = new Vector3(position.x, transform.position.y, position.z);
    }

    private void Update()
    {
        transform.position = Vector3.Lerp(transform.position, _target, Time.deltaTime * _speed);
    }
}
