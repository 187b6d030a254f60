using UnityEngine;

public class SetGOLayer : MonoBehaviour {
	public bool set;
	public int Layer;
	
	
	// Update is called once per frame
	void Update () {
		// Works like a one-shot button: the layer is applied once each time set is ticked.
		if (set) {
			set = !set;
			gameObject.layer = Layer;
		}
	}
}
