/*
 * Fills the quest window with one button per active quest. Each button is labelled with the
 * quest's localized name and every condition's progress, and it is clickable only when the quest
 * is completed, so a tap collects the reward. The list is rebuilt on every enable, after a reward
 * is collected and after the daily reward is taken. The daily reward button shows only while its
 * countdown reads zero.
 */
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    /// <summary>
    /// The quest window: one row per active quest with its conditions' progress, tapped to collect
    /// a completed one, and the daily gift while it can be taken. A quest shown is marked seen.
    /// </summary>
    public class QuestManagerUI : MonoBehaviour
    {
        [SerializeField] private Transform _content;
        [SerializeField] private Button _questPrefab;
        [SerializeField] private Button _dailyRewardButton;
        [SerializeField] private Button _closeButton;

        private QuestModule _questModule;

        private void Awake()
        {
            _questModule = UnitySharedLogic.Instance.SharedLogic.Get<QuestModule>();
            // Closing only deactivates the window; OnEnable rebuilds the list the next time it
            // opens.
            _closeButton.onClick.AddListener(() => gameObject.SetActive(false));
            _dailyRewardButton.onClick.AddListener(() =>
            {
                UnitySharedLogic.Instance.SharedLogic.Get<DailyRewardsModule>().TakeReward();
                Refresh();
            });
        }

        private void OnEnable()
        {
            Refresh();
        }

        private void Refresh()
        {
            // Destroy takes effect at the end of the frame, so the old rows are still children
            // while the new ones are added below them.
            foreach (Transform row in _content)
                Destroy(row.gameObject);

            foreach (var quest in _questModule.GetActiveQuests())
            {
                // Completion is rechecked before IsCompleted is read below, so the label and the
                // button state use the newest progress. Listing a quest here also marks it seen.
                _questModule.CheckQuestCompleted(quest);
                _questModule.SetQuestState(QuestModule.QuestParameterType.IsSeen, quest.QuestId, true);
                var row = Instantiate(_questPrefab, _content);
                var completed = _questModule.GetQuestState(QuestModule.QuestParameterType.IsCompleted, quest.QuestId);
                // For example, quest Q with one condition C at 2 of 5, when completed, reads "Q: C
                // 2/5 " followed by the localized quest_collect text.
                row.GetComponentInChildren<TextMeshProUGUI>(true).text = GameLocalization.Localize(quest.QuestKeyName) + ": " +
                    string.Join(", ", quest.Conditions.Select((c, i) =>
                        $"{GameLocalization.Localize(c.ConditionInfo)} {_questModule.GetProgress(quest, i)}/{c.Counter}")) +
                    (completed ? " " + GameLocalization.Localize("quest_collect") : "");
                row.interactable = completed;
                // Each listener captures its own quest. The rebuild after collecting destroys this
                // button together with its listener.
                row.onClick.AddListener(() =>
                {
                    _questModule.CollectReward(quest.QuestId);
                    Refresh();
                });
            }

            _dailyRewardButton.gameObject.SetActive(
                UnitySharedLogic.Instance.SharedLogic.Get<DailyRewardsModule>().TimeToNextReward() == 0);
        }
    }
}
