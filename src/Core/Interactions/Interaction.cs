using UnityEngine;

namespace Core.Interactions
{
	/// <summary>
	/// What the player's Interact button does to the object it is on.
	/// </summary>
	public abstract class Interaction : MonoBehaviour
	{
		public abstract void Interact();
	}
}
