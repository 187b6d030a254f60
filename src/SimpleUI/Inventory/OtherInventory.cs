/*
 * Shows a non-player storage inside InventoryView and gives it a take-all button.
 * ConfigureByStorage records the storage id, attaches the take-all listener and initializes the
 * element controller. OnDisable removes those listeners and clears the controller. After take-all,
 * an emptied storage closes the inventory after a delay once the tutorial is completed. A storage
 * that still holds items shows an inventory-full notification.
 */
using System.Collections;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace SimpleUI.Inventory
{
    public class OtherInventory : MonoBehaviour
    {
        [SerializeField] private Button _takeAllButton;
        [SerializeField] private TextMeshProUGUI _storgaeName;
        [SerializeField] private InventoryElementsController _inventoryElementsController;
        public int StorageId;

        [SerializeField] private NotificationView _notif;

        [SerializeField] private NotificationViewData _inventoryFullNotifData;

        public void ConfigureByStorage(int storageId, InventoryView inventoryView)
        {
            StorageId = storageId;

            // The listener captures the storageId argument, not the StorageId field.
            _takeAllButton.onClick.AddListener(() =>
            {
                SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic
                    .Get<StoragesModule>()
                    .TakeAllFromToPlayerInventory(storageId);
                if (SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic
                    .Get<StoragesModule>().IsEmpty(storageId))
                {
                    if (SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic
                        .Get<TutorialModule>().IsTutorialCompleted())
                    {                        
                        // Stopping earlier coroutines drops any pending close, so repeated presses
                        // restart the delay instead of queuing several hides.
                        StopAllCoroutines();
                        StartCoroutine(CloseAfterTimeOffset(inventoryView.TakeAllCloseTimeOffset));
                    }
                }
                else
                {
                    SetInventoryFullNotification();
                }
                
            });
            // Uses SimpleUI.Instance's transform rather than the view's proxy, and passes no
            // element delegate.
            _inventoryElementsController.Init(
                new InventoryStorage(storageId, 0),
                SimpleUI.Instance.transform, inventoryView);
        }

        private IEnumerator CloseAfterTimeOffset(float timeOffset)
        {
            yield return new WaitForSeconds(timeOffset);            
            SimpleUI.Instance.Hide<InventoryView>();
        }

        public RectTransform TakeAllBtnRect => _takeAllButton.GetComponent<RectTransform>();

        private void OnDisable()
        {
            // Removing every listener here keeps the next ConfigureByStorage from stacking a
            // second take-all handler when the panel is reopened.
            _takeAllButton.onClick.RemoveAllListeners();
            _inventoryElementsController.Clear();
        }

        public void DeselectAll()
        {
            _inventoryElementsController.DeselectAllAtThis();
        }

        private void SetInventoryFullNotification()
        {
            _notif.Show(_inventoryFullNotifData, GameLocalization.Localize("inventory_is_full"));
        }
    }
}
