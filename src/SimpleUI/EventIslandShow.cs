/*
 * Shows a panel with a localized title and the island's localized name, looked up through
 * TravelManager's island config; the OK button hides it again.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    /// <summary>
    /// Tells the player that an event island has appeared on the map.
    /// </summary>
    public class EventIslandShow : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _title;
        [SerializeField] private TextMeshProUGUI _islandName;
        [SerializeField] private Button _okButton;

        private void Awake()
        {
            _okButton.onClick.AddListener(() => gameObject.SetActive(false));
        }

        public void ShowIsland(string islandName)
        {
            _title.text = GameLocalization.Localize("event_island_appeared");
            _islandName.text = GameLocalization.Localize(TravelManager.instance.GetIslandConfig(islandName).GetNameKey());
            gameObject.SetActive(true);
            // Moving it to the last sibling draws it above the other panels under the same parent.
            transform.SetAsLastSibling();
        }
    }
}
