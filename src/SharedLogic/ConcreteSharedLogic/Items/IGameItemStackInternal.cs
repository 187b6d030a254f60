using ConcreteSharedLogic.src.Items;

namespace SharedLogic.ConcreteSharedLogic.Items
{
    /// <summary>
    /// The changing side of a stack, for the storages that own it.
    /// </summary>
    public interface IGameItemStackInternal
    {
        string ItemId { get; set; }
        byte Count { get; set; }
        int Durability { get; set; }
        byte CollectedCount { get; set; }
        GameItem Item { get; set; }
        void Add(byte count, byte collectedCount);
        bool Push(bool collected);
        void RemoveOne();
        void Clear();
        void RemoveCount(byte count);
    }
}
