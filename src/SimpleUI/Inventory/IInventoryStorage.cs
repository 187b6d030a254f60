using System;
using System.Collections.Generic;
using SharedLogic.ConcreteSharedLogic.Items;

namespace SimpleUI.Inventory
{
    /// <summary>
    /// The stacks an inventory grid shows, from one storage; ElementsOffset is the index of the
    /// first stack in the storage.
    /// </summary>
    public interface IInventoryStorage
    {
        int GetStorageStacksCount();
        List<GameItemsStack> GetAllStorageStacksItems();
        void Swap(IInventoryStorage from, int fromIndex, IInventoryStorage to, int toIndex);
        Action OnUpdate { get; set; }
        int ElementsOffset { get; }
        int StorageId { get; }
        void RemoveAt(int index);
        int GetFreeStacksCount();
        void Separate(int index);
    }

    /// <summary>
    /// A slot that shows one stack of a storage.
    /// </summary>
    public interface IStoragableSlot
    {
        int StorageIndex { get; }
        int IndexOfStack { get; }
    }

    /// <summary>
    /// What the inventory screen shows beside the player's pockets.
    /// </summary>
    public enum InventoryViewContext
    {
        PlayerDoll,
        OtherStorage,
        CommonTrade,
        TradingView,
        Fabrique
    }
}
