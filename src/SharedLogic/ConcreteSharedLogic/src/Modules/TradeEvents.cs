/*
 * Two event payloads, each carrying a single integer that identifies a trade.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public struct ItemsTradeChangeEvent
    {
        public int TradeID { get; set; }
    }

    public struct ItemsTradeCompleteEvent
    {
        public int IndxOfTrade { get; set; }
    }
}
