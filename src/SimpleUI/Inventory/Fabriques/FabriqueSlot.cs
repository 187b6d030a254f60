/*
 * Binds one slot of a crafting-station panel to a single stack of the station's storage, chosen by
 * SlotType: fuel, ingredient or product. Configure reads that stack from StoragesModule, draws its
 * icon and count, and wires the touch handler's drag, click and double-click events. Update reads
 * the stack again every frame, reconfiguring when a different item appears and clearing once when
 * the stack empties. Drops go through TrySend, CanRecieve and RecieveGameItem, which hand
 * positions to StoragesModule.Swap. The product slot never accepts items, and the fire slot also
 * draws the remaining burn time of the current fuel.
 */
using System;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic;
using SharedLogic.ConcreteSharedLogic.Items;
using UnityEngine;
using UnityEngine.UI;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.SharedLogic.src.Core;

namespace SimpleUI.Inventory.Fabriques
{
    public class FabriqueSlot: MonoBehaviour, IGameItemReciever, IStoragableSlot
    {
        /// <summary>
        /// Set in the inspector; IndexOfStack, Configure and Update pick the stack by this value,
        /// and it also decides click handling and how Clear treats the icon.
        /// </summary>
        [SerializeField] public FabriqueSlotType SlotType;

        [SerializeField] private Image _image;
        [SerializeField] private Text _countText;

        [SerializeField] private Image _fireImage;
        [SerializeField] private Image _selectedImage;
        [SerializeField] private UIGameItemTouchHandler _touchHandler;

        private ConcreteFabriqueState _fabriqueState;
        private StoragesModule _storagesModule;
        /// <summary>
        /// Sprite the image has in the scene, captured in Awake; Clear puts it back on the fire
        /// slot, which stays visible when empty.
        /// </summary>
        private Sprite _defaultIcon;
        private InventoryView _inventoryView;
        /// <summary>
        /// Id of the stored item, null after Clear; InventoryElement.CanRecieve compares it to
        /// decide whether a drop from this slot is allowed.
        /// </summary>
        public string ItemId;

        /// <summary>
        /// Maps the slot type to the module's stack constant, used as this slot's stack position in
        /// swaps.
        /// </summary>
        public int IndexOfStack
        {
            get
            {
                switch (SlotType)
                {
                   case FabriqueSlotType.Fire:
                       return FabriquesModule.FuelStack;
                    case FabriqueSlotType.Item:
                        return FabriquesModule.IngredientsStack;
                    case FabriqueSlotType.Result:
                        return FabriquesModule.ProductStack;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public GameItemsStack StorageStack { get; private set; }

        public int StorageIndex { get; private set; }

        public GameItem Item { get; private set; }

        /// <summary>
        /// Last slot that raised a one-click, compared on the next click to toggle selection.
        /// </summary>
        private IGameItemReciever _sender;

        public void Configure(ConcreteFabriqueState fabriqueState)
        {
            // Clear also removes the touch handler's events, so the subscriptions added below do
            // not pile up across repeated Configure calls.
            Clear();
            Item = null;
            _storagesModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<StoragesModule>();
            _fabriqueState = fabriqueState;
            // The station's inventory id, which swaps use as this slot's storage.
            StorageIndex = fabriqueState.InventoryId;
            
            switch (SlotType)
            {
                case FabriqueSlotType.Fire:
                    StorageStack = _storagesModule.GetAllElements(_fabriqueState.InventoryId)[FabriquesModule.FuelStack];
                    break;
                case FabriqueSlotType.Item:
                    StorageStack = _storagesModule.GetAllElements(_fabriqueState.InventoryId)[FabriquesModule.IngredientsStack];
                    break;
                case FabriqueSlotType.Result:
                    StorageStack = _storagesModule.GetAllElements(_fabriqueState.InventoryId)[FabriquesModule.ProductStack];
                    break;
            }
            // Remembered so Update can tell when a different item, or none, lands in the stack.
            _currItem = StorageStack.ItemId;

            if (StorageStack.IsEmpty())
            {
                // An empty product slot previews the product of the running recipe as a faded icon
                // at alpha 0.3 with raycasts off, so it cannot be picked up; other empty slots
                // stay cleared.
                if (SlotType == FabriqueSlotType.Result && _fabriqueState.CurrentReciepeInProgress != null)
                {
                    _image.enabled = true;
                    _image.raycastTarget = false;
                    _image.color = new Color(1f, 1f, 1f, 0.3f);
                    var productId =
                        Definitions.Get<FabriqueReciepes>(x => x.RecipeId == _fabriqueState.CurrentReciepeInProgress)
                            .ProductId;
                    _image.sprite = Definitions.Get<GameItem>(productId).LoadIcon();
                }
                // Empty slots return before any touch events are wired, so they cannot be dragged
                // or clicked.
                return;
            }
            Item = Definitions.Get<GameItem>(StorageStack.ItemId);
            ItemId = StorageStack.ItemId;
            _touchHandler.Configure(this,Item);
            _touchHandler.CustomProxyTransfrom = SimpleUI.Instance.transform;
            SetCount(StorageStack.Count);
            // Keeps the icon hidden if a drag of this slot is still in progress.
            _image.enabled = !_dragged;
            _image.sprite = Item.LoadIcon();
            _image.raycastTarget = true;
            _image.color = new Color(1f, 1f, 1f, 1f);
            _touchHandler.DragEndHitted += TrySend;
            // The fire slot gets no click selection; only drag and double-click reach it.
            if (SlotType != FabriqueSlotType.Fire)
            {
                _touchHandler.OneClickEvent += ProceedOneClick;
                _touchHandler.OneClickPointerUpEvent += ProceedOneClickPointerUp;
            }
            _touchHandler.DoubleClickEvent += ProceedDoubleClick;
        }
        
        private void Awake()
        {
            _defaultIcon = _image.sprite;
            _selectedImage.enabled = false;
        }

        private void Start()
        {
            // Click handlers forward selection and double-clicks to this view, fetched in Start.
            _inventoryView = SimpleUI.Instance.Get<InventoryView>();
        }

        private void ProceedDoubleClick(IGameItemReciever sender, GameItem item)
        {
            Debug.Log("Double click slot fabrique");
            _inventoryView.ProccedDoubleClick(sender, item);
        }

        private void ProceedOneClick(IGameItemReciever sender, GameItem item)
        {
            Debug.Log("one click slot fabrique");
            // True when the click comes from a different slot than the last one. A first click on
            // A selects it on pointer-up; a second click on A only deselects and resets _sender,
            // so a third click selects again.
            _canSelect = _sender != sender;
            _sender = sender;
            _inventoryView.DeselectAll();
        }

        private void ProceedOneClickPointerUp(IGameItemReciever sender, GameItem item)
        {
            if (_canSelect)
            {
                _inventoryView.SetSelected(sender);
            }
            else
            {
                _sender = null;
            }
        }

        private void TrySend(GameItem item, IGameItemReciever sender, IGameItemReciever reciever)
        {
            // Dropping a slot onto itself does nothing.
            if (reciever == sender)
                return;
            if (reciever.CanRecieve(sender))
            {
                reciever.RecieveGameItem(sender);
            }
        }
        
        public bool CanRecieve(IGameItemReciever sender)
        {
            // The product slot never takes items in; it is emptied only by dragging its contents
            // out.
            if (SlotType == FabriqueSlotType.Result)
            {
                return false;
            }

            var inventoryElement = sender as InventoryElement;
            var anyCookingCell = sender as FabriqueSlot;
            // Accepts from any inventory element or from another station slot, never from itself.
            // A product slot as sender passes this check, but RecieveGameItem then ignores it.
            return inventoryElement != null || (anyCookingCell != null && anyCookingCell !=this );
        }
		public void RecieveGameItem(IGameItemReciever sender)
        {
            var inventoryElement = sender as InventoryElement;
            if (inventoryElement != null)
            {
                // Hands both positions to StoragesModule.Swap, sender first, with this slot's
                // station storage and stack as the target.
                _storagesModule.Swap(inventoryElement.StorageIndex,StorageIndex,inventoryElement.IndexOfStack, IndexOfStack);
            }
            var anyCookingCell = sender as FabriqueSlot;
            {
                // Stacks coming from a product slot are not swapped into other station slots.
                if (anyCookingCell != null && anyCookingCell.SlotType != FabriqueSlotType.Result)
                {
                     _storagesModule.Swap(anyCookingCell.StorageIndex,StorageIndex,anyCookingCell.IndexOfStack,IndexOfStack);
                }
            }
        }

        public UIGameItemTouchHandler GetTouchHandler()
        {
            return _touchHandler;
        }

        public GameItem GetCurrentItem()
        {
            // Returns the touch handler's item, set in Configure, not the Item property.
            return _touchHandler.Item;
        }

        public void SetSelected(bool value)
        {
            _selectedImage.enabled = value;
        }

        private bool _canSelect;
        private bool _dragged;

        /// <summary>
        /// Tracked so Configure and Update keep the icon hidden while this slot is being dragged.
        /// </summary>
        public void HideForDrag(bool val)
        {
            _dragged = val;
            _image.enabled = !val;
        }

        public void Clear()
        {
            ItemId = null;
            // The fire slot keeps its image enabled with the default icon; other slots hide the
            // image.
            if (SlotType == FabriqueSlotType.Fire)
            {
                _image.sprite = _defaultIcon;
            }
            else
            {
                _image.enabled = false;    
            }
            _touchHandler.Clear();
            _touchHandler.ClearEvents();
            SetCount(0);
        }

        public void SetCount(int count)
        {
            // Zero and negative counts show no text.
            _countText.text = count <= 0 ? string.Empty : IntToStringCacher.GetString(count);
        }

        private string _currItem;
        
        private void Update()
        {
            // Null until the first Configure; before that the slot has no station to read.
            if (StorageStack == null)
            {
                return;
            }

            // The stack is fetched again each frame instead of reusing the one found in Configure,
            // so the slot follows what the storage holds now.
            switch (SlotType)
            {
                case FabriqueSlotType.Fire:
                    StorageStack = _storagesModule.GetAllElements(_fabriqueState.InventoryId)[FabriquesModule.FuelStack];
                    break;
                case FabriqueSlotType.Item:
                    StorageStack = _storagesModule.GetAllElements(_fabriqueState.InventoryId)[FabriquesModule.IngredientsStack];
                    break;
                case FabriqueSlotType.Result:
                    StorageStack = _storagesModule.GetAllElements(_fabriqueState.InventoryId)[FabriquesModule.ProductStack];
                    break;
            }
            
            if (StorageStack.IsEmpty())
            {
                // Checking _currItem makes the clear run once per emptying instead of every frame.
                if (!String.IsNullOrEmpty(_currItem))
                {
                    _currItem = String.Empty;
                    Clear();
                }
            }
            else
            {
                // An item that came in without a reconfigure gets its touch events and full icon.
                if (StorageStack.ItemId != _currItem)
                {
                    Configure(_fabriqueState);
                }
                SetCount(StorageStack.Count);
                _currItem = StorageStack.ItemId;
                _image.enabled = !_dragged;
                _image.sprite = StorageStack.Item.LoadIcon();
            }

            if (_fabriqueState != null)
            {
                if ( SlotType == FabriqueSlotType.Fire)
                {
                    long firetimeValue;
                    if (!String.IsNullOrEmpty(_fabriqueState.CurrentFuel))
                    {
                        // With fuel burning, the full burn time is BaseFuelTime seconds times 1000
                        // times the furniture's BurningSpeed, so 10 s at speed 1 gives 10000 ms;
                        // with no current fuel, the stored start-to-end span is used.
                        firetimeValue = (long)(Definitions.Get<ResourceGameItem>(_fabriqueState.CurrentFuel).BaseFuelTime*1000*_fabriqueState.FurnitureItem.BurningSpeed );
                    }
                    else
                    {
                        firetimeValue = _fabriqueState.EndFuelTime - _fabriqueState.StartFuelTime;
                    }
                    // The burn start is taken as EndFuelTime minus the full burn time: with a
                    // 10000 ms burn and 4000 ms left, elapsed is 6000 and the fill is 1 - 0.6 =
                    // 0.4.
                    var elapsed = SharedTime.GetTimestamp(true) - (_fabriqueState.EndFuelTime - firetimeValue);
                    var value = 1 - Mathf.Clamp01((float)elapsed / firetimeValue);
                    
                    // Refreshes module state once, on the frame the fire bar drops from a nonzero
                    // fill to empty; later frames at zero skip the call.
                    if (_fireImage.fillAmount != 0f && value == 0f)
                        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<FabriquesModule>().UpdateState();
                    
                    _fireImage.fillAmount = value;
                }
            }
        }
    }
}
