/*
 * Plays the home-island tutorial through the UI and checks which step each tap or drag reaches,
 * what the HUD shows at each step and what a saved or finished tutorial leaves behind. Each test
 * starts a game through GameScene, either fresh or through StartGameWith with a setup action that
 * sets the step or the inventory first. EnterHome moves from the map onto the home island, and Run
 * performs commands, then waits briefly so the step can change before the next check. Step always
 * reads the TutorialModule of the current shared logic, so it stays correct after a restart
 * replaces it.
 */
using ConcreteSharedLogic.src.Modules;
using Example;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The tutorial on the home island: its first step, the whole flow as the player taps and
    /// drags through it, resuming a saved step, and what a completed tutorial leaves.
    /// </summary>
    [Collection(GameScene.Name)]
    public class TutorialTests
    {
        /// <summary>
        /// Path prefix of the HUD nodes in the Program.Show text.
        /// </summary>
        private const string Hud = "UI/HUDView/";
        /// <summary>
        /// Dismisses the tutorial dialog, which many steps need before their action counts.
        /// </summary>
        private const string Ok = "tap Dialog/_panel/_okButton";

        /// <summary>
        /// A property, not a cached value, because each StartGame builds a new SharedLogic.
        /// </summary>
        private static TutorialStep Step => GameScene.SharedLogic.Get<TutorialModule>().GetStep();

        private static void EnterHome()
        {
            Program.Run("tap HUD/GlobalMapUI/IslandButton/_button");
            // Gives the island three seconds of game time to load before the checks.
            Program.Wait(3f);
        }

        private static void Run(params string[] commands)
        {
            foreach (var command in commands)
            {
                Program.Run(command);
            }
            // One short wait after the whole batch lets the tutorial react before the caller
            // asserts.
            Program.Wait(0.2f);
        }

        [Fact]
        public void ANewGameStartsAtLookingWithItsHoleGestureMessageAndDialogAndTheOtherButtonsOff()
        {
            GameScene.StartGame(false);
            EnterHome();
            var screen = Program.Show();
            // A new game begins at the look step, with only the Look control shown.
            Assert.Equal(TutorialStep.EyeСontrol, Step);
            Assert.Contains(Hud + "TutorEyeHole", screen);
            Assert.Contains(Hud + "Gestures/swipeGesture(Clone)", screen);
            Assert.Contains(Hud + "TutMessage/_text text=\"Look around\"", screen);
            Assert.Contains("Dialog/_panel/_nameText text=\"Old Sailor\"", screen);
            Assert.Contains(Hud + "Controls/Look", screen);
            foreach (var button in new[] {"Interact", "Attack", "AutoHarvest", "Sit", "Quest", "QuestPanel", "OpenPopUp", "Controls/Stick"})
            {
                // The trailing "\n" matches a node only as a whole line, so "Quest" is not taken
                // for "QuestPanel" and a child's path does not count as its parent.
                Assert.DoesNotContain(Hud + button + "\n", screen);
            }
        }

        [Fact]
        public void EachStepEndsOnItsActionThroughTheWholeFlowAndATapOutsideTheHoleDoesNothing()
        {
            GameScene.StartGame(false);
            EnterHome();
            // A drag that starts and ends on Look does not move the view, so the step stays put.
            Run(Ok, "drag " + Hud + "Controls/Look " + Hud + "Controls/Look");
            Assert.Equal(TutorialStep.EyeСontrol, Step);
            // Two real drags finish looking and unlock Interact for the move step.
            Run("drag " + Hud + "Controls/Look " + Hud + "Money", "drag " + Hud + "Controls/Look " + Hud + "Money");
            Assert.Equal(TutorialStep.MoveControl, Step);
            Assert.Contains(Hud + "Interact", Program.Show());
            Run("drag " + Hud + "Controls/Stick " + Hud + "Money");
            Assert.Equal(TutorialStep.OpenContainer, Step);
            Assert.Contains("target=Container_Tutor", Program.Show());

            // Attack and Inventory lie outside the tutorial hole, so tapping them neither changes
            // the step nor opens the inventory.
            Run("tap " + Hud + "Attack", "tap " + Hud + "Inventory");
            Assert.Equal(TutorialStep.OpenContainer, Step);
            Assert.DoesNotContain("UI/InventoryView\n", Program.Show());
            Run("tap " + Hud + "Interact");
            Assert.Equal(TutorialStep.GetItemsFromContainer, Step);
            // Closing the chest without taking the items keeps the step.
            Run("tap UI/InventoryView/_closeButton");
            Assert.Equal(TutorialStep.GetItemsFromContainer, Step);
            Run("tap UI/InventoryView/OtherInventory/_takeAllButton");
            Assert.Equal(TutorialStep.OpenInvetory, Step);
            Run("tap " + Hud + "Inventory");
            Assert.Equal(TutorialStep.ItemsEquiping, Step);
            var doll = Program.Show();
            // On the equip step the dialog names the axe and the other inventory is hidden.
            Assert.Contains("Dialog/_panel/_text text=\"Select the axe and tap Use to take it in hand.\"", doll);
            Assert.DoesNotContain("_otherInventoryName", doll);
            Run(Ok, "tap UI/InventoryView/_closeButton");
            Assert.Equal(TutorialStep.ItemsEquiping, Step);
            // Using the first pocket cell equips the axe.
            Run("tap UI/InventoryView/Pocket/Cell(Clone)[0]", "tap UI/InventoryView/_useButton");
            Assert.Equal(TutorialStep.CloseInventory, Step);
            Run("tap UI/InventoryView/_closeButton");
            Assert.Equal(TutorialStep.OpenPirateContainer, Step);
            // Looting the pirate moves on to building and removes the pirate from the island.
            Run("tap " + Hud + "Interact", "tap UI/InventoryView/OtherInventory/_takeAllButton");
            Assert.Equal(TutorialStep.Build, Step);
            Assert.DoesNotContain("Pirate_Tutor", Program.Show());

            // Build is ignored at this step; only Craft advances it, to the box recipe of three
            // wood.
            Run("tap " + Hud + "Build");
            Assert.Equal(TutorialStep.Build, Step);
            Run("tap " + Hud + "Craft");
            Assert.Equal(TutorialStep.CraftBox, Step);
            Assert.Contains("UI/CraftView/_content/furniture_box_wood/Text text=\"Wooden box x1: Wood x3\"", Program.Show());
            Run("tap UI/CraftView/_content/furniture_box_wood", "tap UI/CraftView/_craftButton");
            Assert.Equal(TutorialStep.CloseCraftAfterBox, Step);
            Assert.Equal(1, GameScene.SharedLogic.Get<PlayerInventoryModule>().Count("furniture_box_wood"));
            Run("tap UI/CraftView/_closeButton");
            Assert.Equal(TutorialStep.BuildChest, Step);

            Run(Ok, "tap " + Hud + "Build", "tap UI/BuildingShower/_furnitureTab");
            Run("tap UI/BuildingShower/ScrollView/Viewport/Content/furniture_box_wood", "tap UI/BuildingShower/_buildButton");
            // The crafted box appears in the scene and leaves the inventory.
            Assert.Contains("\nfurniture_box_wood pos=(0.00, 0.00, -", Program.Show());
            Assert.Equal(0, GameScene.SharedLogic.Get<PlayerInventoryModule>().Count("furniture_box_wood"));
            Run("tap UI/BuildingShower/_closeButton");
            Assert.Equal(TutorialStep.AutoHarvest, Step);

            // Two dialogs are dismissed and two looks made before auto-harvest counts.
            Run(Ok, Ok, "drag " + Hud + "Controls/Look " + Hud + "Controls/Look", "drag " + Hud + "Controls/Look " + Hud + "Controls/Look");
            Run("tap " + Hud + "AutoHarvest");
            Program.Wait(2f);
            // After two seconds of auto-harvest the palm tree with three chops is gone.
            Assert.DoesNotContain("Island/PalmTree pos=(0.00, 0.00, 2.00) chops=3", Program.Show());
            Run("drag " + Hud + "Controls/Stick " + Hud + "Money");
            Assert.Contains("Dialog/_panel/_text text=\"That is all. The sea is yours.\"", Program.Show());
            Run(Ok);
            Assert.Equal(TutorialStep.Completed, Step);
        }

        [Fact]
        public void QuittingMidTutorialResumesAtTheSavedStep()
        {
            GameScene.StartGame(false);
            EnterHome();
            // Progress reaches the open-container step before the quit.
            Run(Ok, "drag " + Hud + "Controls/Look " + Hud + "Money", "drag " + Hud + "Controls/Look " + Hud + "Money");
            Run("drag " + Hud + "Controls/Stick " + Hud + "Money");
            PlayerLoop.Pause(true);
            GameScene.StartGame(true);
            EnterHome();
            // The reload resumes at the saved step with its message, border and target.
            Assert.Equal(TutorialStep.OpenContainer, Step);
            var screen = Program.Show();
            Assert.Contains(Hud + "TutMessage/_text text=\"Open the old chest\"", screen);
            Assert.Contains("Tutorial/Border_OpenContainer", screen);
            Assert.Contains("target=Container_Tutor", screen);
        }

        [Fact]
        public void QuittingWhileLootingThePirateLeavesHimToBeOpenedAgain()
        {
            // Set at the loot step, the game resumes one step back at opening the pirate, so the
            // pirate can be looted again.
            GameScene.StartGameWith(sl => sl.Get<TutorialModule>().ChangeStep(TutorialStep.GetPirateLoot), tutorialDone: false);
            EnterHome();
            Assert.Equal(TutorialStep.OpenPirateContainer, Step);
            Assert.Contains("target=Pirate_Tutor", Program.Show());
            Run("tap " + Hud + "Interact", "tap UI/InventoryView/OtherInventory/_takeAllButton");
            Assert.Equal(TutorialStep.Build, Step);
        }

        [Fact]
        public void TheThirdGatheringEndsTheTutorialAndACompletedOneLeavesNoOverlayBordersOrTargets()
        {
            GameScene.StartGameWith(sl =>
            {
                sl.Get<TutorialModule>().ChangeStep(TutorialStep.AutoHarvest);
                // Two gatherings are already counted, so the next auto-harvest is the third, which
                // ends the tutorial.
                sl.Get<TutorialModule>().IncreaseTutorialStepCounter(TutorialStep.AutoHarvest);
                sl.Get<TutorialModule>().IncreaseTutorialStepCounter(TutorialStep.AutoHarvest);
            }, tutorialDone: false);
            EnterHome();
            Run(Ok, Ok, "tap " + Hud + "AutoHarvest");
            Program.Wait(3f);
            Assert.Contains("Dialog/_panel/_text text=\"That is all. The sea is yours.\"", Program.Show());
            Run(Ok);
            Assert.Equal(TutorialStep.Completed, Step);
            var screen = Program.Show();
            Assert.DoesNotContain("ModalBlockerUI", screen);
            Assert.DoesNotContain("TutMessage", screen);
            Assert.DoesNotContain("Tutorial/Border", screen);
            Assert.Contains(Hud + "OpenPopUp", screen);

            // Leaving to the map and coming back shows a home island without the tutorial chest
            // and pirate, with Interact on.
            Run("tap " + Hud + "OpenPopUp", "tap UI/PopUp/ToMap");
            Assert.Contains("HUD/HUDView/Money/_addMoney [button]", Program.Show());
            EnterHome();
            screen = Program.Show();
            Assert.DoesNotContain("Container_Tutor", screen);
            Assert.DoesNotContain("Pirate_Tutor", screen);
            Assert.Contains(Hud + "Interact", screen);
        }

        [Fact]
        public void CraftingTakesTheRecipesItemsOnlyWhenHeldAndBuildingOnlyPlacesAHeldFurniture()
        {
            // Two wood is one short of the box's three, so the first craft does nothing and keeps
            // the wood.
            GameScene.StartGameWith(sl => sl.Get<PlayerInventoryModule>().Add("res_wood", 2));
            EnterHome();
            var inventory = GameScene.SharedLogic.Get<PlayerInventoryModule>();
            Run("tap " + Hud + "Craft", "tap UI/CraftView/_content/furniture_box_wood", "tap UI/CraftView/_craftButton");
            Assert.Equal(0, inventory.Count("furniture_box_wood"));
            Assert.Equal(2, inventory.Count("res_wood"));
            // Four wood covers the recipe: one box is made and 4 − 3 = 1 wood is left.
            inventory.Add("res_wood", 2);
            Run("tap UI/CraftView/_craftButton", "tap UI/CraftView/_closeButton");
            Assert.Equal(1, inventory.Count("furniture_box_wood"));
            Assert.Equal(1, inventory.Count("res_wood"));

            Run("tap " + Hud + "Build", "tap UI/BuildingShower/_furnitureTab", "tap UI/BuildingShower/ScrollView/Viewport/Content/furniture_oven");
            // The oven is not held, so building places nothing, while the held box is placed and
            // leaves the inventory.
            Run("tap UI/BuildingShower/_buildButton");
            Assert.DoesNotContain("\nfurniture_oven", Program.Show());
            Run("tap UI/BuildingShower/ScrollView/Viewport/Content/furniture_box_wood", "tap UI/BuildingShower/_buildButton");
            Assert.Contains("\nfurniture_box_wood pos=(0.00, 0.00, 2.00)", Program.Show());
            Assert.Equal(0, inventory.Count("furniture_box_wood"));
        }
    }
}
