/*
 * Usable game item holding hunger, thirst and health values, with no behavior of its own.
 */
using ExportLib;
using SharedLogic.ConcreteSharedLogic.src.Items;

namespace ConcreteSharedLogic.src.Items
{
    [GooglePageRef("CONSUMABLES")]
    public class Consumables : GameItem, IUsable
    {
        public int Hunger;
        public int Thirst;
        public int Health;
    }
}
