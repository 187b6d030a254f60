using System;
using Core.Environments;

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
			if (!DropFits(extractable))
			{
				return;
			}

			extractable.Extract();
			OnTutorPickup();
		}
	}
}
