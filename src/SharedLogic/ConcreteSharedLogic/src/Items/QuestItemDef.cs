/*
 * A GameItem subtype bound to the QuestItems page that adds nothing.
 */
using ConcreteSharedLogic.src.Items;
using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("QuestItems")]
    public class QuestItemDef : GameItem
    {
    }
}
