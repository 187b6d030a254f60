/*
 * Each LateUpdate moves this object to the target's position plus deltaPosition and can copy the
 * target's rotation. Any frozen axis is pinned back to startPosition.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SimpleFollow : MonoBehaviour {
    public static SimpleFollow instance;

    [SerializeField] private Transform _transform;

    public Transform m_transform
    {
        get { return _transform; }
        set { _transform = value; }
    }

    [SerializeField][Range(0,5f)]private float smooth = 0.25f;
	[SerializeField] private bool useLocal;
	public bool freezeX, freezeY, freezeZ;

	public Vector3 deltaPosition;
	private Vector3 plusDelta = Vector3.zero;

	public Vector3 startPosition;

	public bool makeInstance;
	
	
	// Use this for initialization
	void Awake () {
        if (makeInstance)
        {
            instance = this;
        }

		if (startPosition == Vector3.zero) {
			startPosition = transform.position;
		} 
		
		if (deltaPosition == Vector3.zero) {
			// Zero means "compute", so an offset of exactly zero can't be set by hand. With this
			// object at (0,5,-10) and the target at the origin, the offset becomes (0,5,-10).
			// m_transform must be assigned before Awake.
			deltaPosition = startPosition - m_transform.position ;
		}
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if (m_transform) {
			transform.position = m_transform.position + deltaPosition;
			if (useLocal) transform.rotation = m_transform.rotation;
            

			if (freezeX)
				transform.position -= (transform.position.x - startPosition.x) * Vector3.right;
			if (freezeY)
				transform.position -= (transform.position.y - startPosition.y) * Vector3.up;
			if (freezeZ)
				transform.position -= (transform.position.z - startPosition.z) * Vector3.forward;
            
		}
	}
}
