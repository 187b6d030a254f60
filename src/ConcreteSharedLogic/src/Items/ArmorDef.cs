using ExportLib;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace ConcreteSharedLogic.src.Items
{
    /// <summary>
    /// Durability is the number of hits the armor can take before it is destroyed, and
    /// GetDurability exposes it through IDurabityble.
    /// </summary>
    [GooglePageRef("ARMOR")]
    public class ArmorDef : GameItem, IDurabityble
    {
        /// <summary>
        /// Тип броні 
        /// </summary>
        public EquipType Type;
        /// <summary>
        /// оборона
        /// </summary>
        public int Armor;
        /// <summary>
        /// міцність (кількість атак, що можна отримати до знищення) 
        /// </summary>
        public int Durability;
        public int MoveSpeed;

        public int GetDurability()
        {
            return Durability;
        }
    }
}
