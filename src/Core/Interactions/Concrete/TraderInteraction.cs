using SimpleUI.Inventory;

namespace Core.Interactions.Concrete
{
	/// <summary>
	/// The trader of the trader island: opens his trade in the inventory.
	/// </summary>
	public class TraderInteraction : Interaction
	{
		public override void Interact()
		{
			SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>().ShowWithTrade();
		}
	}
}
