using Core.Environments;
using UI.PlayerControls;
using UnityEngine;

namespace Core.Interactions
{
	/// <summary>
	/// What the player's Interact button does to the object it is on.
	/// </summary>
	public abstract class Interaction : MonoBehaviour
	{
		public abstract void Interact();

		/// <summary>
		/// Whether the extractable's drop fits in the inventory; the player is told when it doesn't.
		/// </summary>
		protected static bool DropFits(IExtractable extractable)
		{
			if (extractable.CanDropBePickuped())
			{
				return true;
			}

			HUDView.Notify(GameLocalization.Localize("inventory_is_full"), null);
			return false;
		}
	}
}
