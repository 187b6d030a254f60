using ConcreteSharedLogic.src;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    public class MainWeaponView : MonoBehaviour
    {
        [SerializeField] private Image _imageCircle;
        [SerializeField] private Image _weaponImage;
        
        private SharedLogic.ConcreteSharedLogic.src.Modules.EquipmentModule _equipModule;

        private void Awake()
        {
            _equipModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.EquipmentModule>();
        }
        
        private void OnEnable()
        {
            UpdateWeaponImage();
            
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.SubscribeTo<SharedLogic.ConcreteSharedLogic.src.Modules.WeaponChangeEvent>(WeaponChangeHandler);
        }

        void UpdateWeaponImage()
        {
            _imageCircle.enabled = !_equipModule.GetInfo().GetEquip(SharedLogic.ConcreteSharedLogic.src.Modules.EquipType.weapon).IsEmpty();
            _weaponImage.sprite = _equipModule.GetWeaponInfo().LoadIcon();
        }

        private void OnDisable()
        {
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.EventManager.UnSubscribeTo<SharedLogic.ConcreteSharedLogic.src.Modules.WeaponChangeEvent>(WeaponChangeHandler);
        }

        private void WeaponChangeHandler(SharedLogic.ConcreteSharedLogic.src.Modules.WeaponChangeEvent eventData)
        {
            UpdateWeaponImage();
        }

        private void Update()
        {
            _imageCircle.fillAmount = _equipModule.GetMainWeaponDurabilityNormalized();
        }
        
    }
}
