/*
 * Moves the raft between islands defined in game data and reports where it is. StartTravelTo takes
 * the required items, treats the previous destination as the new origin, stamps a start time and
 * raises a state event. From then on, travel is judged only by the clock: GetIsTravel compares the
 * current time with StartTime plus the route Distance in seconds, divided by the fast multiplier
 * when fast travel is on. EndTravel sets From to To, which marks arrival, records the last island
 * and raises the arrival event. Routes are matched in either direction.
 */
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using MessagePack;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.SharedLogic.src.Core;
using UnityEngine;

namespace ConcreteSharedLogic.Modules
{
    public class RaftTravelModule : ModuleBase<RaftTravelPositions>
    {
        /// <summary>
        /// Divides every trip duration when fast travel is on, so a 900 s route takes 10 s.
        /// </summary>
        public const int FAST_TRAVEL_MULTIPLIER = 90;

        /// <summary>
        /// Loaded once for the type and shared by every instance, unlike the per-instance route
        /// list below.
        /// </summary>
        public static List<Island> _allIslands = Definitions.GetAll<Island>();

        private readonly List<Route> _allRoutes = Definitions.GetAll<Route>();

        public RaftTravelModule(SharedLogic.Core.SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        [SharedLogic.Core.SharedLogicCommand]
        internal bool StartTravelTo(string keyName)
        {
            // A trip still under way blocks a new one; the caller gets false and nothing changes.
            if (GetIsTravel())
            {
                return false;
            }
            Island island = _allIslands.FirstOrDefault((x) => x.Id == keyName);
            if (island == null)
            {
                throw new System.ArgumentException($"keyname {keyName}");
            }
            // Items are removed before any travel state changes, so a throw from the inventory
            // leaves the raft where it was.
            foreach(var requirement in island.Requirements)
            {
                SharedLogic.Get<ConcreteSharedLogic.src.Modules.PlayerInventoryModule>()
                    .Remove(requirement.Key, requirement.Value);
            }

            // Before departure To holds the island the raft is at, after EndTravel or in the
            // default state, so it becomes the origin of the new trip.
            State.From = State.To;
            // First throws if the stored origin has no island definition.
            Island fromIsland = _allIslands.First((x) => x.Id == State.From);
            // Clears stored objects for the island being left; the false flag differs from the
            // true that RandomIslandsGeneratorModule passes when it hides a random island.
            SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.IslandObjectsModule>().RemoveIslandInfo(fromIsland.SceneName, false);

            State.To = keyName;
            // Millisecond timestamp; all duration math below multiplies route seconds by 1000 to
            // match it.
            State.StartTime = SharedTime.GetTimestamp(true);
            OnStateChanged(true);

            return true;
        }

        public string CurrentSceneName()
        {
            // Uses the destination, which is also the current island once the trip has ended.
            return _allIslands.Find(c => c.Id == State.To).SceneName;
        }

        [SharedLogic.Core.SharedLogicCommand]
        internal void EndTravel()
        {
            // Making From equal To is what GetIsTravel reads as arrival, and it lets the next
            // StartTravelTo use To as its origin.
            State.From = State.To;
            OnStateChanged(false);
            State.IsFastTravel = false;
            SharedLogic.Get<StatisticModule>().StoreTempStats(TemporaryStats.LastIsland, State.To);
            OnIslandReached(State.To);
        }

        [SharedLogic.Core.SharedLogicCommand]
        internal void SetFastTravel(int energyNeeded = 0)
        {
            // Energy is spent first; if that fails, the speed and the start time stay as they
            // were.
            if (!SharedLogic.Get<EnergyModule>().SpendEnergy(energyNeeded))
            {
                return;
            }

            // GetTimeLeft runs here while IsFastTravel is still false, so it measures the
            // normal-speed trip. Example: Distance 900 with 600 s left gives elapsed 300000 ms;
            // the start moves +300000 then −3333, so the new finish is now + 10000 − 3333 ≈ 6.7 s,
            // which is 600 / 90.
            if (GetIsTravel())
            {
                // multy by 1000, because it stored in ms in othe but calculated in secs
                var elapsedMs = (GetRoute(GetFromTravel(), GetToTravel()).Distance - GetTimeLeft()) * 1000;
                // The start time moves so that the time left, measured against the shorter fast
                // total, is the normal time left divided by the multiplier.
                State.StartTime += elapsedMs;
                State.StartTime -= elapsedMs / FAST_TRAVEL_MULTIPLIER;
            }
            // When no trip is under way the flag stays set until EndTravel clears it, so the next
            // trip started by StartTravelTo runs fast.
            State.IsFastTravel = true;
        }

        public bool GetIsFastTravel()
        {
            return State.IsFastTravel;
        }

        public int GetTotalTime()
        {
            // Integer division: a 100 s route totals 1 s in fast mode.
            var multiplier = State.IsFastTravel ? FAST_TRAVEL_MULTIPLIER : 1;
            return GetRoute(State.From, State.To).Distance / multiplier;
        }

        // Return secs
        public long GetTimeLeft()
        {
            var multiplier = State.IsFastTravel ? FAST_TRAVEL_MULTIPLIER : 1;
            if (!GetIsTravel())
            {
                return 0;
            }
            // Distance / multiplier truncates to whole seconds before the conversion to
            // milliseconds, matching GetTotalTime.
            var finishTime = State.StartTime + GetRoute(State.From, State.To).Distance / multiplier * 1000;
            var timestamp = SharedTime.GetTimestamp(true);
            if (timestamp > finishTime)
            {
                return 0;
            }

            // Integer division rounds down, so 1999 ms left reads as 1 s.
            return (finishTime - timestamp) / 1000;
        }

        public string GetFromTravel()
        {
            return State.From;
        }

        public string GetToTravel()
        {
            return State.To;
        }

        public long GetRemainedTravelTimeInMS()
        {
            var timestamp = SharedTime.GetTimestamp(true);
            // Unlike GetTimeLeft this does not check GetIsTravel first, and it keeps millisecond
            // precision.
            var finishTime = State.StartTime + GetTotalTime() * 1000;
            var remaned = finishTime - timestamp;
            return remaned > 0 ? remaned : 0;
        }

        public bool GetIsTravel()
        {
            // From equal to To means docked; otherwise the trip counts as over once the clock
            // passes the finish, even before EndTravel updates From.
            if (State.To == State.From)
            {
                return false;
            }
            else
            {
                var finishTime = State.StartTime + GetTotalTime() * 1000;
                return SharedTime.GetTimestamp(true) < finishTime;
            }
        }

        public Route GetRoute(string from, string to)
        {
            // A route stored as A→B also matches a request for B→A; the result is null when
            // neither direction exists.
            var route = _allRoutes.Where((x) => x.From == from).FirstOrDefault(o => o.To == to)
                ?? _allRoutes.Where((x) => x.To == from).FirstOrDefault(o => o.From == to);

            return route;
        }

        public Route TravelRoute()
        {
            // Same two-way lookup as GetRoute, from the current origin to the current destination.
            Route route = _allRoutes.Where((x) => x.From == State.From).FirstOrDefault(o => o.To == State.To)
                ?? _allRoutes.Where((x) => x.To == State.From).FirstOrDefault(o => o.From == State.To);

            return route;
        }

        public Route TravelRoute(string to)
        {
            // Same two-way lookup from the current origin to the given island.
            Route route = _allRoutes.Where((x) => x.From == State.From).FirstOrDefault(o => o.To == to)
                ?? _allRoutes.Where((x) => x.To == State.From).FirstOrDefault(o => o.From == to);

            return route;
        }

        private void OnStateChanged(bool isTravel)
        {
            SharedLogic.EventManager.PushEvent(new RaftTravelStateChangedEvent(isTravel));
        }

        private void OnIslandReached(string island)
        {
            SharedLogic.EventManager.PushEvent(new IslandReachedEvent(island));
        }

        internal void Reset()
        {
            MakeDefaultStateProtected();
        }

        protected override void MakeDefaultStateProtected()
        {
            // Both ends at the home island means GetIsTravel reports no trip; IsFastTravel keeps
            // its default.
            State = new RaftTravelPositions
            {
                From = "region1_home",
                To = "region1_home",
                StartTime = 0
            };
        }
    }
}
