/*
 * Screenshot helper that runs in edit mode as well as play mode. Ticking ShotThis in the Inspector
 * saves one numbered screenshot. Ticking Capture starts a coroutine that places each object of
 * objts alone at the origin and captures it from the front camera and then the side camera. Both
 * flags clear themselves on the next Update, so each tick fires once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode] 
public class ScreenShoter : MonoBehaviour {
	[SerializeField] private bool ShotThis;
	private int shotNumber;

	[SerializeField] private bool Capture;
	
	public GameObject[] objts;

	[SerializeField] private Camera frontCamera;
	[SerializeField] private Camera sideCamera;
	
	void Update () {
		if (ShotThis) {
			ShotThis = false;
			// Supersize 3 renders at three times the game view resolution; shotNumber only lives in
			// memory, so file names restart at 0 after a reload.
			Application.CaptureScreenshot(Application.persistentDataPath + "/ShotThis" + shotNumber + ".PNG", 3);
			shotNumber++;
			Debug.Log(Application.persistentDataPath);
		}
		
		if (Capture) {
			Capture = false;
			StartCoroutine(CaptureScreen());
		}
	}
	
	/// <summary>
	/// Each object takes about two seconds: one wait before it is shown and one between its front
	/// and side shots. Supersize 10 writes images at ten times the game view resolution.
	/// </summary>
	private IEnumerator CaptureScreen() {
		foreach (var obj in objts) {
			yield return new WaitForSeconds(1f);
			obj.transform.position = Vector3.zero;
			obj.transform.rotation = Quaternion.identity;
			SetActiveObject(obj);
			SetActiveCamera(true);
			
			Application.CaptureScreenshot(Application.persistentDataPath + "/" + obj.name + "front.PNG", 10);
			yield return new WaitForSeconds(1f);

			SetActiveCamera(false);
			Application.CaptureScreenshot(Application.persistentDataPath + "/" + obj.name + "side.PNG", 10);
			
			Debug.Log(Application.persistentDataPath + "/" + obj.name + "side.PNG");
		}
	}

	private void SetActiveCamera(bool state) {
		frontCamera.enabled = state;
		sideCamera.enabled = !state;
	}

	private void SetActiveObject(GameObject go) {
		foreach (var inactiveGO in objts) {
			inactiveGO.SetActive(inactiveGO == go);
		}
	}
}
