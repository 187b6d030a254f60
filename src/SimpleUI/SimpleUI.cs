/*
 * Keeps every window as a child of the UI root and treats sibling order as stacking. Show
 * activates a window, moves it to the end and raises OnSetAsLastSibling with its type, while Hide
 * only deactivates it. The last active child counts as the top window. Windows are found by
 * component type among all children, inactive ones included.
 */
using System;
using UnityEngine;

namespace SimpleUI
{
    /// <summary>
    /// The UI root: every window is a child of it, and the last active child is the one on top.
    /// </summary>
    public class SimpleUI : SingletonMonoBehaviour<SimpleUI>
    {
        public event Action<Type> OnSetAsLastSibling;

        public T Get<T>() where T : Component
        {
            // Passing true makes inactive windows findable, so Show and Hide can reach a closed
            // window.
            return GetComponentInChildren<T>(true);
        }

        /// <summary>
        /// A window that is not there yet is made hidden, for Show to open.
        /// </summary>
        public T GetOrCreate<T>() where T : Component
        {
            var window = Get<T>();
            if (window == null)
            {
                var windowObject = new GameObject(typeof(T).Name);
                // Because the object is inactive before AddComponent runs, the new component's
                // Awake waits until Show activates it.
                windowObject.SetActive(false);
                windowObject.transform.SetParent(transform, false);
                window = windowObject.AddComponent<T>();
            }
            return window;
        }

        public T Show<T>() where T : Component
        {
            var window = GetOrCreate<T>();
            window.gameObject.SetActive(true);
            window.transform.SetAsLastSibling();
            OnSetAsLastSibling?.Invoke(typeof(T));
            return window;
        }

        public void Hide<T>() where T : Component
        {
            var window = Get<T>();
            if (window != null)
            {
                window.gameObject.SetActive(false);
            }
        }

        public bool IsActiveAny()
        {
            // Only direct children are checked, and an active child counts even if the root itself
            // is inactive.
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeSelf)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsLastActiveSibling<T>() where T : Component
        {
            // Scans from the last child backwards and stops at the first active one. For example,
            // with children A active and B inactive, A is the top window. The result is false when
            // no child is active.
            for (var i = transform.childCount - 1; i >= 0; i--)
            {
                var child = transform.GetChild(i);
                if (child.gameObject.activeSelf)
                {
                    return child.GetComponent<T>() != null;
                }
            }
            return false;
        }
    }
}
