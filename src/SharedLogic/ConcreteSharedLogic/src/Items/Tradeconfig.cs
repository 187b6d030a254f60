/*
 * A plain data row bound to the TRADER page, with MinLevel and MaxLevel integers and string
 * fields.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [ExportLib.GooglePageRef("TRADER")]
    public class TradeConfig
    {
        public string TradeId;
        public int MinLevel;
        public int MaxLevel;
        public string RewardID;
        public string Description;
    }
}
