using UnityEngine;

namespace Core.GlobalMap
{
    /// <summary>
    /// An island's icon on the map's UI, following the island's place on the screen.
    /// </summary>
    public interface IIslandIcon
    {
        void SetIslandIcon(Transform target, int difficult, bool enableTimer, AreaIsland currentIsland, Vector3 addedOffset, Sprite Image = null);
    }
}
