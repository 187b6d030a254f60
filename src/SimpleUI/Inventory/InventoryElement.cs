/*
 * Draws one cell of an inventory grid, bound by SetStorage to a stack at a position in an
 * IInventoryStorage. It shows the stack's icon and count, plus a coloured wear bar for items with
 * durability. As a drop target it takes stacks from other cells through the storage's Swap and
 * calls EquipmentModule when the sender is an equipment slot. It swaps with crafting-station slots
 * through StoragesModule. Those module calls address this cell by StorageIndex and IndexOfStack,
 * so both must match the bound stack.
 */
using System;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using DarkTonic.MasterAudio;
using DG.Tweening;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Inventory.Fabriques;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory
{
    public class InventoryElement : MonoBehaviour, IGameItemReciever, IStoragableSlot
    {
        [SerializeField] public Image _icon;
        [SerializeField] private Text _count;
        [SerializeField] private Image _durabilityImage;
        [SerializeField] private Image _setSelectedImage;

        [SerializeField] private GameObject _durabilityGo;

        [SerializeField] private GameObject _activeState;
        [SerializeField] private GameObject _inActiveState;
        [SerializeField] private UIGameItemTouchHandler _touchHandler;
        /// <summary>
        /// Image of the active-state object, set while the cell holds an item and null when it is
        /// empty.
        /// </summary>
        private Image _stateImage;
        /// <summary>
        /// Set by SetStorage; HideForDrag toggles the wear bar only when this is true.
        /// </summary>
        private bool _isDurable;
        /// <summary>
        /// Last count passed to SetCount, returned by GetCount.
        /// </summary>
        private int _countOfItem;

        public GameItemsStack StorageStack { get; private set; }

        /// <summary>
        /// Reads Storage, so this is valid only after SetStorage.
        /// </summary>
        public int StorageIndex => Storage.StorageId;

        public int IndexOfStack { get; private set; }
        public IInventoryStorage Storage { get; private set; }
        public GameItem Item { get; private set; }
        public void SetStorage(GameItemsStack stack, int index, IInventoryStorage storage)
        {
            StorageStack = stack;
            Storage = storage;
            IndexOfStack = index;
            // A null ItemId marks an empty stack; the cell then shows its inactive state and
            // IsEmpty becomes true.
            if (stack.ItemId != null)
            {
                _inActiveState.SetActive(false);
                _activeState.SetActive(true);
                _stateImage = _activeState.GetComponent<Image>();
                Item = Definitions.Get<GameItem>(stack.ItemId);
                _icon.sprite = Item.LoadIcon();
                SetCount(stack.Count);
                _isDurable = Item is IDurabityble;

                if (_isDurable)
                {
                    _durabilityGo.SetActive(true);
                    // Fraction of durability left; 30 of 100 gives 0.3. Above 0.5 is green, 0.25
                    // up to 0.5 is yellow, and below 0.25 is red, and the same fraction sets the
                    // bar fill.
                    float durability = (float) stack.Durability / ((IDurabityble) Item).GetDurability();
                    Color durableColor;
                    if (durability > 0.5f)
                    {
                        durableColor = RaftColors.Green;
                    }
                    else if (durability >= 0.25f)
                    {
                        durableColor = RaftColors.Yellow;
                    }
                    else
                    {
                        durableColor = RaftColors.Red;
                    }
                    _durabilityImage.color = durableColor;
                    _durabilityImage.fillAmount = durability;
                }
                else
                {
                    _durabilityGo.SetActive(false);
                }

                IsEmpty = false;
            }
            else
            {
                _inActiveState.SetActive(true);
                _activeState.SetActive(false);
                _stateImage = null;
                IsEmpty = true;
            }
        }

        public bool IsEmpty { get; private set; }

        /// <summary>
        /// Unlike the empty branch of SetStorage, this also removes touch events; StorageStack and
        /// Item are left unchanged.
        /// </summary>
        public void SetEmpty()
        {
            _inActiveState.SetActive(true);
            _activeState.SetActive(false);
            _stateImage = null;
            ClearEvents();
            IsEmpty = true;
        }

        private GameItemsStack GetStack()
        {
            return StorageStack;
        }

        public GameItemsStack GetStorageStack()
        {
            return StorageStack;
        }

        public void SetCount(int count)
        {
            _countOfItem = count;
            // A single non-stackable item shows no number; every other count, including 0, is
            // printed.
            if (count == 1 && Item != null && Item.StackSize == 1)
            {
                _count.text = string.Empty;
            }
            else
            {
                _count.text = IntToStringCacher.GetString(count);
            }
        }

        public void SetImage(Sprite sprite)
        {
            _icon.sprite = sprite;
        }
        public bool CanRecieve(IGameItemReciever sender)
        {
            // Another inventory cell is always accepted; RecieveGameItem ignores a drop onto
            // itself.
            var inventoryElementSlot = sender as InventoryElement;
            if (inventoryElementSlot != null)
            {
                return true;
            }
            var equipmentSlot = sender as EquipmentSlot;
            if (equipmentSlot != null)
            {
                // From an equipment slot, an empty cell always accepts; a filled cell defers to
                // the equipment slot's own CanRecieve for this cell.
                if (StorageStack.IsEmpty())
                {
                    return true;
                }
                return sender.CanRecieve(this);
            }

            var fabriqueSlot = sender as FabriqueSlot;
            if (fabriqueSlot != null)
            {
                // From a station slot, only an empty cell or one holding the same item id,
                // compared with the slot's ItemId, accepts.
                if (StorageStack.IsEmpty() || StorageStack.ItemId == fabriqueSlot.ItemId)
                {
                    return true;
                }
            }

            return false;
        }
        
        public void RecieveGameItem(IGameItemReciever sender)
        {
            var inventoryElement = sender as InventoryElement;
            if (inventoryElement != null)
            {
                if (inventoryElement == this)
                {
                    return;
                }
               // Both storages are passed, so a move can happen within one storage or across two.
               Storage.Swap( inventoryElement.Storage, inventoryElement.IndexOfStack, Storage, IndexOfStack);
               return;
            }
            var equipmentSlot = sender as EquipmentSlot;
            if (equipmentSlot != null)
            {
                // The equipment slot's type picks the module call, and each call gets this cell's
                // storage id and position.
                switch (equipmentSlot.GetEquipTypeOfSlot())
                {
                    case EquipType.weapon:
                        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<EquipmentModule>().EquipWeapon(Storage.StorageId, IndexOfStack);
                        break;
                    case EquipType.fastslot:
                        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<EquipmentModule>().SwapFastUsageSlot(Storage.StorageId, IndexOfStack);
                        break;
                    case EquipType.bag:
                        var inventoryModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<PlayerInventoryModule>();
                        var bagElements = inventoryModule.GetBagElements();
                        var bagIsEmpty = true;
                        // A bag goes through only while every bag element is empty; otherwise
                        // nothing happens.
                        foreach (var bagElement in bagElements)
                        {
                            if (!bagElement.IsEmpty())
                            {
                                bagIsEmpty = false;
                                break;
                            }
                        }
                        if (!bagIsEmpty)
                            break;
                        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<EquipmentModule>().EquipBug(Storage.StorageId, IndexOfStack);
                        break;
                    default:
                        // Any other equip type goes to EquipArmor with the type passed on.
                        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<EquipmentModule>().EquipArmor(Storage.StorageId, IndexOfStack, equipmentSlot.GetEquipTypeOfSlot());
                        break;
                }
            }

            // A sender matches only one of these types, so after the equipment branch this cast is
            // null; station slots swap through StoragesModule by storage id.
            var fabriqueSlot = sender as FabriqueSlot;
            if (fabriqueSlot != null)
            {
                SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<StoragesModule>().Swap(fabriqueSlot.StorageIndex ,StorageIndex,fabriqueSlot.IndexOfStack,IndexOfStack);
            }
        }

        public void SetSelected(bool value)
        {
            _setSelectedImage.enabled = value;
        }

        public bool GetSelected()
        {
            return _setSelectedImage.enabled;
        }

        public void HideForDrag(bool val)
        {
            // Only the wear bar is hidden during a drag, and only for durable items.
            if(!_isDurable)
                return;
            _durabilityGo.SetActive(!val);
        }

        public UIGameItemTouchHandler GetTouchHandler()
        {
            return _touchHandler;
        }

        public GameItem GetCurrentItem()
        {
            // Returns the touch handler's item rather than Item.
            return GetTouchHandler().Item;
        }

        public void ClearEvents()
        {
            _touchHandler.ClearEvents();
        }

        public int GetCount()
        {
            // Returns the last value passed to SetCount, not a live read of the stack.
            return _countOfItem; 
        }
        
        private void PlayGUISound()
        {
            MasterAudio.PlaySound("GUI (1)");
        }
    }
}
