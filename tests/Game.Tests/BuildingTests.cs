/*
 * Drives building and station play end to end through the shared game scene. Each test starts a
 * game with items and enters the island. It then taps, double-taps and drags scene paths through
 * Program.Run and advances time with Program.Wait or PlayerLoop.Step. Finally it checks both the
 * Program.Show text dump and the shared logic's modules. The helpers fix the order of UI steps
 * that a build needs, and BuiltStation links the one built container to its station state. The
 * GameScene.Name collection keeps these tests from running in parallel with other tests on that
 * scene.
 */
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Modules;
using Example;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Inventory;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Built furniture, pre-builds and the trader, as the player builds and interacts: a box's
    /// storage, a station, a broken station's repair trade and the trader's trade.
    /// </summary>
    [Collection(GameScene.Name)]
    public class BuildingTests
    {
        private const string Hud = "UI/HUDView/";
        /// <summary>
        /// Every pocket cell is a Cell(Clone), so callers append [n] to pick the nth one; the tests
        /// rely on items given at start sitting in the cells in the order they are listed.
        /// </summary>
        private const string Pocket = "UI/InventoryView/Pocket/Cell(Clone)";
        private const string Station = "UI/InventoryView/FabriqueView/";

        private static PlayerInventoryModule Inventory => GameScene.SharedLogic.Get<PlayerInventoryModule>();

        private static InventoryViewContext Mode => Program.Find("UI/InventoryView").GetComponent<InventoryView>().CurrentContext;

        /// <summary>
        /// Each item is an "id count" string, as in "food_coconut 2".
        /// </summary>
        private static void EnterWith(params string[] items)
        {
            GameScene.StartGameWithItems(items);
            GameScene.EnterIsland();
        }

        /// <summary>
        /// The taps go in this order: open the build menu, choose the tab, choose the row named by
        /// the item or pre-build id, build, then close the menu.
        /// </summary>
        private static void Build(string tab, string row)
        {
            Program.Run("tap " + Hud + "Build");
            Program.Run("tap UI/BuildingShower/" + tab);
            Program.Run("tap UI/BuildingShower/ScrollView/Viewport/Content/" + row);
            Program.Run("tap UI/BuildingShower/_buildButton");
            Program.Run("tap UI/BuildingShower/_closeButton");
        }

        private static void Interact()
        {
            Program.Run("tap " + Hud + "Interact");
            PlayerLoop.Step(Program.FrameTime);
        }

        /// <summary>
        /// Single throws unless exactly one container has been built, so tests calling this build
        /// one station only; its FabriqueId selects the station state whose InventoryId names the
        /// station's storage.
        /// </summary>
        private static ConcreteFabriqueState BuiltStation()
        {
            var sl = GameScene.SharedLogic;
            return sl.Get<FabriquesModule>().GetConcreteFabriqueinfo(sl.Get<BuildModule>().GetContainers().Single().FabriqueId);
        }

        [Fact]
        public void ABuiltBoxKeepsWhatIsPutInItAndStandsThereAgainAfterAQuit()
        {
            EnterWith("food_coconut 2", "furniture_box_wood 1");
            Build("_furnitureTab", "furniture_box_wood");
            Interact();
            Assert.Equal(InventoryViewContext.OtherStorage, Mode);
            Assert.Contains("UI/InventoryView/OtherInventory/_otherInventoryName text=\"Wooden box\"", Program.Show());
            // Cell 0 holds both coconuts, so the double tap moves the whole stack into the box.
            Program.Run("double " + Pocket + "[0]");
            Assert.Equal(0, Inventory.Count("food_coconut"));

            // After Application.Quit and StartGame(true), the box must stand where it was built,
            // printed with Vector3's two-decimal format, and still hold the coconuts.
            Application.Quit();
            GameScene.StartGame(true);
            GameScene.EnterIsland();
            Assert.Contains("\nfurniture_box_wood pos=(0.00, 0.00, 2.00)", Program.Show());
            Interact();
            Assert.Contains("UI/InventoryView/OtherInventory/Storage/Cell(Clone)[0]/_activeState/_icon image=food_coconut_icon", Program.Show());
        }

        [Fact]
        public void ABuiltOvenOpensAsAStationThatCooksOnlyWhileFuelBurnsAndShowsItsCountdown()
        {
            // Cell 0 holds the fish, cell 1 the wood and cell 3 the coconut used at the end.
            EnterWith("res_fish 2", "res_wood 1", "furniture_oven 1", "food_coconut 1");
            Build("_furnitureTab", "furniture_oven");
            Interact();
            Assert.Equal(InventoryViewContext.Fabrique, Mode);
            var sl = GameScene.SharedLogic;
            var state = BuiltStation();
            // With both fish in the station and the wood in its fire slot, the screen 10.5 s later
            // reads 0:9 left with the bar half full, and the fuel stack is already empty.
            Program.Run("double " + Pocket + "[0]");
            Program.Run("drag " + Pocket + "[1] " + Station + "_fireSlot");
            Program.Wait(10.5f);
            var screen = Program.Show();
            Assert.Contains(Station + "_fabriqueName text=\"Oven\"", screen);
            Assert.Contains(Station + "_remainingTimeText text=\"0:9\"", screen);
            Assert.Contains(Station + "_progressImage image=none fill=0.5", screen);
            Assert.Contains(Station + "_speedUpText text=\"Speed up: 1\"", screen);
            Assert.True(sl.Get<StoragesModule>().GetAt(state.InventoryId, FabriquesModule.FuelStack).IsEmpty());

            // After 10 s more one cooked fish is in the product stack and counted as a Smelt; 30 s
            // after that there is still only one, progress is stopped and 10000 ms remain.
            Program.Wait(10);
            Assert.Equal(1, sl.Get<StoragesModule>().GetAt(state.InventoryId, FabriquesModule.ProductStack).Count);
            Assert.Equal(1, sl.Get<StatisticModule>().GetStatisticCount(ActionType.Smelt, "food_fish_cooked"));
            Program.Wait(30);
            Assert.Equal(1, sl.Get<StoragesModule>().GetAt(state.InventoryId, FabriquesModule.ProductStack).Count);
            Assert.True(state.IsProgressStoped);
            Assert.Equal(10000, sl.Get<FabriquesModule>().GetMsToEnd(state));

            Program.Run("double " + Station + "_resultSlot");
            Assert.Equal(1, Inventory.Count("food_fish_cooked"));
            Program.Run("drag " + Pocket + "[3] " + Station + "_fabriqueSlotOne");
            Program.Run("double " + Station + "_fabriqueSlotOne");
            Assert.Equal(1, Inventory.Count("food_coconut"));
        }

        [Fact]
        public void ABuiltWorkbenchMakesItsProductWhenTimeIsUpAndSpeedUpCostsCoins()
        {
            EnterWith("furniture_workbench 1");
            Build("_furnitureTab", "furniture_workbench");
            var sl = GameScene.SharedLogic;
            var stations = sl.Get<FabriquesModule>();
            var storages = sl.Get<StoragesModule>();
            var bench = sl.Get<BuildModule>().GetContainers().Single().FabriqueId;
            var state = BuiltStation();
            // Seven grass are written straight into the ingredients stack; UpdateState runs before
            // the 30.5 s step and again after it, and the rope and the one grass left are read
            // only then.
            storages.SetAt(state.InventoryId, FabriquesModule.IngredientsStack, "res_grass", 7, 0);
            stations.UpdateState();
            PlayerLoop.Step(30.5f);
            stations.UpdateState();
            Assert.Equal("res_rope", storages.GetAt(state.InventoryId, FabriquesModule.ProductStack).Item.Id);
            Assert.Equal(1, storages.GetAt(state.InventoryId, FabriquesModule.IngredientsStack).Count);

            // The speed-up returns 1, a second rope appears and the money reads 29; with one grass
            // left, a second call returns -1.
            Assert.Equal(1, stations.SpeedUpCurReciepe(bench));
            Assert.Equal(2, storages.GetAt(state.InventoryId, FabriquesModule.ProductStack).Count);
            Assert.Equal(29, sl.Get<MoneyModule>().GetMoneyAmount());
            Assert.Equal(-1, stations.SpeedUpCurReciepe(bench));

            // With two grass but all 29 coins spent, the speed-up again returns -1 and makes no
            // rope.
            storages.SetAt(state.InventoryId, FabriquesModule.IngredientsStack, "res_grass", 2, 0);
            stations.UpdateState();
            sl.Get<MoneyModule>().SpendMoney(29);
            Assert.Equal(-1, stations.SpeedUpCurReciepe(bench));
            Assert.Equal(2, storages.GetAt(state.InventoryId, FabriquesModule.ProductStack).Count);
        }

        [Fact]
        public void APreBuildTakesNoItemAndStandsBrokenUntilItsRepairTradeIsGivenThenOpensAsAStation()
        {
            EnterWith("res_wood 3", "res_fish 1");
            // Pressing build on the pre-builds tab before choosing a row places no oven; the row
            // shows unselected with the oven's icon and the Broken oven label.
            Program.Run("tap " + Hud + "Build");
            Program.Run("tap UI/BuildingShower/_preBuildsTab");
            Program.Run("tap UI/BuildingShower/_buildButton");
            var screen = Program.Show();
            Assert.DoesNotContain("\nfurniture_oven", screen);
            Assert.Contains("Content/prebuild_oven toggle=off image=furniture_oven_icon", screen);
            Assert.Contains("Content/prebuild_oven/Text text=\"Broken oven\"", screen);
            // Building the pre-build places the oven but leaves all three wood in the pocket.
            Build("_preBuildsTab", "prebuild_oven");
            Assert.Contains("\nfurniture_oven pos=(0.00, 0.00, 2.00)", Program.Show());
            Assert.Equal(3, Inventory.Count("res_wood"));

            var sl = GameScene.SharedLogic;
            var state = BuiltStation();
            // With the fish from pocket cell 1 in the ingredients stack and one wood added,
            // UpdateState still starts no recipe while the oven is broken.
            sl.Get<StoragesModule>().Swap(0, state.InventoryId, 1, FabriquesModule.IngredientsStack);
            sl.Get<StoragesModule>().Add(state.InventoryId, "res_wood", 1);
            sl.Get<FabriquesModule>().UpdateState();
            Assert.Null(state.CurrentReciepeInProgress);

            // Interacting opens the repair trade asking for three wood, none given. Double-tapping
            // the wood hands them over and the oven turns Normal. The next UpdateState starts the
            // fish recipe, and the inventory view is closed.
            Interact();
            Assert.Equal(InventoryViewContext.CommonTrade, Mode);
            screen = Program.Show();
            Assert.Contains("UI/InventoryView/CommonTrade/_tradeName text=\"Oven\"", screen);
            Assert.Contains("UI/InventoryView/CommonTrade/_content/ItemRow(Clone)/_counterText text=\"<color=#FF0000>0<color=#E2DBC8>/3\"", screen);
            Program.Run("double " + Pocket + "[0]");
            Assert.Equal(FabriqueState.Normal, state.StateOfFabrique);
            sl.Get<FabriquesModule>().UpdateState();
            Assert.Equal("recipe_fish_cooked", state.CurrentReciepeInProgress);
            Assert.DoesNotContain("UI/InventoryView", Program.Show());

            Interact();
            Assert.Equal(InventoryViewContext.Fabrique, Mode);
        }

        [Fact]
        public void TheTraderOnHisIslandOpensHisTradeAndItsRewardGoesToMail()
        {
            // Before entering, the setup gives two amulets and three wood, starts the
            // region1_trader island and completes a raft trip there.
            GameScene.StartGameWith(sl =>
            {
                sl.Get<PlayerInventoryModule>().Add("amulet", 2);
                sl.Get<PlayerInventoryModule>().Add("res_wood", 3);
                sl.Get<RandomIslandsGeneratorModule>().SetIsland("region1_trader");
                sl.Get<RandomIslandsGeneratorModule>().StartRandomIsland("region1_trader", 300, 0);
                sl.Get<RaftTravelModule>().StartTravelTo("region1_trader");
                sl.Get<RaftTravelModule>().EndTravel();
            });
            GameScene.EnterIsland();
            Interact();
            Assert.Equal(InventoryViewContext.TradingView, Mode);
            const string rows = "UI/InventoryView/TradingView/_content/ItemRow(Clone)";
            // The first row shows the amulets held against the two required; its color tag changes
            // from #FF0000 to #FFFFFF once both are given.
            Assert.Contains(rows + "[0]/_counterText text=\"<color=#FF0000>0<color=#E2DBC8>/2\"", Program.Show());

            Program.Run("double " + Pocket + "[0]");
            Assert.Contains(rows + "[0]/_counterText text=\"<color=#FFFFFF>2<color=#E2DBC8>/2\"", Program.Show());
            var sl = GameScene.SharedLogic;
            Assert.Equal(0, sl.Get<MailStorageModule>().GetItemCountByID("bag_small"));
            // Giving the wood completes the trade: the bag_small reward goes to mail, the trade
            // list empties and the island's time left drops to 0.
            Program.Run("double " + Pocket + "[1]");
            Assert.Equal(1, sl.Get<MailStorageModule>().GetItemCountByID("bag_small"));
            Assert.Empty(sl.Get<TradeIslandModule>().GetInfo());
            Assert.Equal(0, sl.Get<RandomIslandsGeneratorModule>().GetTimeLeft("region1_trader"));
        }
    }
}
