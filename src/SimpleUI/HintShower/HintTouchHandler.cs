/*
 * Opens HintView for the stored item at the press position with a 0.6 second fade-in, and hides it
 * on release.
 */
using ConcreteSharedLogic.src.Items;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SimpleUI.HintShower
{
    /// <summary>
    /// Shows an item's hint while its icon is held.
    /// </summary>
    public class HintTouchHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private GameItem _item;

        public void Setup(GameItem item)
        {
            // Must run before a press, since the item is read when the pointer goes down.
            _item = item;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            HintView.ShowFor(_item, eventData.position, 0.6f);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            HintView.Hide();
        }
    }
}
