/*
 * Holds the player's own item storage, id 0. The first PocketSize stacks are always present,
 * followed by bag stacks sized to the equipped bag's capacity. AfterSetState relinks stack
 * definitions, pads the stack list, subscribes to bag change events and relays storage callbacks
 * as module events. It then sizes the bag part and marks loaded stacks as collected. Add records a
 * Get statistic for the part of an added amount that was not collected before, and equips a bag
 * when one is picked up with none equipped. Most members are marked obsolete in favour of
 * StoragesModule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using ConcreteSharedLogic.src.Items;

namespace ConcreteSharedLogic.src.Modules
{
    [MessagePackObject]
    public class PlayInventoryInfo
    {
        [Key(0)]
        public GameItemStorage Items;
    }

    public struct PlayerInventoryItemRemovedEvent
    {
        public PlayerInventoryItemRemovedEvent(string id, int count)
        {
            ID = id;
            Count = count;
        }

        public string ID { get; private set; }
        public int Count { get; private set; }
    }
    
    public struct PlayerInventoryItemAddEvent
    {
        public PlayerInventoryItemAddEvent(string id, int count)
        {
            ID = id;
            Count = count;
        }
        
        public string ID { get; private set; }
        public int Count { get; private set; }
    }
    
    public class PlayerInventoryModule : ModuleBase<PlayInventoryInfo>, IStorage
    {
        /// <summary>
        /// Other modules compare storage ids against this value to recognise the player inventory.
        /// </summary>
        public const int PlayerInventoryId = 0;
        
        /// <summary>
        /// Defaults are no-op lambdas, so invoking them with no listeners does not hit null.
        /// </summary>
        public Action OnStorageChange = () => { };
        public Action<string, int> OnItemAdd = (i, c) => { };

        /// <summary>
        /// Stacks 0 to 9 are the pocket, and any bag stacks follow from index 10.
        /// </summary>
        public const int PocketSize = 10;

        private EquipmentModule _equipModule;
        private StoragesModule _storagesModule;

        public PlayerInventoryModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        private StoragesModule StoragesModule
        {
            get { return _storagesModule ?? (_storagesModule = SharedLogic.Get<StoragesModule>()); }
        }

        private void BugChangedHandler(BugChangeEvent eventData)
        {
            OnBugChange();
        }

        /// <summary>
        /// Reads _equipModule, so it runs only after AfterSetState has set it.
        /// </summary>
        public void OnBugChange()
        {
            var bagSlot = _equipModule.GetInfo().GetEquip(EquipType.bag);
            if (bagSlot.IsEmpty())
            {
                // Already pocket-sized, so nothing is resized and no change callback fires.
                if (State.Items.MaxCapacity == PocketSize)
                    return;

                for (var i = PocketSize; i < State.Items.MaxCapacity; i++)
                {
                    // Stacks past the pocket are cut from the list, so whatever they held leaves
                    // this storage.
                    State.Items.Stacks.RemoveRange(PocketSize, State.Items.Stacks.Count-PocketSize);
                }
                State.Items.Resize(PocketSize);
            }
            else
            {
                // Example: a bag with capacity 8 gives 18 slots, and the list is padded with empty
                // stacks up to 18.
                State.Items.Resize(((BagDef) bagSlot.Item).Capacity + PocketSize);
                
                while (State.Items.Stacks.Count < State.Items.MaxCapacity)
                {
                    State.Items.Stacks.Add(new GameItemsStack());
                }
            }
            State.Items.OnStorageChange();
        }

        public List<GameItemsStack> GetPocketElements()
        {
            // GetRange returns a new list over the same stack objects. It throws if fewer than
            // PocketSize stacks exist.
            return State.Items.Stacks.GetRange(0, PocketSize);
        }

        public List<GameItemsStack> GetAllElements()
        {
            // The live list, so changes by a caller change the inventory.
            return State.Items.Stacks;
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public void SetAt(int index, string item, byte count, byte collectedCount, int durability = 0)
        {
            var info = Definitions.Get<GameItem>(item);
            // Rejects a count above the item's stack size, and a collected count above the count.
            if (info.StackSize < count)
                throw new ArgumentOutOfRangeException(nameof(item));
            if (collectedCount > count)
                throw new ArgumentOutOfRangeException(nameof(collectedCount));
            if (count - collectedCount > 0)
            {
                // Only the uncollected part counts as gained. Example: count 5 with collectedCount
                // 2 records 3.
                SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Get, item, (count - collectedCount));
            }
            State.Items.SetAt(index, item, count, count, durability);
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public GameItemsStack GetAt(int index)
        {
            return State.Items.GetAt(index);
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public int GetBugSize()
        {
            // No bag gives null, which becomes 0.
            return GetBagElements()?.Count ?? 0;
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public List<GameItemsStack> GetBagElements()
        {
            // Null when no bag is equipped. If the list is still pocket-sized, OnBugChange first
            // grows it, so GetRange has enough stacks.
            if (_equipModule.GetInfo().GetEquip(EquipType.bag).IsEmpty())
                return null;
            if (State.Items.Stacks.Count == PocketSize)
                OnBugChange();
            return State.Items.Stacks.GetRange(PocketSize, State.Items.MaxCapacity - PocketSize);
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public bool CanRemoveBug()
        {
            // GetBagElements is null without a bag, and All then throws, so call this only with a
            // bag equipped.
            return GetBagElements().All(c => c.IsEmpty());
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        [SharedLogicCommand]
        public void RemoveAt(int index, bool silence = false)
        {
            State.Items.RemoveAt(index, silence);
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        [SharedLogicCommand]
        public void RemoveOneAt(int index)
        {
            State.Items.RemoveOneAt(index);
        }

        [SharedLogicCommand]
        public int Add(string item, int count, int collectedCount = 0, float durabilityMult = 1)
        {
            if (collectedCount > count)
                throw new ArgumentOutOfRangeException(nameof(collectedCount));
            // The storage can add fewer than requested. Example: Add(item, 5, 2) adding only 3
            // records a Get statistic of 1.
            int addedCount = State.Items.Add(item, count, count, durabilityMult);
            if (addedCount - collectedCount > 0)
            {
                SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Get, item, addedCount - collectedCount);
            }
            var obj = Definitions.Get<GameItem>(item);
            var equipSlots = SharedLogic.Get<EquipmentModule>().GetInfo();
            // GetType equality matches BagDef itself, not subclasses. The first stack with that id
            // in the player inventory is used to equip it.
            if (addedCount > 0 && obj.GetType() == typeof(BagDef) && equipSlots.GetEquip(EquipType.bag).IsEmpty())
            {
                SharedLogic.Get<ItemsUsingModule>().UseItem(PlayerInventoryId, GetIndexOf(item));
            }
            return addedCount;
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public void AddListener(Action action)
        {
            // These edit OnStorageChange, which the storage callback in AfterSetState reads at
            // call time.
            OnStorageChange += action;
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public void RemoveListener(Action action)
        {
            OnStorageChange -= action;
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public void InvokeChange()
        {
            OnStorageChange();
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public int GetFreeStacksCount() => State.Items.GetFreeStacksCount();

        protected override void AfterSetState()
        {
            // Each non-empty stack gets its item definition looked up from ItemId and set through
            // the internal interface.
            for (int i = 0; i < State.Items.Stacks.Count; i++)
            {
                var stack = State.Items.Stacks[i];
                if (stack.IsEmpty())
                    continue;
                ((IGameItemStackInternal) stack).Item = Definitions.Get<GameItem>(stack.ItemId);
            }

            // Pads the list to MaxCapacity with empty stacks.
            while (State.Items.Stacks.Count < State.Items.MaxCapacity)
            {
                State.Items.Stacks.Add(new GameItemsStack());
            }
            _equipModule = SharedLogic.Get<EquipmentModule>();
            SharedLogic.EventManager.SubscribeTo<BugChangeEvent>(BugChangedHandler);
            // The lambda reads the OnStorageChange field when it fires, so listeners added later
            // through AddListener are reached too.
            State.Items.OnStorageChange += () => OnStorageChange(); //not to loose seted state
            // Storage add and remove callbacks are pushed as events on the shared EventManager.
            State.Items.OnItemRemoved += (i, c) => {
                SharedLogic.EventManager.PushEvent(new PlayerInventoryItemRemovedEvent(i,c));
            };
            State.Items.OnItemAdd += (i, c) => {
                SharedLogic.EventManager.PushEvent(new PlayerInventoryItemAddEvent(i,c));
            };
            // Runs after _equipModule is set and subscriptions are made, because it reads the
            // equipped bag and fires the change callback.
            OnBugChange();
            // Every stack's CollectedCount is set to its Count after load.
            foreach (var item in State.Items.Stacks)
            {
                ((IGameItemStackInternal) item).CollectedCount = item.Count;
            }
        }

        protected override void MakeDefaultStateProtected()
        {
            // A new player has only the pocket.
            State = new PlayInventoryInfo {Items = GameItemStorage.CreateByCapacity(PocketSize)};
        }

        #region obsolete

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        [SharedLogicCommand]
        public void Separate(int index)
        {
            State.Items.Separate(index);
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        [SharedLogicCommand]
        public void Remove(string id, int count)
        {
            State.Items.Remove(id, count);
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public int GetMaxCapacity()
        {
            return State.Items.MaxCapacity;
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public int Count(string id)
        {
            return State.Items.Count(id);
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public int GetIndexOf(string id)
        {
            // Returns the first stack index holding the id, or -1 if none does.
            int index = -1;
            for (var i = 0; i < State.Items.Stacks.Count; i++)
            {
                if (State.Items.Stacks[i].ItemId == id)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public int FreeCountFor(string id) => State.Items.FreeCountFor(id);

        [Obsolete("Use StoragesModule GetById (PlayerInventoryModule.PlayerInvenoryId)")]
        public int GetFreeStackIndex() => State.Items.GetFreeStackIndex();

        #endregion
        /// <summary>
        /// Example: stacks of 3 and 10 of the item with productValue 5 give true, because 3 is at
        /// most 5.
        /// </summary>
        public bool AnyStackLessOrEqual(string itemId, int productValue)
        {
            for (var i = 0; i < State.Items.Stacks.Count; i++)
            {
                var stack = State.Items.Stacks[i];
                if (!stack.IsEmpty() && stack.ItemId == itemId && stack.Count <= productValue)
                    return true;
            }

            return false;
        }
    }
}
