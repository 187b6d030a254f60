/*
 * A GameItem subtype bound to the LOOTBOX page that adds nothing.
 */
using ConcreteSharedLogic.src.Items;
using SharedLogic.Extensions;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("LOOTBOX")]
    public class LootBoxItem : GameItem
    {
    }
}
