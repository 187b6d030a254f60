/*
 * Equipment state is one item storage whose slot order follows EquipType, so GetEquip reads a slot
 * by casting the enum to its index. The state is serialized with MessagePack under key 0. The
 * empty structs are change events, and SomethingBrokenEvent carries the id of the item that broke.
 */
using ConcreteSharedLogic.src.Items;
using MessagePack;
using SharedLogic.ConcreteSharedLogic.Items;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    /// <summary>
    /// Equipment slots; a slot's index in Equips is its EquipType's value.
    /// </summary>
    public enum EquipType
    {
        /// <summary>
        /// Reordering these members moves every item to a different slot index.
        /// </summary>
        weapon,
        fastslot,
        bag,
        helm,
        shirt,
        pants,
        boots
    }

    [MessagePackObject]
    public class EquipmentModuleState
    {
        /// <summary>
        /// The key number is the field's serialized identity; renumbering it means existing
        /// serialized data no longer fills this field.
        /// </summary>
        [Key(0)]
        public GameItemStorage Equips;

        public GameItemsStack GetEquip(EquipType type)
        {
            return Equips.GetAt((int) type);
        }
    }

    public struct WeaponChangeEvent
    {
    }

    public struct ArmorChangeEvent
    {
    }

    public struct BugChangeEvent
    {
    }

    public struct FastUsageSlotChangeEvent
    {
    }

    public struct SomethingBrokenEvent
    {
        public SomethingBrokenEvent(string itemId)
        {
            ItemId = itemId;
        }

        public string ItemId { get; private set; }
    }
}
