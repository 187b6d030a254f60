namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    /// <summary>
    /// A definition that can be placed on an island, found by its id.
    /// </summary>
    public interface IIslandSpawnable
    {
        string GetId();
        string GetPrefabName();
    }
}
