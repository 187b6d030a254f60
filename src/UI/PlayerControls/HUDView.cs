using SimpleUI;
using SimpleUI.Craft;
using SimpleUI.Inventory;
using UnityEngine;
using UnityEngine.UI;

namespace UI.PlayerControls
{
    /// <summary>
    /// The in-game HUD window; its counters and views are children of it, and its buttons open the
    /// inventory, the craft window and the building screen.
    /// </summary>
    public class HUDView : MonoBehaviour
    {
        public RectTransform TutorEyeHole;

        [SerializeField] private Button _inventoryButton;
        [SerializeField] private Button _craftButton;
        [SerializeField] private Button _buildButton;

        private void Awake()
        {
            _inventoryButton.onClick.AddListener(() => SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>().ShowWtihPlayerDoll());
            _craftButton.onClick.AddListener(() => SimpleUI.SimpleUI.Instance.Show<CraftView>());
            _buildButton.onClick.AddListener(() => SimpleUI.SimpleUI.Instance.Show<BuildingShower>());
        }

        public static void Notify(string text, Sprite sprite)
        {
            Notifications.Add(new NotifSettings(text, sprite, NotifType.Default));
        }
    }
}
