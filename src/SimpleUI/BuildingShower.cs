/*
 * Drives the building screen. Each tab toggle refills one shared list with rows from Definitions,
 * a row toggled on records its id as the selection, and the build button turns that selection into
 * a placed object through BuildModule and FurnUnit. A furniture costs one inventory item, while a
 * pre-build is placed by its product id at no cost. Whether the screen object is active is its
 * only UI state.
 */
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using Core.Building;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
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
    /// The building screen: its furniture tab lists every furniture, its pre-builds tab the
    /// pre-built stations, and the build button places the chosen one in front of the player.
    /// </summary>
    public class BuildingShower : MonoBehaviour
    {
        [SerializeField] private Toggle _furnitureTab;
        [SerializeField] private Toggle _preBuildsTab;
        [SerializeField] private Transform _furnitureContent;
        [SerializeField] private Toggle _furniturePrefab;
        [SerializeField] private Button _buildButton;
        [SerializeField] private Button _closeButton;
        /// <summary>
        /// How far in front of the player, in world units, a build is placed.
        /// </summary>
        [SerializeField] private float _buildDistance = 2f;

        /// <summary>
        /// Id of the last row toggled on, and null until a row is chosen.
        /// </summary>
        private string _selected;

        private void Awake()
        {
            _furnitureTab.onValueChanged.AddListener(ShowFurniture);
            _preBuildsTab.onValueChanged.AddListener(ShowPreBuilds);
            _buildButton.onClick.AddListener(Build);
            _closeButton.onClick.AddListener(() => gameObject.SetActive(false));
        }

        public BuildingUIState GetBuildingUIState()
        {
            // Reports Closed whenever the screen object is active in the hierarchy.
            return gameObject.activeInHierarchy ? BuildingUIState.Closed : BuildingUIState.Hide;
        }

        private void ShowFurniture(bool isOn)
        {
            ShowRows(isOn, Definitions.GetAll<FurnituresItems>().Select(f => (f.Id, f.GetNameKey(), (Sprite) null)));
        }

        private void ShowPreBuilds(bool isOn)
        {
            ShowRows(isOn, Definitions.GetAll<PreBuilds>().Select(p => (p.Id, p.GetNameKey(), p.GetSprite())));
        }

        /// <summary>
        /// Both tabs share one content parent, so each toggle first clears it. Unity's Destroy
        /// takes effect at the end of the frame, and turning a tab off leaves the list empty.
        /// </summary>
        private void ShowRows(bool isOn, IEnumerable<(string Id, string NameKey, Sprite Icon)> rows)
        {
            foreach (Transform row in _furnitureContent)
            {
                Destroy(row.gameObject);
            }
            if (!isOn)
            {
                return;
            }

            foreach (var (id, nameKey, icon) in rows)
            {
                var row = Instantiate(_furniturePrefab, _furnitureContent);
                row.name = id;
                row.GetComponentInChildren<TextMeshProUGUI>().text = GameLocalization.Localize(nameKey);
                // Furniture rows pass a null sprite, and pre-build rows pass their own.
                row.image.sprite = icon;
                // Turning a row off keeps the previous selection, so the id stays set after
                // deselecting.
                row.onValueChanged.AddListener(on => _selected = on ? id : _selected);
            }
        }

        /// <summary>
        /// A furniture is taken from the inventory; a pre-build places its product as a broken
        /// station and takes no item.
        /// </summary>
        private void Build()
        {
            var sharedLogic = UnitySharedLogic.Instance.SharedLogic;
            var inventory = sharedLogic.Get<PlayerInventoryModule>();
            var preBuild = Definitions.Get<PreBuilds>(p => p.Id == _selected);
            // Stops when nothing buildable is chosen: a furniture id needs at least one in the
            // inventory, while a pre-build id needs nothing.
            if (preBuild == null && (_selected == null || inventory.Count(_selected) <= 0))
            {
                return;
            }

            if (preBuild == null)
            {
                inventory.Remove(_selected, 1);
            }
            var player = GameObject.FindGameObjectWithTag(Tags.Player).transform;
            // Example: a player at (0, 0, 0) facing +z with the default distance 2 builds at (0,
            // 0, 2).
            var position = SharedVector3.FromVector(player.position + player.forward * _buildDistance);
            FurnUnit.Place(sharedLogic.Get<BuildModule>().Build(SceneNames.CurrentScene, preBuild?.ProductID ?? _selected, position, preBuild != null));
        }
    }
}
