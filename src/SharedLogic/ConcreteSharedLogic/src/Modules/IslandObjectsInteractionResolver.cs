/*
 * Turns finished interactions with island objects into item grants. OnFinishInteractWith rolls the
 * object's drop into the player inventory, records harvest and interaction statistics, and shows
 * HUD notices for the added amount and for any part that did not fit.
 * DropFromObjectStorageToMailStorage copies each non-empty cell of a storage into mail with a
 * notice per cell. CanBeDropPickupedToInventory looks up the most likely item of an object's drop,
 * remembers it in a static per-id cache, and checks that the inventory has room for it.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Core;
using UI.PlayerControls;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public class IslandObjectsInteractionResolver : ModuleBase<EmptyState>
    {
        /// <summary>
        /// The cache is static, so it is shared by every instance and lasts for the process;
        /// nothing here clears it.
        /// </summary>
        private static Dictionary<string, string> _cachedDrops = new Dictionary<string, string>();

        public IslandObjectsInteractionResolver(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        internal void DropFromObjectStorageToMailStorage(int storageID)
        {
            // Reaches the modules through the UnitySharedLogic singleton instead of this module's
            // own SharedLogic reference.
            var storageItems = UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>().GetAllElements(storageID);

            MailStorageModule mailStorage = UnitySharedLogic.Instance.SharedLogic.Get<MailStorageModule>();

            foreach (var item in storageItems)
            {
                // Empty cells are skipped so they make no mail entry, statistic or notice.
                if (item.IsEmpty())
                    continue;

                mailStorage.AddItem(item.ItemId, item.Count, "Chest");

                UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>()
                    .StoreStatitic(ActionType.Get, item.ItemId, item.Count);

                HUDView.Notify(string.Format(GameLocalization.Localize("placed_to_mail_storage_key_format"), item.Count,
                    GameLocalization.Localize(item.Item.GetNameKey())), item.Item.LoadIcon());
            }
        }

        [SharedLogicCommand]
        internal void OnFinishInteractWith(string id)
        {
            // The cast yields null when the spawnable is not an IslandPrefabs, and the next line
            // reads DropId from it.
            var islandItem = Definitions.GetIIslandSpawnable(id) as IslandPrefabs;


            var drop = SharedLogic.Get<DropModule>().GetDrop(islandItem.DropId);

            foreach (var item in drop.Items)
            {
                var itemDef = Definitions.Get<GameItem>(item.ID);

                // Add returns how many of the rolled amount actually fit in the inventory.
                int added = SharedLogic.Get<PlayerInventoryModule>().Add(item.ID, item.Count, 0, item.DurabilityMult);

                if (added > 0)
                {
                    SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Harvest, item.ID, added);
                    
                }

                // For example, rolling 5 with only 3 fitting leaves 2 to report as not added.
                var leftToAdd = item.Count - added;

                // HUD notices are suppressed while the inventory view is the top active sibling,
                // but statistics and analytics are still recorded.
                bool inventoryNotOpen = !SimpleUI.SimpleUI.Instance.IsLastActiveSibling<SimpleUI.Inventory.InventoryView>();

                if (added > 0)
                {
                    if (inventoryNotOpen)
                        HUDView.Notify(string.Format(GameLocalization.Localize("added_key_format"), added,
                            GameLocalization.Localize(itemDef.GetNameKey())), itemDef.LoadIcon());
                    
                    Anal.AnalManager.OnInteracted(id, itemDef.Id, added, UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(), SceneNames.CurrentScene);
                }

                if (leftToAdd > 0)
                {
                    if (inventoryNotOpen)
                        HUDView.Notify(string.Format(GameLocalization.Localize("not_added_key_format"), leftToAdd,
                            GameLocalization.Localize(itemDef.GetNameKey())), itemDef.LoadIcon());
                }
            }

            SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Interact, id, 1);

            SharedLogic.EventManager.PushEvent(new FinishInteractEvent(id));
        }

        public bool CanBeDropPickupedToInventory(string id)
        {
            var islandItem = Definitions.GetIIslandSpawnable(id) as IslandPrefabs;

            // The drop is evaluated once per object id, and later calls reuse the cached item id.
            if (!_cachedDrops.ContainsKey(id))
                _cachedDrops.Add(id, SharedLogic.Get<DropModule>().GetMostPossibleItemIdInDrop(islandItem.DropId));

            if (SharedLogic.Get<PlayerInventoryModule>().FreeCountFor(_cachedDrops[id]) <= 0)
            {
                return false;
            }

            return true;
        }
    }
}
