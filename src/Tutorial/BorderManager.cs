/*
 * Turns the tutorial's boundary objects on or off per step and looks up each step's spawn point.
 * Units are configured in the Inspector, and more than one unit can share a step.
 */
using UnityEngine;
using SimpleUI;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace Tutorial
{
    public class BorderManager : MonoBehaviour
    {
        [SerializeField] private BorderUnit[] _borderUnits;

        /// <summary>
        /// All borders are turned off first, then every unit for the given step is turned on. For
        /// Completed, all borders stay off.
        /// </summary>
        public void SetupBorders(TutorialStep step)
        {
            DisableAllBorders();
            if (step == TutorialStep.Completed)
                return;

            for (int i = 0; i < _borderUnits.Length; i++)
            {
                BorderUnit unit = _borderUnits[i];
                if (unit.Step == step)
                {
                    unit.ActivateBorders(true);
                }
            }
        }

        /// <summary>
        /// Returns the spawn point of the first unit for the step. Returns null when no unit
        /// matches or that unit has none assigned.
        /// </summary>
        public Transform GetSpawnPoint(TutorialStep step)
        {
            for (int i = 0; i < _borderUnits.Length; i++)
            {
                BorderUnit unit = _borderUnits[i];
                if (unit.Step == step)
                {
                    return unit.GetSpawnPoint();
                }
            }
            return null;
        }

        private void DisableAllBorders()
        {
            for (int i = 0; i < _borderUnits.Length; i++)
            {
                _borderUnits[i].ActivateBorders(false);
            }
        }

        /// <summary>
        /// A unit with no border object is skipped when borders are switched.
        /// </summary>
        [System.Serializable]
        private class BorderUnit
        {
            public TutorialStep Step;
            [SerializeField] private GameObject _borderObj;
            [SerializeField] private Transform _spawnPoint;

            public void ActivateBorders(bool activate)
            {
                if (_borderObj != null)
                {
                    _borderObj.SetActive(activate);
                }
            }

            public Transform GetSpawnPoint()
            {
                return _spawnPoint;
            }
        }
    }
}
