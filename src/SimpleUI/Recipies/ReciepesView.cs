/*
 * Fills a window with one station's recipes. The title is the station's localized name. The body
 * has one line per FabriqueReciepes whose FactoryID matches, giving the product and its count,
 * each requirement with its amount, and the craft time in seconds. The window is then shown and
 * moved to the top of its parent.
 */
using System.Linq;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Recipies
{
    /// <summary>
    /// What a station makes: each recipe's product, what it takes and how long.
    /// </summary>
    public class ReciepesView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _title;
        [SerializeField] private TextMeshProUGUI _recipes;
        [SerializeField] private Button _closeButton;

        private void Awake()
        {
            _closeButton.onClick.AddListener(() => gameObject.SetActive(false));
        }

        public void ShowWithFabriques(string factoryId)
        {
            _title.text = GameLocalization.Localize(Definitions.Get<FurnituresItems>(factoryId).GetNameKey());
            // Recipes keep the order GetAll returns them in, and a station with no recipes gets an
            // empty body.
            _recipes.text = string.Join("\n", Definitions.GetAll<FabriqueReciepes>().Where(r => r.FactoryID == factoryId).Select(r =>
                $"{GameLocalization.Localize(Definitions.Get<GameItem>(r.ProductId).GetNameKey())} x{r.Count}: " +
                string.Join(", ", r.Requirements.Select(req => $"{GameLocalization.Localize(Definitions.Get<GameItem>(req.Key).GetNameKey())} x{req.Value}")) +
                $", {r.CraftTimeInSeconds}{GameLocalization.Localize("second")}"));
            gameObject.SetActive(true);
            transform.SetAsLastSibling();
        }
    }
}
