namespace ConcreteSharedLogic.src.Items
{
    /// <summary>
    /// An item that wears out; GetDurability is the durability of a new one.
    /// </summary>
    public interface IDurabityble
    {
        int GetDurability();
    }

    /// <summary>
    /// An item that the player can use from a slot.
    /// </summary>
    public interface IUsable
    {
    }
}
