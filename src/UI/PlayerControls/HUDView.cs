using UnityEngine;

namespace UI.PlayerControls
{
    /// <summary>
    /// The in-game HUD window; its counters and views are children of it.
    /// </summary>
    public class HUDView : MonoBehaviour
    {
        public static void Notify(string text, Sprite sprite)
        {
            Notifications.Add(new NotifSettings(text, sprite, NotifType.Default));
        }
    }
}
