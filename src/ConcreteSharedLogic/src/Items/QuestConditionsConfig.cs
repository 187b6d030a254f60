/*
 * A plain data row bound by its GooglePageRef attribute to the QUESTCONDITIONS page, with fields
 * only and no behavior.
 */
using ExportLib;

namespace ConcreteSharedLogic.src.Items
{
    [GooglePageRef("QUESTCONDITIONS")]
    public class QuestConditionsConfig
    {
        public string QuestId;
        public string ActionString;
        public string ActionType;
        public string[] ItemIds;
        public string IconId;
        public int Counter;
        public string ConditionInfo;
        public string ConditionHelpInfo;
    }
}
