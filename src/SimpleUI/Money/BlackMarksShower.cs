/*
 * Mirrors the player's black mark balance into a text label. The module is looked up once in
 * Start, and every frame the amount is truncated to an int and formatted through
 * IntToStringCacher.
 */
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;

namespace SimpleUI.Money
{
    public class BlackMarksShower : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _moneyCount;

        private BlackMarkModule _blackMarkModule;

        private void Start()
        {
            _blackMarkModule = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<BlackMarkModule>();
        }

        private void Update()
        {
            _moneyCount.text = IntToStringCacher.GetString((int)_blackMarkModule.GetMarksAmount());
        }
    }
}
