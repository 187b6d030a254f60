/*
 * Routes every storage operation by an integer id. Two fixed ids reach the player inventory and
 * equipment modules, and every other id is looked up in the serialized dictionary of registered
 * containers. Most commands forward one call to the resolved storage, while Swap, AddFrom and the
 * take-all commands combine two storages. Registration hands out the lowest unused id above the
 * equipment id, and listeners subscribe through the same id routing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using MessagePack;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.Core;
using PlayerInventoryModule = global::ConcreteSharedLogic.src.Modules.PlayerInventoryModule;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    /// <summary>
    /// MessagePack writes this by the Key indexes, so saved states depend on Storages keeping
    /// Key(0).
    /// </summary>
    [MessagePackObject]
    public class StoragesModuleState
    {
        /// <summary>
        /// Containers by storage id; the player's inventory and the equipment are modules of their
        /// own and are not kept here.
        /// </summary>
        [Key(0)]
        public Dictionary<int, GameItemStorage> Storages;
    }

    /// <summary>
    /// Reaches every storage by id: PlayerInventoryModule.PlayerInventoryId is the player's pocket
    /// and bag, EquipmentModule.EquipModuleStorageIndex the equipment, higher ids the registered
    /// containers.
    /// </summary>
    public class StoragesModule : ModuleBase<StoragesModuleState>
    {
        public StoragesModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        /// <summary>
        /// An id that is neither fixed id nor registered makes the dictionary indexer throw
        /// KeyNotFoundException, so every method routed through here does the same for such ids.
        /// </summary>
        private IStorage GetStorage(int storageId)
        {
            switch (storageId)
            {
                case PlayerInventoryModule.PlayerInventoryId:
                    return SharedLogic.Get<PlayerInventoryModule>();
                case EquipmentModule.EquipModuleStorageIndex:
                    return SharedLogic.Get<EquipmentModule>();
                default:
                    return State.Storages[storageId];
            }
        }

        public GameItemsStack GetAt(int storageId, int index)
        {
            return GetStorage(storageId).GetAt(index);
        }

        public List<GameItemsStack> GetAllElements(int storageId)
        {
            return GetStorage(storageId).GetAllElements();
        }

        public int GetFreeStacksCount(int storageId)
        {
            return GetStorage(storageId).GetFreeStacksCount();
        }

        public bool IsEmpty(int storageId)
        {
            // All returns true on an empty list, so a storage with no slots also counts as empty.
            return GetStorage(storageId).GetAllElements().All(s => s.IsEmpty());
        }

        [SharedLogicCommand]
        internal int Add(int storageId, string itemId, int count, int collectedCount = 0, float durabilityMult = 1f)
        {
            // Returns whatever the storage's Add reports, and AddFrom uses that value as the count
            // moved.
            return GetStorage(storageId).Add(itemId, count, collectedCount, durabilityMult);
        }

        [SharedLogicCommand]
        internal void RemoveAt(int storageId, int index, bool silence = false)
        {
            GetStorage(storageId).RemoveAt(index, silence);
        }

        [SharedLogicCommand]
        internal void RemoveOneAt(int storageId, int index)
        {
            GetStorage(storageId).RemoveOneAt(index);
        }

        [SharedLogicCommand]
        internal void Separate(int storageId, int index)
        {
            GetStorage(storageId).Separate(index);
        }

        /// <summary>
        /// Swaps two slots, of one storage or of two; each stack keeps its count, durability and
        /// collected count.
        /// </summary>
        [SharedLogicCommand]
        internal void Swap(int fromStorageId, int toStorageId, int fromIndex, int toIndex)
        {
            var from = GetStorage(fromStorageId);
            var to = GetStorage(toStorageId);
            // The two list entries are exchanged in these lists, then each storage is told of the
            // change.
            var fromStacks = from.GetAllElements();
            var toStacks = to.GetAllElements();
            var moved = fromStacks[fromIndex];
            fromStacks[fromIndex] = toStacks[toIndex];
            toStacks[toIndex] = moved;
            from.InvokeChange();
            // Reference comparison: when both ids resolve to the same object, its listeners are
            // notified once rather than twice.
            if (to != from)
            {
                to.InvokeChange();
            }
        }

        [SharedLogicCommand]
        internal int RegisterStorage(int capacity)
        {
            // Scans upward from just above the equipment id for the first unused key. Example:
            // with E the equipment id and E+1, E+2 registered, the new id is E+3; after
            // unregistering E+1, the next call returns E+1 again.
            var id = EquipmentModule.EquipModuleStorageIndex + 1;
            while (State.Storages.ContainsKey(id))
            {
                id++;
            }
            State.Storages.Add(id, GameItemStorage.CreateByCapacity(capacity));
            return id;
        }

        /// <summary>
        /// Adds count of the item to the slot, which is empty or holds that item.
        /// </summary>
        [SharedLogicCommand]
        internal void SetAt(int storageId, int index, string itemId, byte count, int durability)
        {
            // The collected count is always passed as 0 here.
            GetStorage(storageId).SetAt(index, itemId, count, 0, durability);
        }

        /// <summary>
        /// Moves what fits of one stack into another storage; the rest stays where it was. A tool
        /// keeps its wear.
        /// </summary>
        [SharedLogicCommand]
        internal void AddFrom(int fromStorageId, int toStorageId, int index)
        {
            var from = GetStorage(fromStorageId);
            var stack = from.GetAt(index);
            if (stack.IsEmpty())
            {
                return;
            }
            // Turns the current wear into a fraction of the item's full durability. Example:
            // Durability 30 of 60 gives (30 + 0.5) / 60 ≈ 0.508. Items without durability, or with
            // a full durability of 0, get 1, which avoids a division by zero.
            var durabilityMult = stack.Item is IDurabityble durable && durable.GetDurability() > 0
                ? (stack.Durability + 0.5f) / durable.GetDurability()
                : 1f;
            var added = GetStorage(toStorageId).Add(stack.ItemId, stack.Count, stack.CollectedCount, durabilityMult);
            // Removes one item per unit the target accepted, so if it accepted none, the source
            // slot is untouched.
            for (var i = 0; i < added; i++)
            {
                from.RemoveOneAt(index);
            }
        }

        [SharedLogicCommand]
        internal void TakeAllFromConcreteStackToPlayerInventory(int storageId, int index)
        {
            AddFrom(storageId, PlayerInventoryModule.PlayerInventoryId, index);
        }

        [SharedLogicCommand]
        internal void TakeAllFromToPlayerInventory(int storageId)
        {
            // Count is read again on each pass, and each slot index is tried once, in order,
            // through AddFrom.
            for (var i = 0; i < GetStorage(storageId).GetAllElements().Count; i++)
            {
                AddFrom(storageId, PlayerInventoryModule.PlayerInventoryId, i);
            }
        }

        [SharedLogicCommand]
        internal void Resize(int storageId, int capacity)
        {
            // Only registered containers resize; the two fixed ids are not in the dictionary, so
            // they throw here.
            State.Storages[storageId].Resize(capacity);
        }

        [SharedLogicCommand]
        internal void UnRegisterStorage(int storageId)
        {
            // Dictionary.Remove returns false for an unknown id, so unregistering twice does
            // nothing.
            State.Storages.Remove(storageId);
        }

        public void SubscribeToChange(Action action, int storageId)
        {
            GetStorage(storageId).AddListener(action);
        }

        public void UnsubscribeToChange(Action action, int storageId)
        {
            // A container unregistered since then took its listeners with it.
            if (storageId > EquipmentModule.EquipModuleStorageIndex && !State.Storages.ContainsKey(storageId))
            {
                return;
            }
            GetStorage(storageId).RemoveListener(action);
        }

        protected override void MakeDefaultStateProtected()
        {
            // A new state starts with no registered containers, and the two fixed ids need no
            // entry.
            State = new StoragesModuleState {Storages = new Dictionary<int, GameItemStorage>()};
        }
    }
}
