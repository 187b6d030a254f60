/*
 * Shows the player's pocket and bag items next to one side panel: the player doll with equipment
 * slots, another storage, a common trade, a fabrique or a trading view. Selection, use, split,
 * delete and double-click actions go from here to shared-logic modules. Start fetches those
 * modules from the shared-logic singleton, wires the buttons and initializes the pocket and bag
 * controllers. Each Show method sets CurrentContext, hides every side panel, enables one and
 * brings the view to the front. SetSelected and DeselectAll keep at most one selected receiver in
 * _selected and decide which action buttons are enabled. Double-clicks act on the clicked element
 * according to CurrentContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Inventory.Fabriques;
using SimpleUI.Inventory.Trading;
using SimpleUI.YesNoDialog;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SimpleUI.Inventory
{
    public class InventoryView : MonoBehaviour
    {
        [SerializeField] private Button _useButton;
        [SerializeField] private Button _separateButton;
        [SerializeField] private Button _deleteButton;
        [SerializeField] private Button _closeButton;
        [SerializeField] private GameObject _proxyTransform;
        [SerializeField] private GameObject _playerDollGameObject;
        [SerializeField] private OtherInventory _otherInventory;
        [SerializeField] private TextMeshProUGUI _otherInventoryName;
        [SerializeField] private FabriqueView _fabriqueView;
        [SerializeField] private TradingView _tradingView;
        [SerializeField] private CommonTrade _commonTradeView;
        [SerializeField] private InventoryElementsController _pocketInventory;
        [SerializeField] private InventoryElementsController _bugInventory;
        [SerializeField] private Sprite _greenButtonBg;
        [SerializeField] private Sprite _grayButtonBg;
        /// <summary>
        /// OtherInventory reads this as the delay, in seconds, before hiding this view after
        /// take-all empties the shown storage.
        /// </summary>
        [SerializeField] public float TakeAllCloseTimeOffset = 0.15f;

        /// <summary>
        /// Starts as an empty array so DeselectAll and ColoriseRecievers can loop over it before
        /// Start fills it from the player doll's children.
        /// </summary>
        private EquipmentSlot[] _equipmentSlots = new EquipmentSlot[]{};

        /// <summary>
        /// Each Show method sets this, and ProccedDoubleClick switches on it to choose what a
        /// double-click does.
        /// </summary>
        public InventoryViewContext CurrentContext;
        private ItemsUsingModule _itemUsingModule;
        private EquipmentModule _equipmentModule;
        private StoragesModule _storagesModule;
        /// <summary>
        /// Set at the end of Start. Start can run twice, once from Unity and once directly from
        /// PlayEquipingAnim, and this flag keeps the second run from adding the button listeners
        /// again.
        /// </summary>
        private bool _inited;

        /// <summary>
        /// The one selected element, or null when nothing is selected. The button handlers cast it
        /// to the slot types to decide what to act on.
        /// </summary>
        private IGameItemReciever _selected;

        private void Start()
        {
            if (_inited)
            {
                return;
            }

            var pocketModule =
                SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic
                    .Get<ConcreteSharedLogic.src.Modules.PlayerInventoryModule>();

            _itemUsingModule =
                SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic
                    .Get<ItemsUsingModule>();

            _equipmentModule = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic
                .Get<EquipmentModule>();
            _storagesModule =
                SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic
                    .Get<StoragesModule>();

            _separateButton.onClick.AddListener(() =>
            {
                Separate();
                PlayGUISound();
            });
            _useButton.onClick.AddListener(() =>
            {
                Use();
                PlayGUISound();
            });
            _deleteButton.onClick.AddListener(() =>
            {
                DeleteHandler();
                PlayGUISound();
            });
            // The action buttons start with their Button component disabled, so clicks do nothing
            // until SetupButtons enables them for a selection.
            _deleteButton.enabled = false;
            _useButton.enabled = false;
            _separateButton.enabled = false;

            // Passing true also finds slots on inactive children, so the doll's slots are
            // collected even while the doll panel is hidden.
            _equipmentSlots = _playerDollGameObject.GetComponentsInChildren<EquipmentSlot>(true);
            _closeButton.onClick.AddListener(() =>
            {
                // Closing is refused while the tutorial is at the ItemsEquiping or GetPirateLoot
                // step.
                if(SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic
                       .Get<TutorialModule>().GetStep() == TutorialStep.ItemsEquiping
                   || SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic
                       .Get<TutorialModule>().GetStep() == TutorialStep.GetPirateLoot)
                    return;
                gameObject.SetActive(false);
                PlayGUISound();
            });

            // The pocket and the bag share the player inventory id. The pocket passes 0 as the
            // second argument and the bag passes PocketSize. Each reads its elements through a
            // delegate that calls the pocket module when invoked.
            _pocketInventory.Init(
                new InventoryStorage(ConcreteSharedLogic.src.Modules.PlayerInventoryModule.PlayerInventoryId, 0, () => pocketModule.GetPocketElements()),
                _proxyTransform.transform, this);

            _bugInventory.Init(
                new InventoryStorage(ConcreteSharedLogic.src.Modules.PlayerInventoryModule.PlayerInventoryId, ConcreteSharedLogic.src.Modules.PlayerInventoryModule.PocketSize, () => pocketModule.GetBagElements()),
                _proxyTransform.transform, this, 15);

            _inited = true;
        }

        private void OnEnable()
        {
            // Multi-touch stays off while the inventory is open and is turned back on in
            // OnDisable.
            Input.multiTouchEnabled = false;

            var tm = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic
                .Get<TutorialModule>();

            // The split and delete buttons are shown only after the tutorial is completed. They
            // are hidden entirely, not just disabled, before that.
            if (tm.IsTutorialCompleted())
            {
                _separateButton.gameObject.SetActive(true);
                _deleteButton.gameObject.SetActive(true);
            }
            else
            {
                _separateButton.gameObject.SetActive(false);
                _deleteButton.gameObject.SetActive(false);
            }
        }


        private void OnDisable()
        {
            // Clears the selection and all highlights, so a reopened view starts with nothing
            // selected.
            DeselectAll();
            Input.multiTouchEnabled = true;
        }

        /// <summary>
        /// Hides all five side panels, so each Show method can then enable exactly the one it
        /// needs.
        /// </summary>
        private void SetAllDisabled()
        {
            _otherInventory.gameObject.SetActive(false);
            _playerDollGameObject.SetActive(false);
            _fabriqueView.gameObject.SetActive(false);
            _tradingView.gameObject.SetActive(false);
            _commonTradeView.gameObject.SetActive(false);
        }

        public void ShowWtihPlayerDoll()
        {
            CurrentContext = InventoryViewContext.PlayerDoll;
            gameObject.SetActive(true);
            SetAllDisabled();
            _playerDollGameObject.SetActive(true);
            // Moving the view to the last sibling draws it above its sibling UI.
            this.transform.SetAsLastSibling();
        }

        public void ShowWithOtherStorage(int storageIndex, string storageName)
        {
            CurrentContext = InventoryViewContext.OtherStorage;
            gameObject.SetActive(true);
            SetAllDisabled();
            _otherInventory.gameObject.SetActive(true);
            // Uses the localized "container_key" when the name is null or empty; otherwise the
            // given name is treated as a localization key.
            _otherInventoryName.text =
                string.IsNullOrEmpty(storageName) ? GameLocalization.Localize("container_key") :
                                                    GameLocalization.Localize(storageName);
            _otherInventory.ConfigureByStorage(storageIndex, this);
            this.transform.SetAsLastSibling();
        }
        
        public void ShowWithTrade(int tradeId, string tradeName)
        {
            CurrentContext = InventoryViewContext.CommonTrade;
            gameObject.SetActive(true);
            SetAllDisabled();
            _commonTradeView.gameObject.SetActive(true);
            _commonTradeView.ShowFor(tradeId, tradeName);
            this.transform.SetAsLastSibling();
        }

        public void ShowWithFabrique(int fabriqueId)
        {
            CurrentContext = InventoryViewContext.Fabrique;
            gameObject.SetActive(true);
            SetAllDisabled();
            _fabriqueView.gameObject.SetActive(true);
            _fabriqueView.ConfigureByFabrique(fabriqueId, this);
            this.transform.SetAsLastSibling();
        }

        /// <summary>
        /// This parameterless overload opens the TradingView context, while the two-argument
        /// ShowWithTrade opens CommonTrade.
        /// </summary>
        public void ShowWithTrade()
        {
            CurrentContext = InventoryViewContext.TradingView;
            gameObject.SetActive(true);
            SetAllDisabled();
            _tradingView.gameObject.SetActive(true);
            this.transform.SetAsLastSibling();
        }

        public int GetOtherInventoryIndex()
        {
            return _otherInventory.StorageId;
        }

        public RectTransform GetTakeAllBtnRect()
        {
            return _otherInventory.TakeAllBtnRect;
        }

        public RectTransform GetUseBtnRect()
        {
            return _useButton.GetComponent<RectTransform>();
        }

        public RectTransform GetCloseBtnRect()
        {
            return _closeButton.GetComponent<RectTransform>();
        }

        public GameObject GetPocketInventoryGO()
        {
            return _pocketInventory.gameObject;
        }

        /// <summary>
        /// Searches only the pocket controller, so items in the bag are not found by either this
        /// lookup or IsSelectedItemByName.
        /// </summary>
        public RectTransform GetRectTransformByName(string nameOf)
        {
            return _pocketInventory.GetItemRectTransformByName(nameOf);
        }

        public bool IsSelectedItemByName(string nameOf)
        {
            return _pocketInventory.IsSelectedItemByName(nameOf);
        }

        /// <summary>
        /// Calls Start first so the equipment slots and pocket controller are ready even if the
        /// view has not started yet; the _inited guard makes the call a no-op afterwards. Single
        /// throws unless exactly one doll slot has the weapon equip type.
        /// </summary>
        public void PlayEquipingAnim()
        {
            Start();
            
            var targetsToMove = new Dictionary<string, Vector3>();
            targetsToMove.Add("weapon_machete_iron",
                _equipmentSlots.Single(c => c.GetEquipTypeOfSlot() == EquipType.weapon)
                    .transform.position);

            _pocketInventory.MoveItemImageTo(targetsToMove);

        }
        
        public void StopPlayingEquipingAnim()
        {
            _pocketInventory.ClearAnimations();
        }

        /// <summary>
        /// Picks the delete action from the type of _selected. If the selection is both kinds, the
        /// equipment assignment comes second and wins. The action runs only when the dialog is
        /// confirmed, and the selection is then cleared. Cancel does nothing and keeps the
        /// selection.
        /// </summary>
        private void DeleteHandler()
        {
            var itemAsStorageSlot = _selected as IStoragableSlot;
            var itemAsEquipmentSlot = _selected as EquipmentSlot;
            
            Action deleteAction = null;

            if (itemAsStorageSlot != null)
            {
                // The lambda reads StorageIndex and IndexOfStack when the dialog is confirmed, not
                // when the button is pressed.
                deleteAction = () => _storagesModule.RemoveAt(itemAsStorageSlot.StorageIndex,
                    itemAsStorageSlot.IndexOfStack);
            }
            if (itemAsEquipmentSlot != null)
            {
                deleteAction = () => _equipmentModule.DeleteSlotitem(itemAsEquipmentSlot.GetEquipTypeOfSlot());
            }

            

            YesNoDialog.YesNoDialog.Show(GameLocalization.Localize("delete_item_confirm_title"),
                GameLocalization.Localize("delete_item_confirm_descr"),
                GameLocalization.Localize("yes_button_key").ToUpperInvariant(), () =>
                {
                    deleteAction.Invoke();
                    DeselectAll();
                }, GameLocalization.Localize("cancel_key"), () => { });
        }

        private void Use()
        {
            // The sound is chosen before any other check. A consumable with Thirst 20 and Hunger 5
            // plays the drink sound; equal values such as 10 and 10 play the eat sound.
            bool selectedItemIsConsumable = _selected.Item is ConcreteSharedLogic.src.Items.Consumables;
            var itemAsStorageSlot = _selected as IStoragableSlot;
            var itemAsEquipmentSlot = _selected as EquipmentSlot;
            
            if (selectedItemIsConsumable)
            {
                var consumable = _selected.Item as ConcreteSharedLogic.src.Items.Consumables;

                if (consumable.Thirst > consumable.Hunger)
                {
                    MasterAudio.PlaySound( "Using_Drink");
                }
                else
                {
                    MasterAudio.PlaySound("Using_Eat_Chips");
                }
                
            }
            
            if (itemAsStorageSlot != null)
            {
                // If the selected stack is already empty, the selection is cleared and nothing is
                // used.
                if (SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic
                    .Get<StoragesModule>().GetAt(itemAsStorageSlot.StorageIndex, itemAsStorageSlot.IndexOfStack).IsEmpty())
                {
                    DeselectAll();
                    return;
                }
                Debug.Log(itemAsStorageSlot.IndexOfStack);
                _itemUsingModule.UseItem(itemAsStorageSlot.StorageIndex, itemAsStorageSlot.IndexOfStack);
            }
            else if (itemAsEquipmentSlot != null &&
                     itemAsEquipmentSlot.GetEquipTypeOfSlot() == EquipType.fastslot)
            {

                // For the fast slot, the equipment module uses its item. If that leaves the slot
                // with no item, the selection is cleared.
                _equipmentModule.UseFastUsageSlot();

                if(itemAsEquipmentSlot.Item == null)
                {
                    DeselectAll();
                }
            }
            else
            {
                // Any other selection, such as a non-fast equipment slot, is only deselected.
                DeselectAll();
                return;
            }

            // A consumable stays selected after use, so Use can be pressed again on the same
            // stack. Anything else is deselected.
            if (!selectedItemIsConsumable)
            {
                DeselectAll();
            }
        }

        private void Separate()
        {
            // Only inventory elements can be split. The storage's own Separate does the split for
            // the stack index, and the selection is then cleared.
            var itemAsStorageSlot = _selected as InventoryElement;
            if (itemAsStorageSlot == null)
            {
                return;
            }

            itemAsStorageSlot.Storage.Separate(itemAsStorageSlot.IndexOfStack);
            DeselectAll();
        }

        /// <summary>
        /// Highlights the places that can receive the dragged sender, checking panels in order:
        /// doll, trading view, common trade. With other storage or fabrique panels active, nothing
        /// is highlighted. An equipment slot never highlights itself.
        /// </summary>
        public void ColoriseRecievers(IGameItemReciever sender)
        {
            if (_playerDollGameObject.activeInHierarchy)
            {
                foreach (var eqSlot in _equipmentSlots)
                {
                    if (eqSlot.CanRecieve(sender) && eqSlot != sender as EquipmentSlot)
                    {
                        eqSlot.SetSelected(true);
                    }
                }
            }
            else if (_tradingView.gameObject.activeInHierarchy)
            {
                _tradingView.ColoriseRecievers(sender);
            }
            else if(_commonTradeView.gameObject.activeInHierarchy)
            {
                _commonTradeView.Colorise(sender);
            }
        }

        /// <summary>
        /// With byStorageRecalc true, a selected inventory element whose stack still holds items is
        /// selected again instead of cleared, which recomputes its buttons. For example, a stack
        /// that drops from 3 to 2 stays selected, while one that drops to 0 is cleared. SetSelected
        /// calls this method with false, so the reselect does not recurse.
        /// </summary>
        public void DeselectAll(bool byStorageRecalc = false)
        {
            var invElem = _selected as InventoryElement;
            if (byStorageRecalc && _selected != null && invElem != null &&
                !invElem.StorageStack.IsEmpty())
            {
                SetSelected(_selected);
                return;
            }

            // Resets both player controllers, the action buttons (gray and disabled), every
            // equipment slot, and each active side panel.
            _pocketInventory.DeselectAllAtThis();
            _bugInventory.DeselectAllAtThis();
            _selected = null;
            _useButton.image.sprite = _grayButtonBg;
            _deleteButton.image.sprite = _grayButtonBg;
            _separateButton.image.sprite = _grayButtonBg;

            _useButton.enabled = false;
            _deleteButton.enabled = false;
            _separateButton.enabled = false;
            
            foreach (var eqSlot in _equipmentSlots)
            {
                eqSlot.SetSelected(false);
            }
            
            if (_otherInventory.gameObject.activeInHierarchy)
            {
                _otherInventory.DeselectAll();
            }

            if (_tradingView.gameObject.activeInHierarchy)
            {
                _tradingView.DeselectAll();
            }

            if (_fabriqueView.gameObject.activeInHierarchy)
            {
                _fabriqueView.DeselectAll();
            }

            if (_commonTradeView.gameObject.activeInHierarchy)
            {
                _commonTradeView.DeselectAll();
            }
        }

        public void SetSelected(IGameItemReciever elem)
        {
            // Clears first, so only one element is ever highlighted. SetupButtons relies on this
            // reset because it only turns buttons on.
            DeselectAll();
            elem.SetSelected(true);
            _selected = elem;
            SetupButtons();
        }

        private void SetupButtons()
        {
            var itemAsStorageSlot = _selected as InventoryElement;
            var itemAsEquipmentSlot = _selected as EquipmentSlot;
            var itemAsFabriqueSlot = _selected as FabriqueSlot;

            // Delete is allowed for inventory elements and fabrique slots. For equipment slots it
            // is allowed unless the slot is the bag, which needs CanRemoveBug.
            bool deleteCondition = itemAsStorageSlot != null || itemAsFabriqueSlot != null;
            if (itemAsEquipmentSlot != null)
            {
                if (itemAsEquipmentSlot.GetEquipTypeOfSlot() == EquipType.bag)
                {
                    deleteCondition = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic
                        .Get<ConcreteSharedLogic.src.Modules.PlayerInventoryModule>().CanRemoveBug();
                }
                else
                {
                    deleteCondition = true;
                }
            }

            if (deleteCondition)
            {
                _deleteButton.enabled = true;
                _deleteButton.image.sprite = _greenButtonBg;
            }


            if (itemAsStorageSlot != null)
            {
                // Splitting needs a free stack in the same storage and more than one item. A count
                // of 5 with one free stack enables it; a count of 1 never does.
                bool separateCondition = itemAsStorageSlot.Storage.GetFreeStacksCount() > 0
                                         && itemAsStorageSlot.GetCount() > 1;
                

                if (separateCondition)
                {
                    _separateButton.image.sprite = _greenButtonBg;
                    _separateButton.enabled = true;
                }
            }

            // Use is allowed for an inventory element when the module's CanUse accepts its item
            // id. For an equipment or fabrique slot, it is allowed only when the slot holds
            // Consumables.
            bool useCondition = false;

            if (itemAsStorageSlot != null)
            {
                useCondition = _itemUsingModule.CanUse(itemAsStorageSlot.Item.Id);
            }
            else if (itemAsEquipmentSlot != null &&
                        (itemAsEquipmentSlot.Item as ConcreteSharedLogic.src.Items.Consumables) !=
                        null)
            {
                useCondition = true;
            }
            else if (itemAsFabriqueSlot != null &&
                     (itemAsFabriqueSlot.Item as ConcreteSharedLogic.src.Items.Consumables) !=
                     null)
            {
                useCondition = true;
            }

            if (useCondition)
            {
                _useButton.image.sprite = _greenButtonBg;
                _useButton.enabled = true;
            }
        }

        public void ProccedDoubleClick(IGameItemReciever sender, ConcreteSharedLogic.src.Items.GameItem item)
        {
            var storageSlot = sender as InventoryElement;
            var storageModule = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<StoragesModule>();
            switch (CurrentContext)
            {
                case InventoryViewContext.PlayerDoll:
                    // Exact type equality is used, so subclasses of these item types fall through
                    // to no action. Tools, armor and bags are selected and then used; consumables
                    // go into the fast-usage slot.
                    var itemType = item.GetType();
                    if (itemType == typeof(ConcreteSharedLogic.src.Items.ToolsGameItem) ||
                        itemType == typeof(ConcreteSharedLogic.src.Items.ArmorDef) ||
                        itemType == typeof(SharedLogic.ConcreteSharedLogic.src.Items.BagDef))
                    {
                        SetSelected(storageSlot);
                        Use();
                    }
                    else if (itemType == typeof(ConcreteSharedLogic.src.Items.Consumables))
                    {
                        _equipmentModule.EquipFastUsageSlot(storageSlot.StorageIndex, storageSlot.IndexOfStack);
                    }

                    break;
                case InventoryViewContext.OtherStorage:
                    var from = storageSlot.Storage.StorageId;
                    // Moves the stack to the other side: from the player inventory into the shown
                    // storage, or from any other storage into the player inventory.
                    var to = from == ConcreteSharedLogic.src.Modules.PlayerInventoryModule.PlayerInventoryId ? _otherInventory.StorageId : ConcreteSharedLogic.src.Modules.PlayerInventoryModule.PlayerInventoryId;
                    storageModule.AddFrom(from, to, storageSlot.IndexOfStack);
                    break;
                case InventoryViewContext.CommonTrade:
                    SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic
                        .Get<ConcreteSharedLogic.src.Modules.ItemsTradeModule>()
                        .AddItemsFromPlayerInvetory(_commonTradeView.CurrentTradeIndex, storageSlot.IndexOfStack);
                    break;
                case InventoryViewContext.TradingView:
                    SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic
                        .Get<TradeIslandModule>().AddItemsFromPlayerStorage(storageSlot.IndexOfStack);
                    break;
                case InventoryViewContext.Fabrique:
                    // A player element is swapped into the fabrique's IngredientsStack. A fabrique
                    // slot's whole stack is taken into the player inventory.
                    if(sender is InventoryElement storageElement)
                    {
                        var fabriqueStorageId = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic
                           .Get<FabriquesModule>().GetConcreteFabriqueinfo(_fabriqueView.Fabriqueindex).InventoryId;
                        storageModule.Swap(storageElement.StorageIndex,
                        fabriqueStorageId, storageElement.IndexOfStack, FabriquesModule.IngredientsStack);
                    }
                    else if(sender is FabriqueSlot fabriqueSlot)
                    {
                        storageModule.TakeAllFromConcreteStackToPlayerInventory(fabriqueSlot.StorageIndex, fabriqueSlot.IndexOfStack);
                    }
                    break;
            }

            // The selection is cleared after every double-click, whatever the context.
            DeselectAll();
        }

        private void PlayGUISound()
        {
            MasterAudio.PlaySound("GUI (1)");
        }
    }
}
