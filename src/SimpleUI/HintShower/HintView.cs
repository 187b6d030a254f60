/*
 * Static entry points reach the one HintView that SimpleUI shows or hides. ShowFor fills it with
 * the item's localized name and description, places it at the given point and fades it in.
 */
using ConcreteSharedLogic.src.Items;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace SimpleUI.HintShower
{
    /// <summary>
    /// An item's name and description, shown at a point of the screen until hidden.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class HintView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _name;
        [SerializeField] private TextMeshProUGUI _description;

        public static void ShowFor(GameItem item, Vector2 position, float fadeTime)
        {
            var view = SimpleUI.Instance.Show<HintView>();
            view._name.text = GameLocalization.Localize(item.GetNameKey());
            view._description.text = GameLocalization.Localize(item.GetDescriptionKey());
            view.transform.position = position;
            var group = view.GetComponent<CanvasGroup>();
            // Alpha is reset to 0 on every show, so the fade always starts from transparent and
            // lasts fadeTime seconds.
            group.alpha = 0;
            group.DOFade(1, fadeTime);
        }

        public static void Hide()
        {
            SimpleUI.Instance.Hide<HintView>();
        }
    }
}
