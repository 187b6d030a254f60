/*
 * Hides an island's own global map pointer while the death indicator's pointer targets that
 * island. Awake finds the receiver even on an inactive child, and LateUpdate toggles it; enabling
 * the receiver creates its pointer and disabling it removes the pointer.
 */
using UnityEngine;

namespace Core.GlobalMap
{
    [RequireComponent(typeof(AreaIsland))]
    public class IslandPointerModifier : MonoBehaviour
    {
        private AreaIsland _areaIsland;

        private GlobalMapPointerReciever _globalMapPointerReciever;

        private bool _deathPointer;
        
        private void Awake()
        {
            _areaIsland = GetComponent<AreaIsland>();
            _globalMapPointerReciever = GetComponentInChildren<GlobalMapPointerReciever>(true);
        }

        private void LateUpdate()
        {
            bool deatPointerOnMap = DeathIndicator.Pointer != null;

            // This runs only when the death pointer appears or disappears, not on every frame.
            if (_deathPointer != deatPointerOnMap)
            {
                _globalMapPointerReciever.enabled =
                    !deatPointerOnMap || DeathIndicator.Pointer.GetTarget() != _areaIsland.transform;
                _deathPointer = deatPointerOnMap;
            }
        }
    }
}
