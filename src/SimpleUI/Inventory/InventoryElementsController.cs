/*
 * Init creates the cells and hooks the storage's OnUpdate to Refresh, which rebinds every cell to
 * its stack and subscribes its touch handler again. Taps and drags feed a small selection state
 * and forward to the InventoryView, while a drag end hands the dragged cell to the receiver it
 * ended over. The find, select and icon-move methods look cells up by item id.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace SimpleUI.Inventory
{
    /// <summary>
    /// A grid of inventory cells over one storage: a cell per stack, refreshed when the storage
    /// changes. A tap selects a cell, a double tap hands it to the screen's current mode, and a
    /// drag drops it on the slot it ends over.
    /// </summary>
    public class InventoryElementsController : MonoBehaviour
    {
        [SerializeField] private InventoryElement _elementPrefab;

        private readonly List<InventoryElement> _elements = new List<InventoryElement>();
        /// <summary>
        /// Icons moved by MoveItemImageTo, kept so ClearAnimations can stop and reset them.
        /// </summary>
        private readonly List<Transform> _animated = new List<Transform>();
        private IInventoryStorage _storage;
        private Transform _proxyTransform;
        private InventoryView _inventoryView;
        /// <summary>
        /// The cell of the last tap, set to null when a tap clears a selection or a drag starts.
        /// </summary>
        private IGameItemReciever _sender;
        private bool _canSelect;

        /// <summary>
        /// Holds at least elementsCount cells; only those over the storage's stacks are shown.
        /// </summary>
        public void Init(IInventoryStorage storage, Transform proxyTransform, InventoryView inventoryView, int elementsCount = 0)
        {
            // Clearing first unhooks the previous storage and destroys its cells, so Init can run
            // again.
            Clear();
            _storage = storage;
            _proxyTransform = proxyTransform;
            _inventoryView = inventoryView;
            // Example: elementsCount 20 over a storage of 12 stacks makes 20 cells, and Refresh
            // hides 8 of them.
            var count = Mathf.Max(elementsCount, storage.GetStorageStacksCount());
            for (var i = 0; i < count; i++)
            {
                _elements.Add(Instantiate(_elementPrefab, transform, false));
            }
            // Assigning rather than adding makes this controller the storage's only OnUpdate
            // target.
            _storage.OnUpdate = Refresh;
            Refresh();
        }

        public void Clear()
        {
            if (_storage != null)
            {
                // A no-op stays in place, so the old storage never calls Refresh on destroyed
                // cells.
                _storage.OnUpdate = () => { };
            }
            foreach (var element in _elements)
            {
                Destroy(element.gameObject);
            }
            _elements.Clear();
            _animated.Clear();
            _storage = null;
        }

        private void Refresh()
        {
            // A null list counts as empty, which hides every cell.
            var stacks = _storage.GetAllStorageStacksItems() ?? new List<SharedLogic.ConcreteSharedLogic.Items.GameItemsStack>();
            for (var i = 0; i < _elements.Count; i++)
            {
                var element = _elements[i];
                element.gameObject.SetActive(i < stacks.Count);
                element.ClearEvents();
                if (i >= stacks.Count)
                {
                    continue;
                }
                // Cells carry the storage-wide slot index. Example: ElementsOffset 8 and i = 3
                // bind slot 11.
                element.SetStorage(stacks[i], _storage.ElementsOffset + i, _storage);
                // Empty stacks get no touch subscriptions here, so they can't be tapped or
                // dragged.
                if (stacks[i].IsEmpty())
                {
                    continue;
                }
                var handler = element.GetTouchHandler();
                handler.Configure(element, element.Item);
                handler.CustomProxyTransfrom = _proxyTransform;
                handler.OneClickEvent += ProceedOneClick;
                handler.OneClickPointerUpEvent += ProceedOneClickPointerUp;
                handler.DoubleClickEvent += _inventoryView.ProccedDoubleClick;
                handler.DragStartedEvent += ProceedDragStarted;
                handler.DragEndedEvent += ProceedDragEnded;
                handler.DragEndHitted += TryRecieve;
            }
            // Any selection is dropped after every refresh.
            _inventoryView.DeselectAll(true);
        }

        private void ProceedOneClick(IGameItemReciever sender, ConcreteSharedLogic.src.Items.GameItem item)
        {
            // A second tap on the same cell clears the selection instead of selecting it again.
            _canSelect = _sender != sender;
            _sender = sender;
            _inventoryView.DeselectAll();
        }

        private void ProceedOneClickPointerUp(IGameItemReciever sender, ConcreteSharedLogic.src.Items.GameItem item)
        {
            // Trace: a first tap on A selects it on release. A second tap on A finds _sender
            // already A, so _canSelect is false, the press deselects all and the release sets
            // _sender to null. A third tap selects A again.
            if (_canSelect)
            {
                _inventoryView.SetSelected(sender);
            }
            else
            {
                _sender = null;
            }
        }

        private void ProceedDragStarted(IGameItemReciever sender, ConcreteSharedLogic.src.Items.GameItem item)
        {
            // A drag is no tap, so the next tap on the cell selects it.
            _sender = null;
            _inventoryView.DeselectAll();
            _inventoryView.ColoriseRecievers(sender);
        }

        private void ProceedDragEnded(IGameItemReciever sender)
        {
            _inventoryView.DeselectAll();
        }

        private void TryRecieve(ConcreteSharedLogic.src.Items.GameItem item, IGameItemReciever sender, IGameItemReciever reciever)
        {
            // Nothing happens when the receiver refuses the sender.
            if (reciever.CanRecieve(sender))
            {
                reciever.RecieveGameItem(sender);
            }
        }

        public void DeselectAllAtThis()
        {
            foreach (var element in _elements)
            {
                element.SetSelected(false);
            }
        }

        public RectTransform GetItemRectTransformByName(string nameOf)
        {
            var element = Find(nameOf);
            return element == null ? null : element.GetComponent<RectTransform>();
        }

        public bool IsSelectedItemByName(string nameOf)
        {
            var element = Find(nameOf);
            return element != null && element.GetSelected();
        }

        /// <summary>
        /// Moves the icon of each named item toward its point; ClearAnimations puts it back.
        /// </summary>
        public void MoveItemImageTo(Dictionary<string, Vector3> targets)
        {
            foreach (var target in targets)
            {
                var element = Find(target.Key);
                if (element == null)
                {
                    continue;
                }
                var icon = element._icon.transform;
                _animated.Add(icon);
                // The world point is turned into the icon parent's local space and reached over
                // one second.
                icon.DOLocalMove(icon.parent.InverseTransformPoint(target.Value), 1f);
            }
        }

        public void ClearAnimations()
        {
            foreach (var icon in _animated)
            {
                // Kills the tweens whose target is this transform, then puts the icon back at
                // local zero.
                DOTween.Kill(icon);
                icon.localPosition = Vector3.zero;
            }
            _animated.Clear();
        }

        private InventoryElement Find(string itemId)
        {
            // Returns the first shown, non-empty cell whose item has this id, so hidden cells
            // never match.
            return _elements.Find(e => e.gameObject.activeSelf && !e.IsEmpty && e.Item != null && e.Item.Id == itemId);
        }
    }
}
