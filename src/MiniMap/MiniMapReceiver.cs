using UnityEngine;

namespace MiniMap
{
    /// <summary>
    /// The mini-map's sprites, by the name of what they show, from Resources/MiniMap.
    /// </summary>
    public class MiniMapReceiver : MonoBehaviour
    {
        public static Sprite GetMiniMapSprite(string name)
        {
            return Resources.Load<Sprite>("MiniMap/" + name);
        }
    }
}
