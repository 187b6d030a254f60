/*
 * Shows the money balance in a label every frame and offers an add-money button that opens the
 * shop on its gold section. The button is shown only once the tutorial module reports completion,
 * which is checked each time the object is enabled.
 */
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Money
{
    public class MoneyShower : MonoBehaviour   
    {
        [SerializeField]
        private TextMeshProUGUI _moneyCount;

        [SerializeField] private Button _addMoney;

        private MoneyModule _moneyModule;
        
        private void Start()
        {
            _moneyModule = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<MoneyModule>();
            // Registered in Start, which runs once, so enabling the object repeatedly does not
            // stack listeners.
            _addMoney.onClick.AddListener(() =>
            {
                SingletonMonoBehaviour<SimpleUI>.Instance.Show<ShopManagerUI>();
                SingletonMonoBehaviour<SimpleUI>.Instance.Get<ShopManagerUI>().ShowContent(ShopManagerUI.ShopType.Gold);
                PlayGUISound();
            });
        }

        private void OnEnable()
        {
            _addMoney.gameObject.SetActive(
                SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<TutorialModule>()
                    .IsTutorialCompleted());
        }

        private void Update()
        {
            _moneyCount.text = IntToStringCacher.GetString((float)_moneyModule.GetMoneyAmount());
        }

        private void PlayGUISound()
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySound("GUI (1)");
        }
    }
}
