/*
 * Builds one button per craft recipe in Awake, labelled with the localized product, its count and
 * each requirement. A tap records the product id. Craft then looks that recipe up again, checks
 * every requirement against the inventory, removes them, adds the product and records a craft
 * statistic. The rect getters return rows and buttons so other code can point at them.
 */
using System.Linq;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Craft
{
    /// <summary>
    /// The recipes that craft from the inventory, one row each by its product: a tap selects one,
    /// and the craft button makes it when the inventory holds what it takes.
    /// </summary>
    public class CraftView : MonoBehaviour
    {
        [SerializeField] private Transform _content;
        [SerializeField] private Button _recipePrefab;
        [SerializeField] private Button _craftButton;
        [SerializeField] private Button _closeButton;

        public string CurrentSelected { get; private set; }

        private void Awake()
        {
            foreach (var recipe in Definitions.GetAll<CraftRecipe>())
            {
                var row = Instantiate(_recipePrefab, _content);
                // Naming the row by product id is what lets GetRectOf find it with Transform.Find.
                row.name = recipe.ProductId;
                row.GetComponentInChildren<TextMeshProUGUI>().text =
                    $"{GameLocalization.Localize(Definitions.Get<GameItem>(recipe.ProductId).GetNameKey())} x{recipe.Count}: " +
                    string.Join(", ", recipe.Requirements.Select(r => $"{GameLocalization.Localize(Definitions.Get<GameItem>(r.Key).GetNameKey())} x{r.Value}"));
                row.onClick.AddListener(() => CurrentSelected = recipe.ProductId);
            }
            _craftButton.onClick.AddListener(Craft);
            _closeButton.onClick.AddListener(() => gameObject.SetActive(false));
        }

        public RectTransform GetRectOf(string productId)
        {
            // Transform.Find searches direct children by name, so an unknown id gives null.
            return (RectTransform) _content.Find(productId);
        }

        public RectTransform GetRectOfCraftButton()
        {
            return _craftButton.GetComponent<RectTransform>();
        }

        public RectTransform GetRectOfCloseButton()
        {
            return _closeButton.GetComponent<RectTransform>();
        }

        private void Craft()
        {
            // When two recipes share a product, the first one found is crafted.
            var recipe = Definitions.GetAll<CraftRecipe>().FirstOrDefault(r => r.ProductId == CurrentSelected);
            var sharedLogic = UnitySharedLogic.Instance.SharedLogic;
            var inventory = sharedLogic.Get<PlayerInventoryModule>();
            // Every requirement is checked before any is removed, so a short inventory leaves
            // everything in place.
            if (recipe == null || recipe.Requirements.Any(r => inventory.Count(r.Key) < r.Value))
            {
                return;
            }

            foreach (var requirement in recipe.Requirements)
            {
                inventory.Remove(requirement.Key, requirement.Value);
            }
            // Adds the recipe's Count of the product; for example, a recipe with Count 3 adds 3.
            inventory.Add(recipe.ProductId, recipe.Count);
            sharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Craft, recipe.ProductId, recipe.Count);
        }
    }
}
