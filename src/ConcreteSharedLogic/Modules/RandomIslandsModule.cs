/*
 * Tracks the random islands: when each was shown, for how long, and whether it is still visible.
 * An island is registered once by name through SetIsland and shown with a lifetime and refresh
 * time through StartRandomIsland. It is hidden by CheckAllIslands when its time reads zero, either
 * because it has expired or because a forced flag was set. Hiding clears stored island objects
 * and, for trader islands, disables the trade module. Spawn conditions are checked against energy,
 * level, buildings and statistics from other modules, and AfterSetState builds the lookups the
 * other methods read.
 */
using MessagePack;
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using static StartTripUI;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.SharedLogic.src.Core;
using UnityEngine;

namespace ConcreteSharedLogic.Modules
{
    /// <summary>
    /// StartTime is a millisecond timestamp, while LifeTime and RefreshTimer are seconds that are
    /// multiplied by 1000 where they are compared.
    /// </summary>
    [MessagePackObject(false)]
    public class RandomGenIsland
    {
        [Key(0)]
        public string Name;
        [Key(1)]
        public int LifeTime;
        [Key(2)]
        public long StartTime;
        [Key(3)]
        public bool IsActive;
        [Key(4)]
        public long RefreshTimer;
        /// <summary>
        /// Set by ForceDeactivateIsland to make GetTimeLeft read zero; DeactivateRandomIsland
        /// clears it.
        /// </summary>
        [Key(5)]
        public bool ForceDeactivate;
    }

    [MessagePackObject(false)]
    public class RandomIslands
    {
        /// <summary>
        /// Keys are insertion positions assigned by SetNewIsland; every lookup goes by the Name
        /// field, not by key.
        /// </summary>
        [Key(0)]
        public Dictionary<int, RandomGenIsland> AllRandomIslands;
    }

    /// <summary>
    /// Raised by StartRandomIsland each time an island is started or restarted.
    /// </summary>
    public struct IslandShowEvent
    {
        public IslandShowEvent(string island)
        {
            IslandName = island;
        }
        public string IslandName { get; private set; }
    }

    /// <summary>
    /// Raised by DeactivateRandomIsland when an island is hidden.
    /// </summary>
    public struct IslandDeactivateEvent
    {
        public IslandDeactivateEvent(string island)
        {
            IslandName = island;
        }
        public string IslandName { get; private set; }
    }

    public class RandomIslandsGeneratorModule : ModuleBase<RandomIslands>
    {
        /// <summary>
        /// Scene names, not island ids, of every configured random island; filled once in
        /// AfterSetState.
        /// </summary>
        private List<string> _randomIslands;
        /// <summary>
        /// Maps each configured random island id to its scene name; only ids from
        /// RandomIslandConfig are present.
        /// </summary>
        private Dictionary<string, string> _islandNameToSceneName;
        /// <summary>
        /// Every island definition by id, rebuilt on each AfterSetState.
        /// </summary>
        private Dictionary<string, Island> _islands;

        public RandomIslandsGeneratorModule(SharedLogic.Core.SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        [SharedLogic.Core.SharedLogicCommand]
        private void SetNewIsland(string name)
        {
            var newIsland = new RandomGenIsland
            {
                Name = name,
                LifeTime = 0,
                StartTime = 0,
                IsActive = false,
                RefreshTimer = 0
            };

            // The key is the current count, so keys run 0, 1, 2… in insertion order while entries
            // are only added.
            State.AllRandomIslands.Add(State.AllRandomIslands.Count, newIsland);
        }

        public bool IsSceneRandomIsland(string sceneName)
        {
            for (int i = 0; i < _randomIslands.Count; i++)
            {
                string lScene = _randomIslands[i];

                // Compares scene names, so callers pass a scene name rather than an island id.
                if (lScene == sceneName)
                {
                    return true;
                }
            }

            return false;
        }

        public void SetIsland(string name)
        {
            foreach (var island in State.AllRandomIslands)
            {
                // A second call with an already registered name adds nothing.
                if (island.Value.Name == name)
                {
                    return;
                }
            }

            SetNewIsland(name);
        }

        public void StartRandomIsland(string name, int lifetime, int refreshTimer)
        {
            foreach (var island in State.AllRandomIslands)
            {
                if (island.Value.Name == name)
                {
                    island.Value.LifeTime = lifetime;
                    // Restarting an active island resets its clock and lifetime as well.
                    island.Value.StartTime = SharedTime.GetTimestamp(true);

                    // CreateNew is called only on the change from inactive to active, not when a
                    // live trader island is restarted.
                    if (!island.Value.IsActive)
                    {
                        if (_islands.ContainsKey(name) && _islands[name].IslandType == IslandType.TraderIsland)
                        {
                            SharedLogic.Get<TradeIslandModule>().CreateNew();
                        }
                    }

                    island.Value.IsActive = true;
                    island.Value.RefreshTimer = refreshTimer;

                    SharedLogic.EventManager.PushEvent(new IslandShowEvent(name));
                    // Only the first entry with this name is touched; an unregistered name does
                    // nothing and raises no event.
                    return;
                }
            }
        }

        public void DeactivateRandomIsland(string name)
        {
            foreach (var island in State.AllRandomIslands)
            {
                if(island.Value.Name == name)
                {
                    island.Value.IsActive = false;
                    // Clearing the flag lets a later StartRandomIsland show the island with a
                    // normal timer.
                    island.Value.ForceDeactivate = false;
                    SharedLogic.EventManager.PushEvent(new IslandDeactivateEvent(name));

                    // The name must be a configured random island id, otherwise the indexer throws
                    // KeyNotFoundException.
                    SharedLogic.Get<IslandObjectsModule>().RemoveIslandInfo(_islandNameToSceneName[name], true);

                    if (_islands.ContainsKey(name) && _islands[name].IslandType == IslandType.TraderIsland)
                    {
                        SharedLogic.Get<TradeIslandModule>().ForceDisable();
                    }

                    return;
                }
            }
        }

        public void CheckAllIslands()
        {
            foreach (var island in State.AllRandomIslands)
            {
                // The raft's destination, which is also its current island after arrival, stays
                // active past expiry. Deactivation only changes values, so enumerating the
                // dictionary continues.
                if(GetTimeLeft(island.Value.Name) <= 0 
                    && island.Value.IsActive
                    && SharedLogic.Get<RaftTravelModule>().GetToTravel() != island.Value.Name)
                {
                    DeactivateRandomIsland(island.Value.Name);
                }
            }
        }

        internal void DeactivateTraderIslands()
        {
            // Iterates trader definitions, not registered islands; ForceDeactivateIsland ignores
            // ids that were never registered.
            var traders = _islands.Where(c => c.Value.IslandType == IslandType.TraderIsland); 
            foreach (var trader in traders)
            {
                // Only flags the island; it is hidden by the next CheckAllIslands, where its time
                // reads zero.
                ForceDeactivateIsland(trader.Value.Id);
            }
        }

        public void ForceDeactivateIsland(string name)
        {
            // For a missing name FirstOrDefault yields a default pair whose Value is null, and ?.
            // skips the assignment.
            State.AllRandomIslands.FirstOrDefault(x => x.Value.Name == name).Value?.ForceDeactivate = true;
        }

        public bool GetIslandActive(string name)
        {
            // The name must be registered: for an unknown name the default pair's null Value is
            // dereferenced.
            return State.AllRandomIslands.FirstOrDefault(x => x.Value.Name == name).Value.IsActive;
        }

        public int GetAcitveIslandCount()
        {
            var islands = State.AllRandomIslands.Where(x => x.Value.IsActive);
            return islands.Count();
        }

        // in seconds left
        public int GetTimeLeft(string name)
        {
            var island = State.AllRandomIslands.FirstOrDefault(x => x.Value.Name == name);

            // Inactive or force-flagged islands report zero, which is how CheckAllIslands picks up
            // force-flagged ones.
            if(!GetIslandActive(island.Value.Name) || island.Value.ForceDeactivate)
            {
                return 0;
            }
            long startTime = island.Value.StartTime;

            // Example: StartTime T, LifeTime 60 and now T + 15000 give (T + 60000 − (T + 15000)) /
            // 1000 = 45 s.
            long islandLeftTime = startTime + island.Value.LifeTime * 1000;
            if(islandLeftTime > SharedTime.GetTimestamp(true))
            {
                return (int)(islandLeftTime - SharedTime.GetTimestamp(true)) / 1000;
            }
            else
            {
                return 0;
            }
        }

        public int GetTimeToSpawnLeft(string name)
        {
            // Same rule on unknown names as GetIslandActive; IsActive is not consulted here.
            var island = State.AllRandomIslands.FirstOrDefault(x => x.Value.Name == name).Value;

            long end = island.StartTime + island.LifeTime * 1000;
            // Respawn is possible after lifetime plus refresh: LifeTime 60 and RefreshTimer 120
            // give 180 s after StartTime.
            long respawnEnd = end + island.RefreshTimer * 1000;

            Debug.Log($" cannot spawn island {name} {respawnEnd > SharedTime.GetTimestamp(true)} and timer is {(int)(respawnEnd - SharedTime.GetTimestamp(true)) / 1000}");
            if (respawnEnd > SharedTime.GetTimestamp(true))
            {
                return (int)(respawnEnd - SharedTime.GetTimestamp(true)) / 1000;
            }
            else
            {
                return 0;
            }
        }

        public bool CheckConditionByType(Condition cond)
        {
            // A condition without a compare type never passes, whatever its type.
            if (cond.CompareType == ConfigUtils.CompareType.None)
            {
                return false;
            }

            switch (cond.ConditionType)
            {
                case ActionType.PlayerEnergy:
                    return ConfigUtils.CompareByType(
                        cond.CompareType,
                        SharedLogic.Get<EnergyModule>().GetCurrentEnergy(),
                        cond.Counter);
                case ActionType.Buildings:
                    var containers = SharedLogic.Get<BuildModule>().GetContainers().ToList();
                    // CompareType is ignored here: the check passes when any built container has a
                    // BuildID equal to Counter.
                    return containers.Exists(x => x.BuildID == cond.Counter);
                case ActionType.PlayerLevel:
                    return ConfigUtils.CompareByType(
                        cond.CompareType,
                        SharedLogic.Get<ExperienceModule>().GetLvl(),
                        cond.Counter);
                // Never passes, like the types listed further down.
                case ActionType.QuestComplete:
                    return false;
                case ActionType.Travel:
                    return ConfigUtils.CompareByType(
                        cond.CompareType,
                        SharedLogic.Get<StatisticModule>().GetStatisticCount(ActionType.Travel, cond.CompareId),
                        cond.Counter);
                case ActionType.Interact:
                case ActionType.Use:
                case ActionType.Harvest:
                case ActionType.Get:
                case ActionType.Build:
                case ActionType.Kill:
                case ActionType.Craft:
                case ActionType.SpendEnergy:
                case ActionType.Smelt:
                    // These actions compare the stored statistic count for this action and
                    // CompareId with Counter, using CompareType.
                    return ConfigUtils.CompareByType(
                        cond.CompareType,
                        SharedLogic.Get<StatisticModule>().GetStatisticCount(cond.ConditionType, cond.CompareId),
                        cond.Counter);
                case ActionType.None:
                case ActionType.Equip:
                case ActionType.OfferShow:
                case ActionType.OpenRegion:
                case ActionType.SessionCount:
                case ActionType.ItemBought:
                    return false;
                case ActionType.EventIslandCounter:
                    // Compares the number of currently active random islands with Counter.
                    return ConfigUtils.CompareByType(
                            cond.CompareType,
                            GetAcitveIslandCount(),
                            cond.Counter);
                default:
                    // Any enum value not listed above throws.
                    throw new Exception($"Condition Type {cond.ConditionType} is not valid!");
            }
        }

        public bool CheckTemporaryByType(Condition cond)
        {
            // None never passes, mirroring the CompareType check in CheckConditionByType.
            if (cond.TemporaryTypes == TemporaryStats.None)
            {
                return false;
            }

            switch (cond.TemporaryTypes)
            {
                case TemporaryStats.LastIsland:
                    // Reads the LastIsland temporary stat that RaftTravelModule.EndTravel stores
                    // on arrival, checked against CompareId.
                    return SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.StatisticModule>().GetTempStats(TemporaryStats.LastIsland, cond.CompareId);
                default:
                    throw new Exception($"TemporaryTypes Condition Type {cond.TemporaryTypes} is not valid!");
            }
        }

        [SharedLogic.Core.SharedLogicCommand]
        internal void Reset()
        {
            MakeDefaultStateProtected();
        }

        protected override void AfterSetState()
        {
            // Island definitions are reloaded on every call, while the random-island scene caches
            // below are built only on the first.
            var allIslands = Definitions.GetAll<Island>();
            _islands = new Dictionary<string, Island>();
            foreach(Island island in allIslands)
            {
                // Dictionary.Add throws if two island definitions share an Id.
                _islands.Add(island.Id, island);
            }

            if (_randomIslands == null)
            {
                _randomIslands = new List<string>();
                _islandNameToSceneName = new Dictionary<string, string>();

                var allRandomIslands = Definitions.GetAll<RandomIslandConfig>();
                var islands = Definitions.GetAll<Island>();

                foreach (RandomIslandConfig config in allRandomIslands)
                {

                    // Each RandomIslandConfig must name an existing island id, since SceneName is
                    // read from the match.
                    string scene = islands.Find(c => c.Id == config.IslandName).SceneName;
                    _randomIslands.Add(scene);
                    _islandNameToSceneName.Add(config.IslandName, scene);
                }
            }

        }

        protected override void MakeDefaultStateProtected()
        {
            // Starts with no registered islands; SetIsland fills the dictionary.
            State = new RandomIslands
            {
                AllRandomIslands = new Dictionary<int, RandomGenIsland>()
            };
        }
    }
}
