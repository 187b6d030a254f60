/*
 * Drives the global map and checks its icons and labels, the trip panel, trips that spend their
 * required items and move the raft, fast travel paid in energy, energy recovery, the timed trader
 * island, entering and leaving an island, and loading saves of older and newer versions. Scene
 * tests start through GameScene, act with Program.Run taps, pass game time with Program.Wait and
 * match text from Program.Show. Module tests call methods on a SharedLogic built by
 * ConcreteSLCreater and advance time with PlayerLoop.Step. Restart checks pause the player loop
 * and call StartGame(true), which brings back the saved state. xUnit runs the tests of the
 * GameScene collection one at a time, so they never share the scene at once.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using ConcreteSharedLogic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using Example;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The global map: trips, fast travel, energy, random islands, entering islands and old saves.
    /// </summary>
    [Collection(GameScene.Name)]
    public class TravelTests
    {
        /// <summary>
        /// Path prefix of every node under the global map in the text that Program.Show returns.
        /// </summary>
        private const string Map = "HUD/GlobalMapUI/";

        [Fact]
        public void TheMapShowsTheIslandsTheRaftAtHomeAndTheEnergy()
        {
            // Passing false starts without the saved state that StartGame(true) brings back in the
            // restart tests below.
            GameScene.StartGame(false);
            var screen = Program.Show();
            Assert.Contains(Map + "_onMapUi/region1_home_icon(Clone) image=island_icon_1 [button]", screen);
            Assert.Contains(Map + "_onMapUi/region1_forest_icon(Clone) image=island_icon_2 [button]", screen);
            Assert.Contains(Map + "_onMapUi/region1_lighthouse_icon(Clone) image=island_icon_1 [button]", screen);
            // The trader island is absent at the start and only shows up after the lighthouse
            // trip, as the trader test checks.
            Assert.DoesNotContain("region1_trader_icon", screen);
            // A new game puts the raft at home, at (0, 0, -15), and fills the energy to its
            // maximum of 20.
            Assert.Contains("Raft pos=(0.00, 0.00, -15.00)", screen);
            Assert.Contains(Map + "Energy/_counter text=\"20/20\"", screen);
            Assert.Contains(Map + "DestinationTitle/_destinationName text=\"Home Island\"", screen);
        }

        [Fact]
        public void TheTripPanelShowsTheIslandAndATripWithTooLittleIsRefused()
        {
            GameScene.StartGame(false);
            var inventory = GameScene.SharedLogic.Get<PlayerInventoryModule>();
            // One wood against a trip that needs two, so the requirement counter shows the held 1
            // in red over 2 and starting is refused.
            inventory.Add("res_wood", 1);
            Program.Run("tap " + Map + "_onMapUi/region1_forest_icon(Clone)");
            var screen = Program.Show();
            Assert.Contains(Map + "StartTrip/_islandName text=\"Forest Island\"", screen);
            Assert.Contains(Map + "StartTrip/_islandDescription text=\"Palm groves and an old chest.\"", screen);
            Assert.Contains(Map + "StartTrip/_islandResContent/ItemRow(Clone)[0]/_itemImage image=PalmTree", screen);
            Assert.Contains(Map + "StartTrip/_islandRequirementsContent/ItemRow(Clone)/_counterText text=\"<color=#FF0000>1<color=#E2DBC8>/2\"", screen);
            // Carriage returns are stripped so the "\n" matches on either line ending; a newline
            // right after image=none shows that Star2 has no alpha suffix, unlike the dimmed Star3
            // below.
            Assert.Contains(Map + "StartTrip/_difficultContent/Star2 image=none\n", screen.Replace("\r", ""));
            Assert.Contains(Map + "StartTrip/_difficultContent/Star3 image=none alpha=0.2", screen);
            // The trip takes 180 s, while fast travel would take 2 s for 6 energy.
            Assert.Contains(Map + "StartTrip/_travelTime text=\"3m 0s\"", screen);
            Assert.Contains(Map + "StartTrip/_energyTravelTime text=\"0m 2s\"", screen);
            Assert.Contains(Map + "StartTrip/_energyCounter text=\"6\"", screen);

            // The refused start opens the yes/no dialog, leaves the wood untouched and never sets
            // the travel flag.
            Program.Run("tap " + Map + "StartTrip/_startTripButton");
            Assert.Contains("UI/YesNoDialog/_descriptionText text=\"You don't have what the trip needs.\"", Program.Show());
            Assert.Equal(1, inventory.Count("res_wood"));
            Assert.False(GameScene.SharedLogic.Get<RaftTravelModule>().GetIsTravel());
        }

        [Fact]
        public void ATripSpendsWhatItNeedsAndTheRaftSailsItsRouteToTheIsland()
        {
            GameScene.StartGame(false);
            var sl = GameScene.SharedLogic;
            // Exactly the two wood the forest trip needs, so the start spends them down to 0.
            sl.Get<PlayerInventoryModule>().Add("res_wood", 2);
            var reached = new List<string>();
            // Collects every IslandReachedEvent so the test can check that arrival fires once and
            // only at the end of the trip.
            sl.EventManager.SubscribeTo<IslandReachedEvent>(e => reached.Add(e.IslandName));
            Program.Run("tap " + Map + "_onMapUi/region1_forest_icon(Clone)");
            Program.Run("tap " + Map + "StartTrip/_startTripButton");
            Assert.Equal(0, sl.Get<PlayerInventoryModule>().Count("res_wood"));
            // At 90 of 180 s the raft is under way, and only the start of its x coordinate is
            // matched, since its exact position depends on the route.
            Program.Wait(90);
            var screen = Program.Show();
            Assert.Contains(Map + "DestinationTitle/_destinationTitle text=\"Sailing to\"", screen);
            Assert.Contains(Map + "DestinationTitle/_destinationName text=\"Forest Island\"", screen);
            Assert.Contains("Raft pos=(-8.5", screen);
            Assert.Empty(reached);

            // 90 + 91 = 181 s passes the 180 s trip, so exactly one arrival is recorded and the
            // raft rests at the forest's (-10, 0, 5).
            Program.Wait(91);
            screen = Program.Show();
            Assert.Equal(new[] {"region1_forest"}, reached);
            Assert.Contains("Raft pos=(-10.00, 0.00, 5.00)", screen);
            Assert.Contains(Map + "IslandButton/_button/_enterPanel/_travelEnterText text=\"Enter\"", screen);
            // Arrival also records the forest as the LastIsland temporary stat.
            Assert.True(sl.Get<StatisticModule>().GetTempStats(TemporaryStats.LastIsland, "region1_forest"));
        }

        [Fact]
        public void ATripResumedInItsLastSecondAfterARestartEndsAtTheIsland()
        {
            GameScene.StartGame(false);
            // The lighthouse trip lasts 270 s, so 269.5 s later half a second remains when the
            // game stops.
            Assert.True(GameScene.SharedLogic.Get<RaftTravelModule>().StartTravelTo("region1_lighthouse"));
            Program.Wait(269.5f);
            PlayerLoop.Pause(true);
            // After the reload, the trip that had only half a second left counts as finished, so
            // the raft is at the lighthouse and not still sailing.
            GameScene.StartGame(true);
            Assert.Equal("region1_lighthouse", GameScene.SharedLogic.Get<RaftTravelModule>().GetFromTravel());
            Assert.Contains(Map + "DestinationTitle/_destinationTitle text=\"You are at\"", Program.Show());
        }

        [Fact]
        public void FastTravelMidTripLeavesTheFastShareOfTheTimeLeft()
        {
            // Shared logic with no scene, so only the modules and PlayerLoop.Step drive time here.
            var sl = ConcreteSLCreater.CreateNewSharedLogic();
            var travel = sl.Get<RaftTravelModule>();
            Assert.True(travel.StartTravelTo("region1_lighthouse"));
            // A second trip is refused while the first one is still under way.
            Assert.False(travel.StartTravelTo("region1_forest"));
            PlayerLoop.Step(89.5f);
            // 270 − 89.5 = 180.5 s remain, reported as 180.
            Assert.Equal(180, travel.GetTimeLeft());

            // 21 is more than the 20 energy held, so fast travel does not start.
            travel.SetFastTravel(21);
            Assert.False(travel.GetIsFastTravel());
            // Paying 6 energy leaves 20 − 6 = 14 and cuts the time left to 2 s.
            travel.SetFastTravel(6);
            Assert.Equal(14, sl.Get<EnergyModule>().GetCurrentEnergy());
            Assert.Equal(2, travel.GetTimeLeft());
        }

        [Fact]
        public void TheRaftButtonSpendsTheEnergyItShowsOrOpensTheRecoveryPanel()
        {
            GameScene.StartGame(false);
            var sl = GameScene.SharedLogic;
            var mapUi = Program.Find("HUD/GlobalMapUI");
            // Turning the map off and on runs its disable and enable handlers before the taps.
            mapUi.SetActive(false);
            mapUi.SetActive(true);
            Program.Run("tap " + Map + "_onMapUi/region1_lighthouse_icon(Clone)");
            Program.Run("tap " + Map + "StartTrip/_startTripButton");
            // 260 of the lighthouse's 270 s have passed, so 10 s remain and the island button
            // prices fast travel at 1 energy.
            Program.Wait(260);
            var screen = Program.Show();
            Assert.Contains(Map + "IslandButton/_button/_energyPanel/_textEnergyCounter text=\"1\"", screen);
            Assert.Contains(Map + "DestinationTitle/_destinationTitle text=\"Sailing to\"", screen);
            // The tap pays that shown 1 energy, leaving 19/20, and switches the trip to fast
            // travel.
            Program.Run("tap " + Map + "IslandButton/_button");
            Assert.True(sl.Get<RaftTravelModule>().GetIsFastTravel());
            Program.Wait(0.2f);
            Assert.Contains(Map + "Energy/_counter text=\"19/20\"", Program.Show());
            // Lets the fast leg finish so the next trip can start.
            Program.Wait(1);

            Program.Run("tap " + Map + "_onMapUi/region1_home_icon(Clone)");
            Program.Run("tap " + Map + "StartTrip/_startTripButton");
            // 19 − 11 leaves 8 energy, below what fast travel on the home trip costs, so the
            // button opens the recovery panel and spends nothing.
            Assert.True(sl.Get<EnergyModule>().SpendEnergy(11));
            Program.Run("tap " + Map + "IslandButton/_button");
            Assert.False(sl.Get<RaftTravelModule>().GetIsFastTravel());
            Assert.Equal(8, sl.Get<EnergyModule>().GetCurrentEnergy());
            // The recovery timer counts down from two minutes and about a second has passed, so it
            // reads 01:5x.
            Assert.Contains(Map + "EnergyRecovery/_timeToEnergy text=\"01:5", Program.Show());
        }

        [Fact]
        public void EnergyComesBackAPointAtATimeUpToTheMaximum()
        {
            var energy = ConcreteSLCreater.CreateNewSharedLogic().Get<EnergyModule>();
            // Asking for 21 of 20 is refused and spends nothing; the next spend of 5 leaves 15.
            Assert.False(energy.SpendEnergy(21));
            Assert.True(energy.SpendEnergy(5));
            // Each point takes 120 s to come back.
            Assert.Equal(120, energy.GetTimeToNextEnergy());
            // 119.5 s is half a second short of a point; one more second gives 16, and 0.5 s into
            // the next point the timer reports 119.
            PlayerLoop.Step(119.5f);
            Assert.Equal(15, energy.GetCurrentEnergy());
            PlayerLoop.Step(1f);
            Assert.Equal(16, energy.GetCurrentEnergy());
            Assert.Equal(119, energy.GetTimeToNextEnergy());
            // 1000 s would give eight points, but energy stops at the maximum of 20 and the timer
            // reads 0 once full.
            PlayerLoop.Step(1000f);
            Assert.Equal(20, energy.GetCurrentEnergy());
            Assert.Equal(0, energy.GetTimeToNextEnergy());
        }

        [Fact]
        public void TheTraderAppearsAfterTheLighthouseWithItsTimerAndLeavesWhenTimeRunsOut()
        {
            GameScene.StartGame(false);
            var travel = GameScene.SharedLogic.Get<RaftTravelModule>();
            travel.StartTravelTo("region1_lighthouse");
            // Ending the trip at once reaches the lighthouse, which spawns the trader; one frame
            // step lets the map redraw.
            travel.EndTravel();
            PlayerLoop.Step(Program.FrameTime);
            var screen = Program.Show();
            Assert.Contains(Map + "_onMapUi/region1_trader_icon(Clone) image=island_icon_special [button]", screen);
            // Only the first digit of the trader's countdown is matched.
            Assert.Contains(Map + "_onMapUi/region1_trader_timer(Clone)/_text text=\"0", screen);
            Assert.Contains("UI/EventIslandShow/_islandName text=\"Trader\"", screen);
            Assert.NotEmpty(GameScene.SharedLogic.Get<TradeIslandModule>().GetInfo());

            // 301 s lets the trader's timer run out, which removes both its icon and its info.
            Program.Wait(301);
            Assert.DoesNotContain("region1_trader_icon", Program.Show());
            Assert.Empty(GameScene.SharedLogic.Get<TradeIslandModule>().GetInfo());
        }

        [Fact]
        public void TheTradersTradeCompletesWhileHisIslandHasNoTimerYet()
        {
            var sl = ConcreteSLCreater.CreateNewSharedLogic();
            var trader = sl.Get<TradeIslandModule>();
            // A trader made directly, with no lighthouse trip, has no island timer.
            trader.CreateNew();
            sl.Get<PlayerInventoryModule>().Add("amulet", 2);
            sl.Get<PlayerInventoryModule>().Add("res_wood", 3);
            // Trading the two held stacks, indices 0 and 1, finishes the trade, puts one small bag
            // in the mail and clears the trader's info.
            trader.AddItemsFromPlayerStorage(0);
            trader.AddItemsFromPlayerStorage(1);
            Assert.Equal(1, sl.Get<MailStorageModule>().GetItemCountByID("bag_small"));
            Assert.Empty(trader.GetInfo());
        }

        [Fact]
        public void EnteringAndLeavingAnIslandRunItsEnterAndExitAndItsStateOutlivesASave()
        {
            // Starts with the default setup and steps onto the home island, which counts one
            // Travel statistic for HomeLocation.
            GameScene.StartGameWith();
            GameScene.EnterIsland();
            var sl = GameScene.SharedLogic;
            var islands = sl.Get<IslandObjectsModule>();
            Assert.Equal("HomeLocation", SceneNames.CurrentScene);
            Assert.NotNull(islands.GetIslandInfo("HomeLocation"));
            Assert.Equal(1, sl.Get<StatisticModule>().GetStatisticCount(ActionType.Travel, "HomeLocation"));

            // Restarting from the pop-up leaves the island: the first exit is marked and Travel
            // for HomeLocation rises to 2.
            Program.Run("tap UI/HUDView/OpenPopUp");
            Program.Run("tap UI/PopUp/Restart");
            Program.Wait(0.1f);
            Assert.True(islands.IsFirstIslandExitted());
            Assert.Equal(2, sl.Get<StatisticModule>().GetStatisticCount(ActionType.Travel, "HomeLocation"));

            // Object 3 with hash 7, four wood and a death at (1, 2, 3) are set before the reload,
            // to check that each survives a save.
            islands.UpdateObjectInfo("HomeLocation", 3, IslandObject.CreateById(3, 7));
            sl.Get<PlayerInventoryModule>().Add("res_wood", 4);
            islands.RegisterDeath(SharedVector3.FromFloats(1, 2, 3));
            PlayerLoop.Pause(true);
            GameScene.StartGame(true);
            islands = GameScene.SharedLogic.Get<IslandObjectsModule>();
            Assert.Equal(7, islands.GetIslandObjectInfo("HomeLocation", 3).Hash);
            var death = islands.GetDieInfo();
            Assert.False(death.NotFinished);
            // The death's inventory takes the four wood, found again in slot 0 after the reload.
            Assert.Equal(4, GameScene.SharedLogic.Get<StoragesModule>().GetAt(death.InventoryId, 0).Count);
        }

        [Fact]
        public void AnOlderSaveIsMigratedAtLoadAndOneFromANewerVersionIsRefused()
        {
            // A version 3 save with a completed tutorial, two storages of capacity 2 and one
            // forest island object linked to storage 5.
            var old = Save(3, TutorialStep.Completed);
            var storages = new StoragesModuleState {Storages = new Dictionary<int, GameItemStorage>
            {
                {5, GameItemStorage.CreateByCapacity(2)}, {6, GameItemStorage.CreateByCapacity(2)}
            }};
            Put(old, typeof(StoragesModule), storages);
            Put(old, typeof(IslandObjectsModule), new VersionFourMigrator.IslandObjectStateOld
            {
                Info = new Dictionary<string, Dictionary<int, VersionFourMigrator.SphereInfoOld>>
                {
                    {"ForestIsland", new Dictionary<int, VersionFourMigrator.SphereInfoOld>
                    {
                        {0, new VersionFourMigrator.SphereInfoOld {IslandObjects = new[] {new VersionFourMigrator.IslandObjectOld {Id = 1, InventoryId = 5}}}}
                    }}
                },
                TimeStamps = new Dictionary<string, long> {{"ForestIsland", 42}}
            });
            var migrated = ConcreteSLCreater.CreateNewSharedLogic(Serializer.Serialize(old));
            // Migration drops the old forest island data and storage 5, which that island's object
            // used, but keeps storage 6 and the tutorial progress.
            Assert.Null(migrated.Get<IslandObjectsModule>().GetIslandInfo("ForestIsland"));
            Assert.Throws<KeyNotFoundException>(() => migrated.Get<StoragesModule>().GetAllElements(5));
            Assert.Equal(2, migrated.Get<StoragesModule>().GetAllElements(6).Count);
            Assert.True(migrated.Get<TutorialModule>().IsTutorialCompleted());

            // A save from the middle of the tutorial with 9 marks loads with 1 mark.
            var unfinished = Save(3, TutorialStep.Eye);
            Put(unfinished, typeof(BlackMarkModule), new BlackMarkModuleState {AmountOfMarks = new SafeByte {Value = 9}});
            Assert.Equal(1, ConcreteSLCreater.CreateNewSharedLogic(Serializer.Serialize(unfinished)).Get<BlackMarkModule>().GetMarksAmount());

            // Version 6 is newer than this client, so loading throws DeprecatedClientExcepton
            // instead of migrating.
            Assert.Throws<DeprecatedClientExcepton>(() => ConcreteSLCreater.CreateNewSharedLogic(Serializer.Serialize(Save(6, TutorialStep.Completed))));
        }

        /// <summary>
        /// Builds a minimal save as a map from module key to serialized state, holding only the
        /// migration version and the tutorial step.
        /// </summary>
        private static ConcurrentDictionary<int, byte[]> Save(ushort version, TutorialStep step)
        {
            var save = new ConcurrentDictionary<int, byte[]>();
            Put(save, typeof(SavesMigrationModule), new SavesMigrationModuleState {Version = version});
            Put(save, typeof(TutorialModule), new TutorialState {CurrentStep = step, ExtentedStepData = new Dictionary<TutorialStep, int>()});
            return save;
        }

        private static void Put<T>(ConcurrentDictionary<int, byte[]> save, System.Type module, T state)
        {
            // Keys come from ConcretHashMaps.TypeToHashMap for the module type; writing a module
            // twice keeps only the last state.
            save[ConcreteSLCreater.ConcretHashMaps.TypeToHashMap[module]] = Serializer.Serialize(state);
        }
    }
}
