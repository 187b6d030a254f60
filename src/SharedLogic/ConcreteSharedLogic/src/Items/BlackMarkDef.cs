/*
 * Game item definition from the BlackMarks sheet with no extra fields.
 */
using ConcreteSharedLogic.src.Items;
using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("BlackMarks")]
    public class BlackMarkDef : GameItem
    {
    }
}
