/*
 * Shows the equipped main weapon's icon and a circular durability gauge. The equipment module is
 * fetched from the shared-logic singleton in Awake. The icon and the gauge's visibility are
 * refreshed on enable and on every WeaponChangeEvent while enabled, and Update rewrites the fill
 * amount each frame.
 */
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    public class MainWeaponView : MonoBehaviour
    {
        [SerializeField] private Image _imageCircle;
        [SerializeField] private Image _weaponImage;
        
        private EquipmentModule _equipModule;

        private void Awake()
        {
            _equipModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<EquipmentModule>();
        }
        
        private void OnEnable()
        {
            UpdateWeaponImage();
            
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.SubscribeTo<WeaponChangeEvent>(WeaponChangeHandler);
        }

        void UpdateWeaponImage()
        {
            // The durability circle is hidden when the weapon slot is empty, but the icon is
            // reloaded from the weapon info either way.
            _imageCircle.enabled = !_equipModule.GetInfo().GetEquip(EquipType.weapon).IsEmpty();
            _weaponImage.sprite = _equipModule.GetWeaponInfo().LoadIcon();
        }

        private void OnDisable()
        {
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.UnSubscribeTo<WeaponChangeEvent>(WeaponChangeHandler);
        }

        private void WeaponChangeHandler(WeaponChangeEvent eventData)
        {
            UpdateWeaponImage();
        }

        private void Update()
        {
            _imageCircle.fillAmount = _equipModule.GetMainWeaponDurabilityNormalized();
        }
        
    }
}
