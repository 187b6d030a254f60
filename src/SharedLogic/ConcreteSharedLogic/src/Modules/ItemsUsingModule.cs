/*
 * Carries out the use of the item in a given storage slot, chosen by the exact runtime type of its
 * definition. Tools, armor and bags are equipped, consumables go to the player stats module, coins
 * and black marks add one unit and consume the item, and a lootbox is moved into mail as a shop
 * entry. Any other type throws NotImplementedException. CanUse reports false for unknown ids,
 * furniture and resources, and true for everything else.
 */
using System;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using MessagePack;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    /// <summary>
    /// State type for modules that save no data, such as this module and the interaction resolver.
    /// </summary>
    [MessagePackObject]
    public class EmptyState
    {
    }

    public class ItemsUsingModule : ModuleBase<EmptyState>
    {
        public ItemsUsingModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        [SharedLogicCommand]
        internal void UseItem(int inventorySource, int slotId)
        {
            var storage = SharedLogic.Get<StoragesModule>();

            var cell = storage.GetAt(inventorySource, slotId);

            var searchedId = cell.ItemId;

            var gameitem = Definitions.Get<GameItem>(searchedId);

            // Exact type equality is used, so subclasses of these definition types fall through to
            // the exception.
            if (gameitem.GetType() == typeof(ToolsGameItem))
            {
                SharedLogic.Get<EquipmentModule>().EquipWeapon(inventorySource, slotId);
            }
            else if (gameitem.GetType() == typeof(ArmorDef))
            {
                SharedLogic.Get<EquipmentModule>().EquipArmor(inventorySource, slotId, ((ArmorDef) gameitem).Type);
            }
            else if (gameitem.GetType() == typeof(Consumables))
            {
                SharedLogic.Get<PlayerStatsModule>().UseConsumables(inventorySource, slotId);
            }
            else if (gameitem.GetType() == typeof(BagDef))
            {
                SharedLogic.Get<EquipmentModule>().EquipBug(inventorySource, slotId);
            }
            else if (gameitem.GetType() == typeof(CoinsDef))
            {
                SharedLogic.Get<MoneyModule>().AddMoney(1);
                SharedLogic.Get<StoragesModule>().RemoveOneAt(inventorySource, slotId);
            }
            else if (gameitem.GetType() == typeof(BlackMarkDef))
            {
                SharedLogic.Get<BlackMarkModule>().AddMark(1);
                SharedLogic.Get<StoragesModule>().RemoveOneAt(inventorySource, slotId);
            }
            else if (gameitem.GetType() == typeof(LootBoxItem))
            {
                // lifeTime -1 marks the mail entry as from the shop so CheckAllItems never expires
                // it, and repeated lootboxes of one id stack in a single entry.
                SharedLogic.Get<MailStorageModule>().AddLootbox(searchedId, 1, "LootboxFromInventory", true, -1L);
                SharedLogic.Get<StoragesModule>().RemoveOneAt(inventorySource, slotId);
            }

            else
            {
                throw new NotImplementedException();
            }
        }

        public bool CanUse(string itemId)
        {
            var gameitem = Definitions.TryGet<GameItem>(itemId);

            if (gameitem == null)
                return false;

            var type = gameitem.GetType();

            // Exact type equality here too, so subclasses of these two types report as usable.
            if (type == typeof(FurnituresItems) || type == typeof(ResourceGameItem))
                return false;

            return true;
        }
    }
}
