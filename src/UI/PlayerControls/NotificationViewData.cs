using System;
using UnityEngine;

namespace UI.PlayerControls
{
    /// <summary>
    /// How a notification moves in and fades: times in seconds, the start of its move, and how
    /// long it stays before fading out.
    /// </summary>
    [Serializable]
    public class NotificationViewData
    {
        public Vector3 MovementStartPos;
        public float MovementTime = 0.3f;
        public float ShowTime = 0.3f;
        public float DelayTime = 2f;
        public float HideTime = 0.5f;
    }
}
