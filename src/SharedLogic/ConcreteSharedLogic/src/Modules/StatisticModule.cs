using System.Collections.Generic;
using MessagePack;
using SharedLogic.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    /// <summary>
    /// What a statistic counts; configs name these by string.
    /// </summary>
    public enum ActionType
    {
        None,
        Get,
        Use,
        PlayerEnergy,
        Buildings,
        PlayerLevel,
        QuestComplete,
        Travel,
        Interact,
        Harvest,
        Build,
        Kill,
        Craft,
        SpendEnergy,
        Smelt,
        Equip,
        OfferShow,
        OpenRegion,
        SessionCount,
        ItemBought,
        EventIslandCounter
    }

    /// <summary>
    /// Facts that hold until they are stored again, such as the last island reached.
    /// </summary>
    public enum TemporaryStats
    {
        None,
        LastIsland,
        IsDeadLastTime
    }

    [MessagePackObject]
    public class StatisticState
    {
        /// <summary>
        /// Per action, the running count for each id.
        /// </summary>
        [Key(0)]
        public Dictionary<ActionType, Dictionary<string, int>> Counters;

        [Key(1)]
        public Dictionary<TemporaryStats, string> TempStats;
    }

    public class StatisticModule : ModuleBase<StatisticState>
    {
        public StatisticModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        [SharedLogicCommand]
        internal void StoreStatitic(ActionType action, string id, int count)
        {
            if (!State.Counters.TryGetValue(action, out var counters))
            {
                counters = new Dictionary<string, int>();
                State.Counters.Add(action, counters);
            }
            counters.TryGetValue(id, out var current);
            counters[id] = current + count;
        }

        public int GetStatisticCount(ActionType action, string id)
        {
            return State.Counters.TryGetValue(action, out var counters) && counters.TryGetValue(id, out var count) ? count : 0;
        }

        [SharedLogicCommand]
        internal void StoreTempStats(TemporaryStats stat, string value)
        {
            State.TempStats[stat] = value;
        }

        /// <summary>
        /// True when the stat was last stored with this value.
        /// </summary>
        public bool GetTempStats(TemporaryStats stat, string value)
        {
            return State.TempStats.TryGetValue(stat, out var stored) && stored == value;
        }

        protected override void AfterSetState()
        {
            // Saves written before the temporary stats existed have none.
            State.TempStats ??= new Dictionary<TemporaryStats, string>();
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new StatisticState
            {
                Counters = new Dictionary<ActionType, Dictionary<string, int>>(),
                TempStats = new Dictionary<TemporaryStats, string>()
            };
        }
    }
}
