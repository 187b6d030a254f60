/*
 * Game item definition that adds a capacity, read from the Bags sheet.
 */
using ConcreteSharedLogic.src.Items;
using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("Bags")]
    public class BagDef : GameItem
    {
        public int Capacity;
    }
}
