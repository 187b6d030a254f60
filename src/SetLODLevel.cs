/*
 * Runs once in the editor. If the sibling LODGroup's first LOD is empty and the object has
 * children, it replaces all LODs with one LOD at a 0.08 threshold holding the first renderer
 * found. It then logs the count and removes itself.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetLODLevel : MonoBehaviour {
	private bool state = true;

	// Update is called once per frame
	void Update () {
		if (!state) return;
		state = !state;
		
		var lod = GetComponent<LODGroup>();
		if (!lod) {
			Debug.Log("www");
			return;
		}

		if (lod.GetLODs()[0].renderers.Length == 0&& lod.transform.childCount!=0) {
			lod.SetLODs(new LOD[] {new LOD(0.08f, new Renderer[] {lod.transform.GetComponentInChildren<Renderer>()})});
			lod.RecalculateBounds();
		}
		
		Debug.LogError(lod.GetLODs()[0].renderers.Length);
		DestroyImmediate(this);
	}
}
