/*
 * Declares an empty class with no fields or methods.
 */
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace SimpleUI.Inventory
{
    public class PlayerPocketStorageProxy
    {
    }
}
