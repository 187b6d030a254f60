using System;
using Core.Environments;
using UI.PlayerControls;

namespace Core.Interactions.Concrete
{
	/// <summary>
	/// Gathering by hand: a press extracts once, with no tool, while the drop fits.
	/// </summary>
	public class PickupInteraction : Interaction
	{
		public static Action OnTutorPickup = delegate { };

		public override void Interact()
		{
			var extractable = GetComponent<IExtractable>();
			if (!extractable.CanDropBePickuped())
			{
				HUDView.Notify(GameLocalization.Localize("inventory_is_full"), null);
				return;
			}

			extractable.Extract();
			OnTutorPickup();
		}
	}
}
