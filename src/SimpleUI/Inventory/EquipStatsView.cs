/*
 * Shows four equipment stats (attack, armor, player speed and attack speed) from the shared
 * EquipmentModule and rewrites their text every frame. Start caches the base colours and seeds the
 * last-seen values. Each Update then compares the fresh values with those cached values. For any
 * stat that moved, it tints the stat's icon and text green for a rise or red for a drop while the
 * icon scales up and back. When a pulse ends, every stat is reset to the colours taken from the
 * attack widgets.
 */
using ConcreteSharedLogic.src;
using DG.Tweening;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory
{
    public class EquipStatsView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _attack;
        [SerializeField] private TextMeshProUGUI _armor;
        [SerializeField] private TextMeshProUGUI _playerSpeed;
        [SerializeField] private TextMeshProUGUI _attackSpeed;

        [SerializeField] private Image _attackImage;
        [SerializeField] private Image _armorImage;
        [SerializeField] private Image _playerSpeedImage;
        [SerializeField] private Image _attackSpeedImage;

        /// <summary>
        /// Peak scale of a pulsing icon. The pulse grows to it over TimeToScale seconds, then
        /// returns to unit scale over TimeToReturnScale seconds.
        /// </summary>
        [SerializeField] public Vector3 ScaleValue = new Vector3(1.3f, 1.3f, 1.3f);

        [SerializeField] public float TimeToScale = 0.3f;

        [SerializeField] public float TimeToReturnScale = 0.3f;

        /// <summary>
        /// Offset added to the module's speed stat both for display and for change detection, so a
        /// stat of 5 is shown and cached as 65.
        /// </summary>
        private readonly int _defaultUISpeed = 60;
        private EquipmentModule _equipmentModule;
        /// <summary>
        /// Captured once in Start from the attack text and image, and restored on every stat after
        /// its pulse, so the four stat widgets are expected to share these base colours.
        /// </summary>
        private Color _cachedTextColor;
        private Color _cachedImageColor;


        private float _cachedAttack;
        private int _cachedArmor;
        private int _cachedPlayerSpeed;
        private float _cachedAttackSpeed;

        // Use this for initialization
        private void Start()
        {
            // These must be read before any pulse has tinted the widgets, otherwise a green or red
            // would become the colour restored after every pulse.
            _cachedImageColor = _attackImage.color;
            _cachedTextColor = _attack.color;
            _equipmentModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<EquipmentModule>();
            // Seeded at start, with the same base the displayed speed has, so the first Update does
            // not pulse.
            _cachedAttack = _equipmentModule.GetAttackStat();
            _cachedArmor = _equipmentModule.GetArmorStat();
            _cachedPlayerSpeed = _defaultUISpeed + _equipmentModule.GetPlayerSpeedStat();
            _cachedAttackSpeed = _equipmentModule.GetAttackSpeedStat();
        }

        // Update is called once per frame
        private void Update()
        {
            var attack = _equipmentModule.GetAttackStat();
            var armor = _equipmentModule.GetArmorStat();
            var playerSpeed = _defaultUISpeed + _equipmentModule.GetPlayerSpeedStat();
            var attackSpeed = _equipmentModule.GetAttackSpeedStat();

            // CompareTo is positive when the new value is higher and negative when it is lower.
            // PulseChange turns that sign into green or red, and zero skips the pulse.
            var attackComparer = attack.CompareTo(_cachedAttack);
            if (attackComparer != 0)
            {
                PulseChange(attackComparer, _attackImage, _attack);
            }

            // The cache is overwritten every frame whether or not a pulse fired, so one change
            // pulses once rather than on every following frame.
            _cachedAttack = attack;

            var armorComparer = armor.CompareTo(_cachedArmor);
            if (armorComparer != 0)
            {
                PulseChange(armorComparer, _armorImage, _armor);
            }

            _cachedArmor = armor;

            var playetSpeedComparer = playerSpeed.CompareTo(_cachedPlayerSpeed);
            if (playetSpeedComparer != 0)
            {
                PulseChange(playetSpeedComparer, _playerSpeedImage, _playerSpeed);
            }

            _cachedPlayerSpeed = playerSpeed;

            var attackSpeedComparer = attackSpeed.CompareTo(_cachedAttackSpeed);
            if (attackSpeedComparer != 0)
            {
                PulseChange(attackSpeedComparer, _attackSpeedImage, _attackSpeed);
            }

            _cachedAttackSpeed = attackSpeed;

            _attack.text = IntToStringCacher.GetString(attack);
            _armor.text = IntToStringCacher.GetString(armor);
            _playerSpeed.text = IntToStringCacher.GetString(playerSpeed);
            _attackSpeed.text = FloaToStringCacher.GetString(attackSpeed);
        }

        private void PulseChange(int comparer, Image image, TextMeshProUGUI text)
        {
            var localColor = comparer > 0 ? RaftColors.Green : RaftColors.Red;

            image.color = localColor;
            text.color = localColor;
            // Killing the scale tween lets a new change interrupt a pulse that is still running.
            // The colour is reset only when the full grow-and-shrink sequence completes.
            image.transform.DOKill();
            image.transform.DOScale(ScaleValue, TimeToScale)
                .OnComplete(() =>
                    {
                        // The shrink targets Vector3.one, so the icon's resting scale is taken to
                        // be unit scale.
                        image.transform.DOScale(Vector3.one, TimeToReturnScale)
                            .OnComplete(() =>
                            {
                                image.color = _cachedImageColor;
                                text.color = _cachedTextColor;
                            });
                    }
                );
        }
    }
}
