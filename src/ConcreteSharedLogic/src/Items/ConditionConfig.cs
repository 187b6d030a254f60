/*
 * Plain data row from the ISLANDGENERATOR sheet describing one condition; it has fields only and
 * no behavior.
 */
using ExportLib;

namespace ConcreteSharedLogic.src.Items
{
    [GooglePageRef("ISLANDGENERATOR")]
    public class ConditionConfig
    {
        public string ConditionID;
        public string ConditionType;
        public string TemporaryType;
        public string CompareType;
        public string ItemId;
        public int Counter;
        public string [] IslandPool;
        public int ConditionCooldown;
    }
}
