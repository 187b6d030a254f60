/*
 * Shows the player's thirst and hunger and pulses each number when it changes. Start caches the
 * current values and the text's original color. Update compares fresh values with the cache every
 * frame, pulses on any difference, then stores the new values and rewrites the text. PulseChange
 * tints a rise green and a drop red, scales the text up and back with DOTween, and restores the
 * cached color when the return scale ends.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory
{
    public class ThirstAndHungerView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _thirst;
        [SerializeField] private TextMeshProUGUI _hunger;
        public Vector3 ScaleValue = new Vector3(1.3f,1.3f,1.3f);
        public float TimeToScale = 0.3f;
        public float TimeToReturnScale = 0.3f;

        private ConcreteSharedLogic.Modules.PlayerStatsModule _playerStats;
        private Color _cachedTextColor;
        private float _cachedThirst;
        private float _cachedHunger;

        private void Start()
        {
            _playerStats = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic
                .Get<ConcreteSharedLogic.Modules.PlayerStatsModule>();
            _cachedThirst = _playerStats.GetThirst();
            _cachedHunger = _playerStats.GetHunger();
            _cachedTextColor = _thirst.color;
        }

        /// <summary>
        /// comparer is a CompareTo result. A positive value means the stat rose, so 40 to 42 turns
        /// green; a negative value means it fell, so 42 to 40 turns red.
        /// </summary>
        private void PulseChange(int comparer, TextMeshProUGUI text)
        {
            text.color = comparer > 0 ? RaftColors.Green : RaftColors.Red;
            // Kills any tweens still on the transform so a new change begins from a clean state.
            text.transform.DOKill();
            text.transform.DOScale(ScaleValue, TimeToScale).OnComplete(() =>
                {
                    text.transform.DOScale(Vector3.one, TimeToReturnScale).OnComplete(() =>
                    {
                        text.color = _cachedTextColor;
                    });
                });
        }

        private void Update()
        {
            float thirst = _playerStats.GetThirst();
            float hunger = _playerStats.GetHunger();

            // Any nonzero float difference counts, however small.
            int thirstComparer = thirst.CompareTo(_cachedThirst);
            if (thirstComparer != 0)
            {
                PulseChange(thirstComparer, _thirst);
            }

            int hungerComparer = hunger.CompareTo(_cachedHunger);
            
            
            if (hungerComparer != 0)
            {
                PulseChange(hungerComparer, _hunger);
            }

            // The cache is updated only after both comparisons, so the next frame compares against
            // this frame's values.
            _cachedHunger = hunger;
            _cachedThirst = thirst;
            _thirst.text = IntToStringCacher.GetString(thirst);
            _hunger.text = IntToStringCacher.GetString(hunger);
        }
    }
}
