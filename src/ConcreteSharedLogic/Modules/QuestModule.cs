/*
 * Keeps one saved entry per quest definition and computes progress from statistics. AfterSetState
 * builds runtime Quest objects from definitions and adds entries for new ones. It then takes the
 * available quests and re-runs that step on each level up. A taken quest snapshots its condition
 * counts, and progress is the statistic growth since then, capped at each condition's Counter.
 * CheckQuestCompleted marks completion, records a QuestComplete statistic and may collect the
 * reward. CollectReward pays exp, money and mail items, then takes quests again, since quest
 * requirements wait on the required quest's reward being taken. Every flag change goes through
 * SetQuestState, which pushes an event carrying the quest's string id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using MessagePack;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using SharedLogic.Extensions;

namespace ConcreteSharedLogic.Modules
{
    [MessagePackObject]
    public class QuestContainerObj
    {
        /// <summary>
        /// Hash of the quest config's string id, as computed in the Quest constructor.
        /// </summary>
        [Key(0)] public int QuestId;
        [Key(1)] public bool IsCompleted;
        [Key(2)] public bool IsRewardTaken;
        [Key(3)] public bool IsTracked;
        [Key(4)] public bool IsTaken;
        [Key(5)] public bool IsSeen;
        /// <summary>
        /// Maps a condition's index in Quest.Conditions to its statistic total at the time the
        /// quest was taken.
        /// </summary>
        [Key(6)] public Dictionary<int, int> StartCounters;
    }

    [MessagePackObject]
    public class QuestContainer
    {
        [Key(0)] public List<QuestContainerObj> AllQuests;
    }

    /// <summary>
    /// QuestID here is the config's string id, not the hashed QuestId.
    /// </summary>
    public struct ParameterQuestUpdatedEvent
    {
        public ParameterQuestUpdatedEvent(QuestModule.QuestParameterType questParameterType, string questID, bool stateValue)
        {
            QuestParameterType = questParameterType;
            QuestID = questID;
            StateValue = stateValue;
        }

        public QuestModule.QuestParameterType QuestParameterType { get; private set; }
        public string QuestID { get; private set; }
        public bool StateValue { get; private set; }
    }

    public struct QuestTakedEvent
    {
        public QuestTakedEvent(QuestModule.Quest quest)
        {
            Quest = quest;
        }

        public QuestModule.Quest Quest { get; private set; }
    }

    public struct QuestRewardTakenEvent
    {
        public QuestRewardTakenEvent(QuestModule.Quest quest)
        {
            Quest = quest;
        }

        public QuestModule.Quest Quest { get; private set; }
    }

    /// <summary>
    /// Keeps one entry per quest definition, keyed by the hash of its id. A quest is taken at the
    /// start or once its requirements hold; its conditions count the statistics gained since it
    /// was taken.
    /// </summary>
    public class QuestModule : ModuleBase<QuestContainer>
    {
        public enum QuestParameterType
        {
            /// <summary>
            /// The getter and setter switches send IsSeen and any unknown value to the default
            /// branch.
            /// </summary>
            IsCompleted,
            IsRewardTaken,
            IsTracked,
            IsTaken,
            IsSeen
        }

        public class Quest
        {
            /// <summary>
            /// Conditions and requirements are matched to the quest by comparing their QuestId to
            /// config.Id. Condition order gives the index used as the StartCounters key, so
            /// reordering conditions in the definitions pairs snapshots with different conditions.
            /// </summary>
            public Quest(QuestConfig config)
            {
                Config = config;
                // GetQuest and GetQuestObj return the first match on this hash, so quest ids need
                // distinct hashes.
                QuestId = HashHelper.ComputeHash(config.Id);
                Conditions = Definitions.GetAll<QuestConditionsConfig>().Where(c => c.QuestId == config.Id).ToList();
                Requires = Definitions.GetAll<QuestRequiresConfig>().Where(r => r.QuestId == config.Id).ToList();
            }

            public QuestConfig Config { get; private set; }
            public int QuestId { get; private set; }
            public List<QuestConditionsConfig> Conditions { get; private set; }
            public List<QuestRequiresConfig> Requires { get; private set; }
            public string QuestKeyName => Config.GetNameKey();
            public int QuestRewardExp => Config.QuestRewardExp;
            public int QuestRewardMoney => Config.QuestRewardMoney;
            public Dictionary<string, int> QuestRewardItem => Config.QuestRewardItem;
        }

        private List<Quest> _quests;

        public QuestModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        public List<Quest> GetActiveQuests()
        {
            // Active means taken with the reward not yet collected, so completed but uncollected
            // quests are included.
            return _quests.Where(q => GetQuestState(QuestParameterType.IsTaken, q.QuestId)
                                      && !GetQuestState(QuestParameterType.IsRewardTaken, q.QuestId)).ToList();
        }

        public Quest GetTrackedQuest()
        {
            // Returns null when no active quest is tracked.
            return GetActiveQuests().FirstOrDefault(q => GetQuestState(QuestParameterType.IsTracked, q.QuestId));
        }

        public bool GetQuestState(QuestParameterType type, int questId)
        {
            // GetQuestObj returns null for an id with no entry, and reading a flag then throws.
            // AfterSetState adds an entry for each defined quest.
            var obj = GetQuestObj(questId);
            switch (type)
            {
                case QuestParameterType.IsCompleted:
                    return obj.IsCompleted;
                case QuestParameterType.IsRewardTaken:
                    return obj.IsRewardTaken;
                case QuestParameterType.IsTracked:
                    return obj.IsTracked;
                case QuestParameterType.IsTaken:
                    return obj.IsTaken;
                default:
                    return obj.IsSeen;
            }
        }

        /// <summary>
        /// Tracking a quest stops tracking the others.
        /// </summary>
        [SharedLogicCommand]
        internal void SetQuestState(QuestParameterType type, int questId, bool value)
        {
            var obj = GetQuestObj(questId);
            switch (type)
            {
                case QuestParameterType.IsCompleted:
                    obj.IsCompleted = value;
                    break;
                case QuestParameterType.IsRewardTaken:
                    obj.IsRewardTaken = value;
                    break;
                case QuestParameterType.IsTracked:
                    // Setting tracked clears the flag on every entry first, so at most one quest
                    // is tracked. Setting it false only clears this one.
                    if (value)
                        State.AllQuests.ForEach(x => x.IsTracked = false);
                    obj.IsTracked = value;
                    break;
                case QuestParameterType.IsTaken:
                    obj.IsTaken = value;
                    break;
                default:
                    obj.IsSeen = value;
                    break;
            }

            // GetQuest needs a loaded definition for the id, otherwise Config is read from null.
            SharedLogic.EventManager.PushEvent(new ParameterQuestUpdatedEvent(type, GetQuest(questId).Config.Id, value));
        }

        /// <summary>
        /// What the condition has counted since the quest was taken, at most its Counter.
        /// </summary>
        public int GetProgress(Quest quest, int conditionIndex)
        {
            var obj = GetQuestObj(quest.QuestId);
            int start;
            // TryGetValue leaves start at 0 when no snapshot exists, so such a condition counts
            // the full statistic.
            obj.StartCounters.TryGetValue(conditionIndex, out start);
            // Example: Counter 5, current count 12, start 9 gives min(5, 3) = 3.
            return Math.Min(quest.Conditions[conditionIndex].Counter, CountCondition(quest.Conditions[conditionIndex]) - start);
        }

        [SharedLogicCommand]
        internal void CheckQuestCompleted(Quest quest)
        {
            // Only taken, not yet completed quests are checked, so completion and its statistic
            // happen once.
            if (!GetQuestState(QuestParameterType.IsTaken, quest.QuestId)
                || GetQuestState(QuestParameterType.IsCompleted, quest.QuestId))
                return;

            // Every condition must reach its Counter. A quest with no conditions completes on its
            // first check once taken.
            for (int i = 0; i < quest.Conditions.Count; i++)
            {
                if (GetProgress(quest, i) < quest.Conditions[i].Counter)
                    return;
            }

            SetQuestState(QuestParameterType.IsCompleted, quest.QuestId, true);
            // Recorded as a statistic, so other quests' conditions and counts can use quest
            // completions.
            SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.QuestComplete, quest.Config.Id, 1);

            // With AutoReward the reward is paid in the same command as completion.
            if (quest.Config.AutoReward)
                CollectReward(quest.QuestId);
        }

        /// <summary>
        /// Gives a completed quest's exp and money, sends its items to mail, and takes the quests
        /// that waited for it.
        /// </summary>
        [SharedLogicCommand]
        internal void CollectReward(int questId)
        {
            // The reward can be collected only once, and only after completion.
            if (!GetQuestState(QuestParameterType.IsCompleted, questId)
                || GetQuestState(QuestParameterType.IsRewardTaken, questId))
                return;

            var quest = GetQuest(questId);
            // Flags are set before paying, and tracking is dropped because the quest stops being
            // active.
            SetQuestState(QuestParameterType.IsRewardTaken, questId, true);
            SetQuestState(QuestParameterType.IsTracked, questId, false);

            SharedLogic.Get<ExperienceModule>().AddExp(quest.QuestRewardExp);
            SharedLogic.Get<MoneyModule>().AddMoney((uint) quest.QuestRewardMoney);
            // Reward items go to mail with source "quest", not straight into an inventory.
            foreach (var item in quest.QuestRewardItem)
                SharedLogic.Get<MailStorageModule>().AddItem(item.Key, item.Value, "quest");

            SharedLogic.EventManager.PushEvent(new QuestRewardTakenEvent(quest));
            // Must run after IsRewardTaken is set, because QuestComplete requirements of other
            // quests read that flag.
            TakeAvailableQuests();
        }

        private Quest GetQuest(int questId)
        {
            return _quests.Find(q => q.QuestId == questId);
        }

        private QuestContainerObj GetQuestObj(int questId)
        {
            return State.AllQuests.Find(x => x.QuestId == questId);
        }

        private int CountCondition(QuestConditionsConfig condition)
        {
            // Enum.Parse throws for a name not in ActionType. The result sums the statistic over
            // every item id listed in the condition.
            var action = (ActionType) Enum.Parse(typeof(ActionType), condition.ActionType);
            return condition.ItemIds.Sum(id => SharedLogic.Get<StatisticModule>().GetStatisticCount(action, id));
        }

        private bool RequirementMet(QuestRequiresConfig require)
        {
            // The compare type is parsed for every requirement, so even a QuestComplete
            // requirement needs a valid CompareType or Enum.Parse throws.
            var compareType = (ConfigUtils.CompareType) Enum.Parse(typeof(ConfigUtils.CompareType), require.CompareType);
            switch ((ActionType) Enum.Parse(typeof(ActionType), require.QuestRequiresType))
            {
                case ActionType.QuestComplete:
                    // Requirement holds the other quest's string id, hashed here. It is met only
                    // once that quest's reward is collected, not merely when it is completed.
                    return GetQuestState(QuestParameterType.IsRewardTaken, HashHelper.ComputeHash(require.Requirement));
                case ActionType.PlayerLevel:
                    // Compares the current level against Requirement parsed as an integer.
                    return ConfigUtils.CompareByType(compareType, SharedLogic.Get<ExperienceModule>().GetLvl(), int.Parse(require.Requirement));
                default:
                    // Any other requirement type is never met, which blocks the quest.
                    return false;
            }
        }

        private void TakeAvailableQuests()
        {
            foreach (var quest in _quests)
            {
                if (GetQuestState(QuestParameterType.IsTaken, quest.QuestId))
                    continue;
                // FromStart quests are taken whatever their requirements. Others need at least one
                // requirement, and all must be met, so a non-start quest without requirements is
                // never taken here.
                if (!quest.Config.FromStart && (quest.Requires.Count == 0 || !quest.Requires.All(RequirementMet)))
                    continue;

                var obj = GetQuestObj(quest.QuestId);
                // Snapshots replace any earlier ones, so statistics gained before taking do not
                // count. Example: a Get condition at 7 when taken needs 7 plus its Counter to
                // finish.
                obj.StartCounters = new Dictionary<int, int>();
                for (int i = 0; i < quest.Conditions.Count; i++)
                    obj.StartCounters[i] = CountCondition(quest.Conditions[i]);
                SetQuestState(QuestParameterType.IsTaken, quest.QuestId, true);
                // IsTaken is already set, so this quest is active itself; it is tracked only when
                // no active quest is tracked yet.
                if (GetTrackedQuest() == null)
                    SetQuestState(QuestParameterType.IsTracked, quest.QuestId, true);

                SharedLogic.EventManager.PushEvent(new QuestTakedEvent(quest));
            }
        }

        /// <summary>
        /// Quests added to the definitions since the save get an entry.
        /// </summary>
        protected override void AfterSetState()
        {
            // Rebuilt from definitions on every state set. Saved entries whose definition is gone
            // stay in AllQuests.
            _quests = Definitions.GetAll<QuestConfig>().Select(c => new Quest(c)).ToList();
            foreach (var quest in _quests)
            {
                if (!State.AllQuests.Exists(x => x.QuestId == quest.QuestId))
                    State.AllQuests.Add(new QuestContainerObj {QuestId = quest.QuestId, StartCounters = new Dictionary<int, int>()});
            }

            // Taken at load so quests whose requirements are already met become active.
            TakeAvailableQuests();
            // Level ups re-run the take step so PlayerLevel requirements are checked again.
            SharedLogic.EventManager.SubscribeTo<LevelUpEvent>(e => TakeAvailableQuests());
        }

        protected override void MakeDefaultStateProtected()
        {
            // Starts empty; AfterSetState adds the entries.
            State = new QuestContainer {AllQuests = new List<QuestContainerObj>()};
        }
    }
}
