/*
 * Game item definition for furniture, adding type, floor, slot count and burning speed fields.
 */
using ConcreteSharedLogic.src.Items;
using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("FURNITURES")]
    public class FurnituresItems : GameItem
    {
        public FurnitureType Type;
        public int Floor;
        public int Slots;
        public float BurningSpeed;
    }
}
