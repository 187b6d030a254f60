using System;
using System.Collections.Generic;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace SimpleUI.Inventory
{
    /// <summary>
    /// Adapter from the inventory UI to one StoragesModule storage; an optional element getter
    /// replaces the module's list.
    /// </summary>
    public class InventoryStorage : IInventoryStorage
    {
        private readonly Func<List<GameItemsStack>> _getElements;
        private readonly StoragesModule _storageModule;
        private readonly Action _onChange;
        
        /// <summary>
        /// OnUpdate starts as a no-op so change notifications never hit a null delegate; the
        /// subscription calls through it, so later assignments take effect. It holds the adapter
        /// weakly, so the storage does not keep a dropped adapter alive.
        /// </summary>
        public InventoryStorage(int storageId, int elementsOffset = 0, Func<List<GameItemsStack>> getElements = null)
        {
            _storageModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<StoragesModule>();
            StorageId = storageId;
            OnUpdate = () => { };
            var self = new WeakReference<InventoryStorage>(this);
            _onChange = () => { if (self.TryGetTarget(out var storage)) storage.OnUpdate(); };
            _storageModule.SubscribeToChange(_onChange, StorageId);
            ElementsOffset = elementsOffset;
            _getElements = getElements;
        }

        public int GetStorageStacksCount()
        {
            var list = GetAllStorageStacksItems();
            // A getter returning null counts as zero stacks.
            return list?.Count ?? 0;
        }
        public List<GameItemsStack> GetAllStorageStacksItems()
        {
            return _getElements != null ? _getElements() : _storageModule.GetAllElements(StorageId);
        }
        
        public void Swap(IInventoryStorage from, int fromIndex, IInventoryStorage to, int toIndex)
        {
            _storageModule.Swap(from.StorageId, to.StorageId, fromIndex,toIndex);
        }

        public Action OnUpdate { get; set; }
        public int ElementsOffset { get; }
        public int StorageId { get; }

        public void RemoveAt(int index)
        {
            _storageModule.RemoveAt(StorageId, index, false);
        }

        public int GetFreeStacksCount()
        {
            return _storageModule.GetFreeStacksCount(StorageId);
        }

        public void Separate(int index) => _storageModule.Separate(StorageId, index);

        /// <summary>
        /// Removes the same delegate that the constructor subscribed.
        /// </summary>
        ~InventoryStorage()
        {
           _storageModule.UnsubscribeToChange(_onChange, StorageId);
        }
    }
}
