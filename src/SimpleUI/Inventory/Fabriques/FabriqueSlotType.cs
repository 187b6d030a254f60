/*
 * The three kinds of slot a fabrique's inventory view can hold.
 */
namespace SimpleUI.Inventory.Fabriques
{
    public enum FabriqueSlotType
    {
        Item,
        Fire,
        Result
    }
}
