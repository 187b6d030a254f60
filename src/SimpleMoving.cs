/*
 * Moves this object with the Vertical and Horizontal axes and turns its measured velocity into
 * move inputs and an animator speed for every CharacterMover and Animator below it.
 */
using UnityEngine;
using Core.Character;

public class SimpleMoving : MonoBehaviour
{
    [SerializeField] private float _speed = 3f;

    private CharacterMover[] _charMovers;
    private Animator[] _anims;
    private Transform _selfTrans;
    private Vector3 _oldPos;

    private void Start()
    {
        _charMovers = GetComponentsInChildren<CharacterMover>();
        _anims = GetComponentsInChildren<Animator>();
        _selfTrans = transform;
    }

    private void Update()
    {
        var inputs = Vector2.zero;
        // Speed is taken from the position change since the last frame, so the inputs reflect the
        // previous frame's movement.
        Vector3 changedPos = (_selfTrans.position - _oldPos) / Time.deltaTime;
        Vector3 localChangedPos = _selfTrans.InverseTransformDirection(changedPos);
        _oldPos = _selfTrans.position;
        
        inputs.x = localChangedPos.x;
        inputs.y = localChangedPos.z;
        // Dividing by _speed normalizes the inputs, so moving forward at full speed gives (0, 1).
        inputs /= _speed;
        Debug.Log(inputs);

        for (int i = 0; i < _charMovers.Length; i++)
        {
            // The look target is kept 10 units ahead of this object and 1 unit up.
            _charMovers[i].SetMoveInputs(inputs, _selfTrans.position + _selfTrans.forward * 10f + Vector3.up, true);
        }
        for (int i = 0; i < _anims.Length; i++) {
            _anims[i].SetFloat(AnimatorHashes.MoveSpeed, inputs.magnitude);
        }

        _selfTrans.position += _selfTrans.forward * _speed * Time.deltaTime * Input.GetAxis("Vertical");
        _selfTrans.position += _selfTrans.right * _speed * Time.deltaTime * Input.GetAxis("Horizontal");
    }

}
