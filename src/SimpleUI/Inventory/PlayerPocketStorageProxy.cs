using ConcreteSharedLogic.Modules.StoragesComponent;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using ConcreteSharedLogic.src.Modules.StoragesComponent;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace SimpleUI.Inventory
{
    /// <summary>
    /// No members; holds no behavior.
    /// </summary>
    public class PlayerPocketStorageProxy
    {
    }
}
