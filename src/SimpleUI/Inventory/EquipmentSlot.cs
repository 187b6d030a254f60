/*
 * Drives one equipment slot of the inventory screen, chosen by the serialized EquipType, from the
 * state held in EquipmentModule. ConfigureByModule rebuilds the slot on enable, on each of the
 * four subscribed change events while enabled, and after a drop. It first empties the slot, then
 * fills in the icon, count and a durability getter from the module, and wires the touch handler's
 * click and drag events. Update paints the durability bar from that getter every frame. Drops are
 * checked by CanRecieve and carried out by RecieveGameItem through the module's equip calls, after
 * which the slot is rebuilt.
 */
using System;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory
{
    public class EquipmentSlot : MonoBehaviour, IGameItemReciever
    {
        [SerializeField] private Image _icon;
        [SerializeField] private Text _count;
        [SerializeField] private Image _durabilityImage;
        [SerializeField] private Image _setSelectedImage;
        [SerializeField] private GameObject _durabilityGo;
        [SerializeField] private UIGameItemTouchHandler _touchHandler;
        [SerializeField] private Image _defaultImage;
        /// <summary>
        /// Decides which equipment entry the slot shows and which items it accepts. It is set in
        /// the inspector and only read here.
        /// </summary>
        [SerializeField] private EquipType _type;
        private GameItemsStack _storageStack;

        private bool _isDurable;
        private EquipmentModule _equipmentModule;
        private InventoryView _inventoryView;
        private IGameItemReciever _sender;
        private bool _canSelect;
        private bool _isEmpty;

        private int _countOfItem;

        /// <summary>
        /// Yields the current durability as a 0 to 1 fraction for the bar, and is null for the bag
        /// slot. SetEmpty does not clear it, but Update ignores it while the durability object is
        /// inactive, and SetEmpty deactivates that object.
        /// </summary>
        private Func<float> _getDurability;
        public IInventoryStorage Storage { get; private set; }
        public GameItem Item { get; private set; }
        public int Index { get; private set; }

        /// <summary>
        /// Awake fetches the module before OnEnable runs ConfigureByModule, which needs it. The
        /// InventoryView used by the click and drag handlers is fetched only in Start.
        /// </summary>
        private void Awake()
        {
            _equipmentModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<EquipmentModule>();
        }

        private void Start()
        {
            _inventoryView = SingletonMonoBehaviour<SimpleUI>.Instance.Get<InventoryView>();
        }

        public EquipType GetEquipTypeOfSlot()
        {
            return _type;
        }

        /// <summary>
        /// These subscriptions are mirrored in OnDisable, so a hidden slot gets no events. The
        /// refresh here catches up on any equipment change made while it was disabled.
        /// </summary>
        private void OnEnable()
        {
            ConfigureByModule();
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager
                .SubscribeTo<ArmorChangeEvent>(ArmorChangeHandler);
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager
                .SubscribeTo<BugChangeEvent>(BugChangeHandler);
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager
                .SubscribeTo<WeaponChangeEvent>(WeaponChangeHandler);
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager
                .SubscribeTo<FastUsageSlotChangeEvent>(FastUsageSlotChangedHandler);
        }

        private void OnDisable()
        {
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager
                .UnSubscribeTo<ArmorChangeEvent>(ArmorChangeHandler);
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager
                .UnSubscribeTo<BugChangeEvent>(BugChangeHandler);
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager
                .UnSubscribeTo<WeaponChangeEvent>(WeaponChangeHandler);
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager
                .UnSubscribeTo<FastUsageSlotChangeEvent>(FastUsageSlotChangedHandler);
        }

        private void FastUsageSlotChangedHandler(FastUsageSlotChangeEvent eventData)
        {
            ConfigureByModule();
        }

        private void BugChangeHandler(BugChangeEvent eventData)
        {
            ConfigureByModule();
        }

        private void ArmorChangeHandler(ArmorChangeEvent eventData)
        {
            ConfigureByModule();
        }

        private void WeaponChangeHandler(WeaponChangeEvent eventData)
        {
            ConfigureByModule();
        }

        private void ConfigureByModule()
        {
            // Resetting first means that when a case below breaks early on an empty entry, the
            // slot is left showing nothing rather than its previous item.
            SetEmpty();
            switch (_type)
            {
                case EquipType.weapon:
                    var weapon = _equipmentModule.GetInfo().GetEquip(EquipType.weapon);
                    if (weapon.IsEmpty())
                    {
                        break;
                    }

                    _isDurable = true;

                    Item = weapon.Item;
                    SetCount(1);
                    SetImage(Item.LoadIcon());

                    _getDurability = _equipmentModule.GetMainWeaponDurabilityNormalized;
                    _durabilityGo.SetActive(true);
                    _touchHandler.Configure(this, Item);

                    _isEmpty = false;
                    break;

                case EquipType.bag:
                    var bag = _equipmentModule.GetInfo().GetEquip(EquipType.bag);
                    if (bag.IsEmpty())
                    {
                        break;
                    }

                    _isDurable = false;

                    Item = bag.Item;
                    SetCount(1);
                    SetImage(Item.LoadIcon());

                    _getDurability = null;
                    _durabilityGo.SetActive(false);
                    _touchHandler.Configure(this, Item);

                    _isEmpty = false;

                    break;
                case EquipType.fastslot:
                    var fastItem = _equipmentModule.GetInfo().GetEquip(EquipType.fastslot);
                    if (fastItem.IsEmpty())
                    {
                        break;
                    }

                    Item = fastItem.Item;
                    // Only fast-slot items that implement IDurabityble get a bar. The fraction is
                    // the stack's Durability over the item's maximum, so 30 of 120 gives 0.25.
                    if (Item is IDurabityble durabityble)
                    {
                        _durabilityGo.SetActive(true);
                        _getDurability = () => (float) fastItem.Durability / durabityble.GetDurability();
                        _isDurable = true;
                    }
                    else
                    {
                        _isDurable = false;
                    }

                    // Only the fast slot shows a real stack count. The other slots pass 1, which
                    // SetCount renders as no text.
                    SetCount(fastItem.Count);
                    SetImage(Item.LoadIcon());
                    _touchHandler.Configure(this, Item);
                    _isEmpty = false;
                    break;
                default:
                    var item = _equipmentModule.GetInfo().GetEquip(_type);
                    if (item.IsEmpty())
                    {
                        break;
                    }

                    _isDurable = true;

                    Item = item.Item;
                    SetCount(1);
                    SetImage(Item.LoadIcon());

                    var type = _type;
                    // Unlike the fast-slot getter, this one re-reads the armor entry on every call
                    // and returns 0 if the entry is empty at that moment.
                    _getDurability = () =>
                    {
                        var armor = _equipmentModule.GetInfo().GetEquip(type);

                        if (armor.IsEmpty())
                        {
                            return 0;
                        }

                        return (float) armor.Durability / ((IDurabityble) armor.Item).GetDurability();
                    };

                    _durabilityGo.SetActive(true);
                    _touchHandler.Configure(this, Item);

                    _isEmpty = false;
                    break;
            }

            if (!_isEmpty)
            {
                if (GetEquipTypeOfSlot() == EquipType.fastslot)
                {
                    Debug.Log("Set not empty");
                }

                // Handlers are attached only for a filled slot, on each refresh after SetEmpty has
                // called the touch handler's ClearEvents. DragStartedEvent receives two handlers,
                // DeselectInventory and then ColoriseIfCan.
                _touchHandler.CustomProxyTransfrom = SingletonMonoBehaviour<SimpleUI>.Instance.transform;
                _touchHandler.DragStartedEvent += DeselectInventory;
                _touchHandler.DragEndHitted += TryRecieve;
                _touchHandler.DoubleClickEvent += ProceedDoubleClick;
                _touchHandler.OneClickEvent += ProceedOneClick;
                _touchHandler.DragStartedEvent += ColoriseIfCan;
                _touchHandler.DragEndedEvent += UnColorise;
                _touchHandler.OneClickPointerUpEvent += ProceedOneClickPointerUp;
            }
        }

        private void UnColorise(IGameItemReciever sender)
        {
            _inventoryView.DeselectAll(false);
        }

        private void ColoriseIfCan(IGameItemReciever sender, GameItem item)
        {
            var type = GetEquipTypeOfSlot();

            // Only weapon and fast-slot drags ask the inventory view to highlight receivers; armor
            // and bag drags show no highlight.
            if (type != EquipType.weapon && type != EquipType.fastslot)
            {
                return;
            }

            _inventoryView.ColoriseRecievers(sender);
        }

        private void ProceedOneClick(IGameItemReciever sender, GameItem item)
        {
            // Clicking the same sender twice toggles selection. On the first click _sender is
            // null, so _canSelect is true and the pointer-up selects the slot. On the second click
            // _sender already matches, so the pointer-up clears _sender instead, and a third click
            // selects again.
            _canSelect = _sender != sender;

            _sender = sender;

            // Every click clears the inventory selection before the pointer-up decides whether to
            // select this sender.
            _inventoryView.DeselectAll(false);
            PlayGUISound();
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

        private void ProceedDoubleClick(IGameItemReciever sender, GameItem item)
        {
            // A double click on the bag slot does nothing. For other slots, the equip call for the
            // slot's type is made with the player inventory and a free stack index, and nothing
            // happens when GetFreeStackIndex returns -1 because no stack is free.
            var equipmentSlot = sender as EquipmentSlot;

            if (equipmentSlot._type == EquipType.bag)
            {
                return;
            }

            var inventory = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<PlayerInventoryModule>();
            var indexOfFreeSlot = inventory.GetFreeStackIndex();

            if (indexOfFreeSlot != -1)
            {
                if (equipmentSlot._type == EquipType.weapon)
                {
                    // The equip calls here pass the player storage and the free stack index, the same
                    // argument order used when equipping from an inventory element.
                    _equipmentModule.EquipWeapon(PlayerInventoryModule.PlayerInventoryId, indexOfFreeSlot);
                }
                else if (equipmentSlot._type == EquipType.fastslot)
                {
                    _equipmentModule.EquipFastUsageSlot(PlayerInventoryModule.PlayerInventoryId, indexOfFreeSlot);
                }
                else
                {
                    _equipmentModule.EquipArmor(PlayerInventoryModule.PlayerInventoryId, indexOfFreeSlot, equipmentSlot._type);
                }
            }
        }

        /// <summary>
        /// Runs for the receiver the drag ended on, and only carries out the drop when that
        /// receiver accepts this sender.
        /// </summary>
        private void TryRecieve(GameItem item, IGameItemReciever sender, IGameItemReciever reciever)
        {
            if (reciever.CanRecieve(sender))
            {
                reciever.RecieveGameItem(sender);
            }
        }

        private void DeselectInventory(IGameItemReciever sender, GameItem item)
        {
            SingletonMonoBehaviour<SimpleUI>.Instance.Get<InventoryView>().DeselectAll(false);
        }

        public void SetEmpty()
        {
            if (GetEquipTypeOfSlot() == EquipType.fastslot)
            {
                Debug.Log("Set empty");
            }

            Item = null;
            _isEmpty = true;
            _isDurable = false;
            _durabilityGo.SetActive(false);
            _icon.enabled = false;
            _defaultImage.enabled = true;
            ClearEvents();
            SetCount(1);
        }

        private GameItemsStack GetStack()
        {
            return _storageStack;
        }

        public GameItemsStack GetStorageStack()
        {
            return _storageStack;
        }

        /// <summary>
        /// Only a count of exactly 1 hides the text. A count of 3 shows "3" and a count of 0 shows
        /// "0".
        /// </summary>
        public void SetCount(int count)
        {
            _countOfItem = count;
            _count.text = count == 1 ? string.Empty : count.ToString();
        }

        private void Update()
        {
            if (!_durabilityGo.activeSelf || _getDurability == null)
            {
                return;
            }

            if (!_isDurable)
            {
                return;
            }

            var durability = _getDurability();

            Color localColor;
            // Bands for the fraction: above 0.5 is green, 0.25 up to and including 0.5 is yellow,
            // and below 0.25 is red. So exactly 0.5 shows yellow and 0.2 shows red.
            if (durability > 0.5f)
            {
                localColor = RaftColors.Green;
            }
            else if (durability >= 0.25f)
            {
                localColor = RaftColors.Yellow;
            }
            else
            {
                localColor = RaftColors.Red;
            }

            _durabilityImage.color = localColor;

            // The getter's 0 to 1 fraction is used directly as the image fill, so 0.25 fills a
            // quarter of the bar.
            _durabilityImage.fillAmount = durability;
        }

        public void SetImage(Sprite sprite)
        {
            _defaultImage.enabled = false;
            _icon.enabled = true;
            _icon.sprite = sprite;
        }

        public bool CanRecieve(IGameItemReciever sender)
        {
            // Dropping a slot onto itself is rejected before any type checks.
            if (ReferenceEquals(sender, this))
            {
                return false;
            }

            // Slot-to-slot drops can happen in three cases: a tool or an empty fast slot dropped
            // onto the weapon slot, the weapon slot dropped onto an empty fast slot, or the weapon
            // slot dropped onto a slot currently holding a tool.
            if (sender is EquipmentSlot slot)
            {
                var localType = GetEquipTypeOfSlot();
                return localType == EquipType.weapon
                       && slot.GetEquipTypeOfSlot() == EquipType.fastslot
                       && (slot.Item == null || slot.Item is ToolsGameItem)
                       || localType == EquipType.fastslot && Item == null && slot.GetEquipTypeOfSlot() == EquipType.weapon
                       || Item is ToolsGameItem
                       && slot.GetEquipTypeOfSlot() == EquipType.weapon;
            }

            // Apart from the slot-to-slot cases above, only inventory elements can drop onto an
            // equipment slot; any other sender is refused.
            var invEl = sender as InventoryElement;
            if (invEl == null)
            {
                return false;
            }

            // Armor slots need an ArmorDef whose Type equals the slot's type, so a helm dropped on
            // the boots slot is refused, as is any non-armor item.
            var previewArmor = sender.GetCurrentItem() as ArmorDef;

            switch (_type)
            {
                case EquipType.boots:
                    return previewArmor != null && previewArmor.Type == EquipType.boots;
                case EquipType.helm:
                    return previewArmor != null && previewArmor.Type == EquipType.helm;
                case EquipType.pants:
                    return previewArmor != null && previewArmor.Type == EquipType.pants;
                case EquipType.shirt:
                    return previewArmor != null && previewArmor.Type == EquipType.shirt;
                case EquipType.weapon:
                    // The weapon slot takes only tools, while the fast slot below takes tools or
                    // consumables and the bag slot takes only BagDef items.
                    return sender.GetCurrentItem() as ToolsGameItem != null;
                case EquipType.fastslot:
                    return sender.GetCurrentItem() is ToolsGameItem || sender.GetCurrentItem() as Consumables != null;
                case EquipType.bag:
                    return sender.GetCurrentItem() as BagDef != null;
                default:
                    return false;
            }
        }

        public void RecieveGameItem(IGameItemReciever sender)
        {
            // Every slot-to-slot drop that CanRecieve allowed, in whichever direction, is handled
            // by the single UseFastUsageSlot call and skips the rebuild below.
            if (sender is EquipmentSlot)
            {
                _equipmentModule.UseFastUsageSlot();
                return;
            }

            var element = sender as InventoryElement;

            switch (_type)
            {
                case EquipType.weapon:
                    // The element's storage and stack index identify the source stack for the
                    // module's equip call.
                    _equipmentModule.EquipWeapon(element.StorageIndex, element.IndexOfStack);
                    break;
                case EquipType.bag:
                    _equipmentModule.EquipBug(element.StorageIndex, element.IndexOfStack);
                    break;
                case EquipType.fastslot:
                    _equipmentModule.EquipFastUsageSlot(element.StorageIndex, element.IndexOfStack);
                    break;
                default:
                    _equipmentModule.EquipArmor(element.StorageIndex, element.IndexOfStack, _type);
                    break;
            }

            // The slot is rebuilt at once from the module rather than left to a change event.
            ConfigureByModule();
        }

        public void SetSelected(bool value)
        {
            _setSelectedImage.enabled = value;
        }

        public void HideForDrag(bool val)
        {
            // Only slots with a durability bar react. The bar is hidden while val is true and
            // shown again when val is false.
            if (!_isDurable)
            {
                return;
            }

            _durabilityGo.SetActive(!val);
        }

        public UIGameItemTouchHandler GetTouchHandler()
        {
            return _touchHandler;
        }

        public GameItem GetCurrentItem()
        {
            // Returns the item the touch handler was configured with, not the Item property, which
            // SetEmpty sets to null.
            return GetTouchHandler().Item;
        }

        public void ClearEvents()
        {
            _touchHandler.ClearEvents();
        }

        public int GetCount()
        {
            return _countOfItem;
        }

        private void PlayGUISound()
        {
            // Plays the named sound group through MasterAudio on each single click.
            MasterAudio.PlaySound("GUI (1)");
        }
    }
}
