using UnityEngine;

namespace Core.Character
{
	/// <summary>
	/// Plays the death, turns the colliders off and removes the character after the delay.
	/// </summary>
	public class DieController : MonoBehaviour, IDieController
	{
		public void DieWithDestroy(float delay)
		{
			var animator = GetComponent<Animator>();
			if (animator != null)
			{
				animator.SetBool("Die", true);
			}

			foreach (var coll in GetComponentsInChildren<Collider>())
			{
				coll.enabled = false;
			}

			Destroy(gameObject, delay);
		}
	}
}
