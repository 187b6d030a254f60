using UnityEngine;

namespace Core.Character
{
	/// <summary>
	/// Drives a character's animator from move inputs (x sideways, y forward) and turns it toward
	/// the look point.
	/// </summary>
	public class CharacterMover : MonoBehaviour
	{
		public void SetMoveInputs(Vector2 inputs, Vector3 lookAt, bool isLookAt)
		{
			var animator = GetComponent<Animator>();
			if (animator != null)
			{
				animator.SetFloat("Horizontal", inputs.x);
				animator.SetFloat("Vertical", inputs.y);
			}

			if (isLookAt)
			{
				transform.LookAt(new Vector3(lookAt.x, transform.position.y, lookAt.z));
			}
		}
	}
}
