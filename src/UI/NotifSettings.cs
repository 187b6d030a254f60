/*
 * Immutable description of one notification (text, sprite and type), fixed in the constructor
 * because every setter is private.
 */
using UnityEngine;

namespace UI
{
    public class NotifSettings
    {
        public NotifSettings(string text, Sprite sprite, NotifType notifType)
        {
            Text = text;
            Sprite = sprite;
            NotifType = notifType;
        }

        public NotifType NotifType { get; private set; }
        public string Text{ get; private set; }
        public Sprite Sprite{ get; private set; }
    }
}
