/*
 * Shows one numbered trade of ItemsTradeModule under a localized title, and finishes that trade
 * once all its items are given. ShowFor stores the trade id and redraws. The base view handles the
 * rows, the event subscription and the highlighting, and it calls back into GetInfo and
 * OnTradeChanged. Completing a trade also closes InventoryView.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;

namespace SimpleUI.Inventory.Trading
{
    /// <summary>
    /// One trade of ItemsTradeModule by its id; once every item is given, the trade is completed
    /// and the inventory closes.
    /// </summary>
    public class CommonTrade : TradeItemsView
    {
        [SerializeField] private TextMeshProUGUI _tradeName;

        /// <summary>
        /// Stays 0 until ShowFor is called, so an enable before then lists trade 0.
        /// </summary>
        public int CurrentTradeIndex { get; private set; }

        private ItemsTradeModule Trades => UnitySharedLogic.Instance.SharedLogic.Get<ItemsTradeModule>();

        public void ShowFor(int tradeId, string tradeName)
        {
            CurrentTradeIndex = tradeId;
            _tradeName.text = GameLocalization.Localize(tradeName);
            Refresh();
        }

        public void Colorise(IGameItemReciever sender)
        {
            ColoriseRecievers(sender);
        }

        protected override Dictionary<int, TradeIteInfo> GetInfo()
        {
            // An id for which the module returns null shows an empty list, so the base view's loop
            // over the result doesn't fail.
            return Trades.GetInfo(CurrentTradeIndex) ?? new Dictionary<int, TradeIteInfo>();
        }

        protected override void OnTradeChanged()
        {
            // Exist guards the completion calls; when it is false, only the redraw below runs.
            if (Trades.Exist(CurrentTradeIndex) && Trades.IsCompleted(CurrentTradeIndex))
            {
                Trades.CompleteTrade(CurrentTradeIndex);
                SimpleUI.Instance.Hide<InventoryView>();
            }
            Refresh();
        }
    }
}
