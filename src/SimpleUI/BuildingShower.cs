using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using Core.Building;
using SharedLogic.ConcreteSharedLogic.src.Items;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    /// <summary>
    /// Hide: the building screen is off; Closed: it is shown.
    /// </summary>
    public enum BuildingUIState
    {
        Hide,
        Closed
    }

    /// <summary>
    /// The building screen: its furniture tab lists every furniture, and the build button places
    /// the chosen one, taken from the inventory, in front of the player.
    /// </summary>
    public class BuildingShower : MonoBehaviour
    {
        [SerializeField] private Toggle _furnitureTab;
        [SerializeField] private Transform _furnitureContent;
        [SerializeField] private Toggle _furniturePrefab;
        [SerializeField] private Button _buildButton;
        [SerializeField] private Button _closeButton;
        [SerializeField] private float _buildDistance = 2f;

        private string _selected;

        private void Awake()
        {
            _furnitureTab.onValueChanged.AddListener(ShowFurniture);
            _buildButton.onClick.AddListener(Build);
            _closeButton.onClick.AddListener(() => gameObject.SetActive(false));
        }

        public BuildingUIState GetBuildingUIState()
        {
            return gameObject.activeInHierarchy ? BuildingUIState.Closed : BuildingUIState.Hide;
        }

        private void ShowFurniture(bool isOn)
        {
            foreach (Transform row in _furnitureContent)
            {
                Destroy(row.gameObject);
            }
            if (!isOn)
            {
                return;
            }

            foreach (var furniture in Definitions.GetAll<FurnituresItems>())
            {
                var row = Instantiate(_furniturePrefab, _furnitureContent);
                row.name = furniture.Id;
                row.GetComponentInChildren<TextMeshProUGUI>().text = GameLocalization.Localize(furniture.GetNameKey());
                row.onValueChanged.AddListener(on => _selected = on ? furniture.Id : _selected);
            }
        }

        private void Build()
        {
            var inventory = UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>();
            if (_selected == null || inventory.Count(_selected) <= 0)
            {
                return;
            }

            inventory.Remove(_selected, 1);
            var player = GameObject.FindGameObjectWithTag(Tags.Player).transform;
            var unit = new GameObject(_selected).AddComponent<FurnUnit>();
            unit.transform.position = player.position + player.forward * _buildDistance;
        }
    }
}
