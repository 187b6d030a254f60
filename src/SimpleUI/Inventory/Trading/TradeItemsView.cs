/*
 * Builds one row per item of a trade, showing how many were given against how many are needed. It
 * rebuilds the rows whenever ItemsTradeChangeEvent fires while the object is enabled. Subclasses
 * pick the trade through GetInfo and may react to changes through OnTradeChanged, which by default
 * only redraws. Rows are kept by item id, so a dragged item's row can be tinted green and later
 * reset to white.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory.Trading
{
    /// <summary>
    /// A trade's items, each with what was given of what is needed; a dragged item's row is
    /// highlighted. The list follows the trade's changes.
    /// </summary>
    public abstract class TradeItemsView : MonoBehaviour
    {
        [SerializeField] private ResourceUIElement _itemPrefab;
        [SerializeField] private Transform _content;

        /// <summary>
        /// Row images keyed by GameItem id. Every Refresh empties and refills this, so it always
        /// matches the last GetInfo result.
        /// </summary>
        private readonly Dictionary<string, Image> _rows = new Dictionary<string, Image>();

        protected abstract Dictionary<int, TradeIteInfo> GetInfo();

        protected virtual void OnTradeChanged()
        {
            Refresh();
        }

        protected virtual void OnEnable()
        {
            // Subscribing here and unsubscribing in OnDisable stops a hidden view from redrawing.
            // Overrides must call the base method to keep this.
            UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<ItemsTradeChangeEvent>(TradeChangeHandler);
            Refresh();
        }

        protected virtual void OnDisable()
        {
            UnitySharedLogic.Instance.SharedLogic.EventManager.UnSubscribeTo<ItemsTradeChangeEvent>(TradeChangeHandler);
        }

        private void TradeChangeHandler(ItemsTradeChangeEvent eventData)
        {
            OnTradeChanged();
        }

        protected void Refresh()
        {
            foreach (var row in _rows.Values)
            {
                Destroy(row.gameObject);
            }
            _rows.Clear();
            foreach (var trade in GetInfo())
            {
                var item = Definitions.Get<GameItem>(trade.Key);
                var row = Instantiate(_itemPrefab, _content, false);
                // The count is white once enough is given and red before. For example, Added 3 of
                // Needed 5 shows a red 3 followed by "/5" in another fixed color, and 5 of 5 shows
                // a white 5.
                var color = trade.Value.Added >= trade.Value.Needed ? "<color=#FFFFFF>" : "<color=#FF0000>";
                row.Init(item.LoadIcon(), $"{color}{trade.Value.Added}<color=#E2DBC8>/{trade.Value.Needed}");
                _rows.Add(item.Id, row.GetComponent<Image>());
            }
            // Every row starts white after a rebuild, so any earlier highlight is dropped.
            DeselectAll();
        }

        public void ColoriseRecievers(IGameItemReciever sender)
        {
            // Nothing changes when the sender holds no item or the item is not part of this trade.
            if (sender.GetCurrentItem() != null && _rows.TryGetValue(sender.GetCurrentItem().Id, out var row))
            {
                row.color = RaftColors.Green;
            }
        }

        public void DeselectAll()
        {
            foreach (var row in _rows.Values)
            {
                row.color = Color.white;
            }
        }
    }
}
