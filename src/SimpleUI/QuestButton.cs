/*
 * Sets up a button that either claims the reward of the tracked quest when that quest is complete
 * or opens the quest manager screen. Every tap also plays a click sound. Start caches the quest
 * module and calls UpdateNotifCounter once a second to refresh a badge. The badge counts unseen
 * active quests, plus one when a daily reward is ready.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    public class QuestButton : MonoBehaviour
    {
        [SerializeField] bool _takeRewardOnTap;
        [SerializeField] TextMeshProUGUI _countOfNotif;
        [SerializeField] GameObject _notifyGameObject;
        [SerializeField] private Button _button;

        private QuestModule _questModule;
        
        private void Start()
        {
            // Clears listeners added from code; listeners set in the inspector stay attached.
            _button.onClick.RemoveAllListeners();

            if (_takeRewardOnTap)
                _button.onClick.AddListener(ButtonClickHandler);
            else
                _button.onClick.AddListener(ShowQuestManagerUI);

            _button.onClick.AddListener(PlayGUISound);
            
            _questModule = UnitySharedLogic.Instance.SharedLogic.Get<QuestModule>();
            // Called by method name, so renaming UpdateNotifCounter stops the badge without any
            // compile error.
            InvokeRepeating("UpdateNotifCounter", 0f, 1f);
        }

        private void SendAnal()
        {
            Anal.AnalManager.OnQuestOpen(UnitySharedLogic.Instance.SharedLogic.Get<QuestModule>().GetActiveQuests().Count,
                UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(), SceneNames.CurrentScene);
        }

        private void ButtonClickHandler()
        {
            var currentQuest = _questModule.GetTrackedQuest();

            // Opens the screen instead when no quest is tracked or the tracked quest is not
            // complete yet.
            if (currentQuest != null && _questModule.GetQuestState(QuestModule.QuestParameterType.IsCompleted, currentQuest.QuestId))
            {
                UnitySharedLogic.Instance.SharedLogic.Get<QuestModule>().CollectReward(currentQuest.QuestId);
            }
            else
            {
                ShowQuestManagerUI();
            }
        }

        void ShowQuestManagerUI()
        {
            SimpleUI.Instance.Show<QuestManagerUI>();
            // The analytics event is sent after the screen is shown and reports the active quest
            // count and player level.
            SendAnal();
        }

        void UpdateNotifCounter()
        {
            int notifCounter = 0;
            foreach (var quest in _questModule.GetActiveQuests())
            {
                // Only unseen quests add to the count.
                notifCounter = _questModule.GetQuestState(QuestModule.QuestParameterType.IsSeen, quest.QuestId)
                    ? notifCounter
                    : notifCounter + 1;
                // Completion is checked for every active quest on each tick, even when the badge
                // references are missing.
                _questModule.CheckQuestCompleted(quest);
            }

            var dailyRewardCounter =
                UnitySharedLogic.Instance.SharedLogic.Get<DailyRewardsModule>().TimeToNextReward() == 0
                    ? 1
                    : 0;
            // For example, three active quests with one seen and a daily reward ready give 2 + 1 =
            // 3.
            notifCounter += dailyRewardCounter;
            
            // Without both badge references, only the counting and completion checks run.
            if (_countOfNotif != null && _notifyGameObject != null)
            {
                _countOfNotif.text = $"{notifCounter}";
                _notifyGameObject.SetActive(notifCounter > 0);
            }
        }
        
        private void PlayGUISound()
        {
            MasterAudio.PlaySound("GUI (1)");
        }
    }
}
