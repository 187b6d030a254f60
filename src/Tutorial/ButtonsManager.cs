using System;
using System.Collections.Generic;
using System.Linq;
using SimpleUI;
using UnityEngine;

namespace Tutorial
{
    /// <summary>
    /// The HUD's buttons by name, as the tutorial turns them off and on and points the overlay's
    /// hole at them; each goes back to the active state it had at the start.
    /// </summary>
    public class ButtonsManager : MonoBehaviour
    {
        [SerializeField] private TutorButton[] _buttons;

        private readonly Dictionary<TutorButton, bool> _startingStates = new Dictionary<TutorButton, bool>();

        private void Awake()
        {
            foreach (var button in _buttons)
            {
                _startingStates[button] = button.Button.activeSelf;
            }
        }

        public void DisableButton(string buttonName)
        {
            SetActiveOfButton(buttonName, false);
        }

        public void SetActiveOfButton(string buttonName, bool active)
        {
            // A name this HUD has no button for is skipped.
            foreach (var button in _buttons.Where(b => b.Name == buttonName))
            {
                button.Button.SetActive(active);
            }
        }

        public void ActiveButtonOn(string buttonName, float holeKoeff)
        {
            var button = _buttons.First(b => b.Name == buttonName).Button;
            button.SetActive(true);
            SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(button.GetComponent<RectTransform>(), holeKoeff);
            SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
        }

        public void ActiveButtonOff()
        {
            SimpleUI.SimpleUI.Instance.Hide<ModalBlockerUI>();
        }

        public void SetToStartingStateAllButtons()
        {
            foreach (var button in _buttons)
            {
                button.Button.SetActive(_startingStates[button]);
            }
        }

        [Serializable]
        private class TutorButton
        {
            public string Name;
            public GameObject Button;
        }
    }
}
