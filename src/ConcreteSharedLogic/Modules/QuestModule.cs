using System.Collections.Generic;
using MessagePack;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;

namespace ConcreteSharedLogic.Modules
{
    /// <summary>
    /// The Key numbers fix the serialized layout, so saved data depends on them staying the same.
    /// </summary>
    [MessagePackObject]
    public class QuestContainerObj
    {
        [Key(0)] public int QuestId;
        [Key(1)] public bool IsCompleted;
        [Key(2)] public bool IsRewardTaken;
        [Key(3)] public bool IsTracked;
        [Key(4)] public bool IsTaken;
        [Key(5)] public bool IsSeen;
        /// <summary>
        /// Counter values recorded when the quest started, keyed by counter id.
        /// </summary>
        [Key(6)] public Dictionary<int, int> StartCounters;
    }

    [MessagePackObject]
    public class QuestContainer
    {
        [Key(0)] public List<QuestContainerObj> AllQuests;
    }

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
}
