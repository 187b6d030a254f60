using UnityEngine;

namespace SimpleUI
{
    /// <summary>
    /// The shop window as far as the money view opens it: on the tab of the type asked.
    /// </summary>
    public class ShopManagerUI : MonoBehaviour
    {
        public enum ShopType
        {
            Gold
        }

        public ShopType CurrentType { get; private set; }

        public void ShowContent(ShopType type)
        {
            CurrentType = type;
        }
    }
}
