/*
 * Lists the trader island's current trade, taking its items from TradeIslandModule. Redrawing and
 * highlighting come from TradeItemsView, and a trade change only redraws.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace SimpleUI.Inventory.Trading
{
    /// <summary>
    /// The trader island's trade.
    /// </summary>
    public class TradingView : TradeItemsView
    {
        protected override Dictionary<int, TradeIteInfo> GetInfo()
        {
            return UnitySharedLogic.Instance.SharedLogic.Get<TradeIslandModule>().GetInfo();
        }
    }
}
