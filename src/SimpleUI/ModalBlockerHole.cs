/*
 * Passes pointer and submit events that land on a modal blocker's hole through to whatever UI lies
 * beneath it. Each handler raycasts every graphic under the pointer and orders the hits by depth.
 * It then skips the blocker's own entries and calls the matching handler found on or above the
 * next hit. All handlers refill the same _results list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SimpleUI
{
    public class ModalBlockerHole : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
        IPointerEnterHandler, IPointerExitHandler, ISubmitHandler
    {
        private List<RaycastResult> _results = new List<RaycastResult>();
        
        public void OnPointerClick(PointerEventData eventData)
        {
            SortedRaycast(eventData, _results);

            // Fewer than three hits means nothing lies below the blocker, so the event is
            // swallowed.
            if (_results.Count < 3)
            {
                return;
            }
            
            //Берем третий элемент, т.к. два первых есть ModalBlocker
            var target = _results[2].gameObject.GetComponentInParent<IPointerClickHandler>();
            // Comparing with this stops the blocker from forwarding an event back to itself, which
            // would recurse.
            if (target != null && target != this)
            {
                target.OnPointerClick(eventData);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            SortedRaycast(eventData, _results);

            if (_results.Count < 3)
            {
                return;
            }
            
            //Берем третий элемент, т.к. два первых есть ModalBlocker
            var target = _results[2].gameObject.GetComponentInParent<IPointerDownHandler>();
            if (target != null && target != this)
            {
                // Down and up are forwarded only when the receiving component is enabled; click,
                // enter, exit and submit do not check this.
                var handler = target as MonoBehaviour;
                if(handler.enabled)
                    target.OnPointerDown(eventData);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            SortedRaycast(eventData, _results);

            if (_results.Count < 3)
            {
                return;
            }
            
            //Берем третий элемент, т.к. два первых есть ModalBlocker
            var target = _results[2].gameObject.GetComponentInParent<IPointerUpHandler>();
            if (target != null && target != this)
            {
                var handler = target as MonoBehaviour;
                if(handler.enabled)
                    target.OnPointerUp(eventData);
            }
        }
        
        /// <summary>
        /// Sorts by descending depth, so the graphic drawn on top comes first and the blocker's own
        /// layers take indices 0 and 1.
        /// </summary>
        private static void SortedRaycast(PointerEventData eventData, List<RaycastResult> results)
        {
            EventSystem.current.RaycastAll(eventData, results);
            results.Sort(delegate(RaycastResult r1, RaycastResult r2) { return r2.depth.CompareTo(r1.depth); });
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            SortedRaycast(eventData, _results);

            if (_results.Count < 3)
            {
                return;
            }
            
            //Берем третий элемент, т.к. два первых есть ModalBlocker
            var target = _results[2].gameObject.GetComponentInParent<IPointerEnterHandler>();
            if (target != null && target != this)
            {
                target.OnPointerEnter(eventData);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            SortedRaycast(eventData, _results);

            if (_results.Count < 3)
            {
                return;
            }
            
            //Берем третий элемент, т.к. два первых есть ModalBlocker
            var target = _results[2].gameObject.GetComponentInParent<IPointerExitHandler>();
            if (target != null && target != this)
            {
                target.OnPointerExit(eventData);
            }
        }

        public void OnSubmit(BaseEventData baseData)
        {
            // Submit data that is not a PointerEventData has no position to raycast from, so it is
            // ignored.
            var eventData = baseData as PointerEventData;
            if (eventData == null)
                return;
            
            SortedRaycast(eventData, _results);

            if (_results.Count < 3)
            {
                return;
            }
            
            //Берем третий элемент, т.к. два первых есть ModalBlocker
            var target = _results[2].gameObject.GetComponentInParent<ISubmitHandler>();
            if (target != null && target != this)
            {
                target.OnSubmit(eventData);
            }
        }
    }
}
