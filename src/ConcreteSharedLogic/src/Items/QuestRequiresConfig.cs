/*
 * A plain data row bound to the QUESTREQUIRES page, with four string fields and no behavior.
 */
namespace ConcreteSharedLogic.src.Items
{
    [ExportLib.GooglePageRef("QUESTREQUIRES")]
    public class QuestRequiresConfig
    {
        public string QuestId;
        public string QuestRequiresType;
        public string CompareType;
        public string Requirement;
    }
}
