/*
 * Each frame, shows the player's level, read from the experience module that Start fetches once,
 * in _level through IntToStringCacher.
 */
using TMPro;
using UnityEngine;

namespace SimpleUI.Inventory
{
    public class LevelAndNameView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _level;
        [SerializeField] private TextMeshProUGUI _playerName;

        private ConcreteSharedLogic.Modules.ExperienceModule _experienceModule;

        private void Start()
        {
            _experienceModule = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic
                .Get<ConcreteSharedLogic.Modules.ExperienceModule>();
        }

        private void Update()
        {
            _level.text = IntToStringCacher.GetString(_experienceModule.GetLvl());
        }
    }
}
