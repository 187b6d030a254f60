/*
 * Drives the example game through text commands: Program.Run taps and drags UI paths, Program.Wait
 * advances time, and Program.Show returns a textual dump of the scene that the tests search.
 * GameScene starts a game, optionally seeding its shared logic first, and enters an island. The
 * helpers below leave an island, turn the player a quarter at a time and read saved object state.
 * On entering, the player faces a palm tree at (0, 0, 2), and quarter turns bring the other
 * objects into view.
 */
using System;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using Core.Character.FirstPersonHands;
using Core.Environments;
using Core.Interactions.Concrete;
using Example;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Inventory;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// An island's world: what its map places, chopping and gathering, chests, mobs, leaving, the
    /// player's controls and the commands, through the example's scenes and taps.
    /// </summary>
    [Collection(GameScene.Name)]
    public class IslandWorldTests
    {
        private const string Hud = "UI/HUDView/";

        /// <summary>
        /// Opens the pop-up and chooses the map, then waits briefly, because callers check the
        /// result, such as the current scene, right after this returns.
        /// </summary>
        private static void Leave()
        {
            Program.Run("tap " + Hud + "OpenPopUp");
            Program.Run("tap UI/PopUp/ToMap");
            Program.Wait(0.1f);
        }

        /// <summary>
        /// Each drag of the look area onto itself turns the player one quarter: from facing the
        /// palm at (0, 0, 2), one turn targets the bush at (2, 0, 0) and three turn to the chest at
        /// (-2, 0, 0).
        /// </summary>
        private static void Turn(int quarters)
        {
            for (var i = 0; i < quarters; i++)
            {
                Program.Run("drag " + Hud + "Controls/Look " + Hud + "Controls/Look");
            }
        }

        /// <summary>
        /// Seeds two wood, then starts and at once ends raft travel to region1_forest, so the
        /// island entered is the one whose objects are saved under ForestIsland.
        /// </summary>
        private static void StartAtForest()
        {
            GameScene.StartGameWith(sl =>
            {
                sl.Get<PlayerInventoryModule>().Add("res_wood", 2);
                sl.Get<RaftTravelModule>().StartTravelTo("region1_forest");
                sl.Get<RaftTravelModule>().EndTravel();
            });
            GameScene.EnterIsland();
        }

        /// <summary>
        /// Reads the saved record for an object by island name and id; on HomeLocation, id 1 is the
        /// palm tree and id 3 the chest, as the tests below show.
        /// </summary>
        private static IslandObject Saved(string island, int id)
        {
            return GameScene.SharedLogic.Get<IslandObjectsModule>().GetIslandObjectInfo(island, id);
        }

        [Fact]
        public void EnteringPlacesTheMapsObjectsAndATakenResourceGrowsBackAtItsRenewTime()
        {
            GameScene.StartGameWith();
            GameScene.EnterIsland();
            var screen = Program.Show();
            Assert.Contains("Island/PalmTree pos=(0.00, 0.00, 2.00) chops=3", screen);
            Assert.Contains("Island/Bush pos=(2.00, 0.00, 0.00) chops=1", screen);
            Assert.Contains("Island/Chest pos=(-2.00, 0.00, 0.00)", screen);
            Assert.Contains("Player target=PalmTree", screen);

            // Three interactions without a tool use up the palm's three chops and remove it; the
            // removal is saved, so it stays gone on re-entering.
            for (var i = 0; i < 3; i++)
            {
                Program.Run("tap " + Hud + "Interact");
            }
            Leave();
            GameScene.EnterIsland();
            Assert.DoesNotContain("PalmTree", Program.Show());
            Assert.False(Saved("HomeLocation", 1).IsAlive);

            Leave();
            // Only after 121 seconds away is the tree expected back, alive and with three chops
            // again.
            Program.Wait(121);
            GameScene.EnterIsland();
            Assert.Contains("Island/PalmTree pos=(0.00, 0.00, 2.00) chops=3", Program.Show());
            Assert.True(Saved("HomeLocation", 1).IsAlive);
        }

        [Fact]
        public void ChoppingExtractsOncePerPressSpendsTheToolAndGivesTheDropAtTheLast()
        {
            GameScene.StartGameWith(sl =>
            {
                sl.Get<PlayerInventoryModule>().Add("tool_axe", 1);
                // UseItem on the axe in inventory 0 equips it as the weapon, at the durability of
                // 40 that the later assertions count down from.
                sl.Get<ItemsUsingModule>().UseItem(0, sl.Get<PlayerInventoryModule>().GetIndexOf("tool_axe"));
            });
            GameScene.EnterIsland();
            var sl = GameScene.SharedLogic;
            var chops = 0;
            ChopInteraction.OnTutorChop = () => chops++;

            // One press takes one chop: chops go from 3 to 2, the axe loses one durability, 5
            // experience is granted, and no wood is given yet.
            Program.Run("tap " + Hud + "Interact");
            Assert.Contains("Island/PalmTree pos=(0.00, 0.00, 2.00) chops=2", Program.Show());
            Assert.Contains("SoundPlayer", Program.Show());
            Assert.Equal(39, sl.Get<EquipmentModule>().GetInfo().GetEquip(EquipType.weapon).Durability);
            Assert.Equal(5, sl.Get<ExperienceModule>().GetXP());
            Assert.Equal(0, sl.Get<PlayerInventoryModule>().Count("res_wood"));

            Program.Run("tap " + Hud + "Interact");
            Program.Run("tap " + Hud + "Interact");
            // After four presses the tree is gone, but durability is 37 and experience 15, so only
            // three presses took a chop; the wood and coconuts arrive once, on the last chop.
            Program.Run("tap " + Hud + "Interact");
            var screen = Program.Show();
            Assert.DoesNotContain("PalmTree", screen);
            Assert.DoesNotContain("SoundPlayer", screen);
            Assert.Equal(37, sl.Get<EquipmentModule>().GetInfo().GetEquip(EquipType.weapon).Durability);
            Assert.Equal(15, sl.Get<ExperienceModule>().GetXP());
            Assert.Equal(3, sl.Get<PlayerInventoryModule>().Count("res_wood"));
            Assert.Equal(2, sl.Get<PlayerInventoryModule>().Count("food_coconut"));
            Assert.Equal(1, sl.Get<StatisticModule>().GetStatisticCount(ActionType.Interact, "palm_tree"));
            // OnTutorChop fired once for the felled tree, not once per press.
            Assert.Equal(1, chops);

            Turn(1);
            Program.Run("tap " + Hud + "Interact");
            // The bush takes a single extraction and gives 2 grass without wearing the axe, which
            // stays at 37.
            Assert.DoesNotContain("Bush", Program.Show());
            Assert.Equal(2, sl.Get<PlayerInventoryModule>().Count("res_grass"));
            Assert.Equal(37, sl.Get<EquipmentModule>().GetInfo().GetEquip(EquipType.weapon).Durability);
        }

        [Fact]
        public void NothingIsChoppedOrWornWhenTheDropDoesNotFit()
        {
            GameScene.StartGameWith(sl =>
            {
                sl.Get<PlayerInventoryModule>().Add("tool_axe", 1);
                sl.Get<ItemsUsingModule>().UseItem(0, sl.Get<PlayerInventoryModule>().GetIndexOf("tool_axe"));
                sl.Get<PlayerInventoryModule>().Add("res_fish", 100);
            });
            GameScene.EnterIsland();
            Program.Run("tap " + Hud + "Interact");
            // With no room for the drop, the press leaves chops at 3 and the axe at 40: neither
            // the chop nor the wear happens.
            Assert.Contains("PalmTree pos=(0.00, 0.00, 2.00) chops=3", Program.Show());
            Assert.Equal(40, GameScene.SharedLogic.Get<EquipmentModule>().GetInfo().GetEquip(EquipType.weapon).Durability);
        }

        [Fact]
        public void AnExtractionAfterTheLastDoesNotGiveTheDropAgain()
        {
            GameScene.StartGameWith();
            GameScene.EnterIsland();
            var bush = Program.Find("Island/Bush").GetComponent<InteractableIslandObject>();
            // Calling Extract directly a second time on the one-chop bush must not repeat the 2
            // grass or the 2 experience.
            bush.Extract();
            bush.Extract();
            Assert.Equal(2, GameScene.SharedLogic.Get<PlayerInventoryModule>().Count("res_grass"));
            Assert.Equal(2, GameScene.SharedLogic.Get<ExperienceModule>().GetXP());
        }

        [Fact]
        public void AChestShowsItsLootRolledOnceAndSingleUseAndMailChestsGoWhenEmptied()
        {
            GameScene.StartGameWith();
            GameScene.EnterIsland();
            // Three quarter turns face the chest at (-2, 0, 0); interacting opens the inventory
            // view on the chest's storage.
            Turn(3);
            Program.Run("tap " + Hud + "Interact");
            var storages = GameScene.SharedLogic.Get<StoragesModule>();
            var box = Saved("HomeLocation", 3);
            Assert.Equal(InventoryViewContext.OtherStorage, Program.Find("UI/InventoryView").GetComponent<InventoryView>().CurrentContext);
            Assert.Contains("UI/InventoryView/OtherInventory/_otherInventoryName text=\"Chest\"", Program.Show());
            Assert.False(storages.IsEmpty(box.InventoryId));
            // The contents are joined as id plus count so the same loot can be compared after
            // re-entering.
            var loot = string.Join(",", storages.GetAllElements(box.InventoryId).Select(s => s.ItemId + s.Count));
            Assert.True(box.AlreadyInteracted);

            Leave();
            GameScene.EnterIsland();
            Assert.Contains("Island/Chest pos=(-2.00, 0.00, 0.00) opened", Program.Show());
            // Re-entering shows the chest as opened with the same contents: the loot is rolled
            // only the first time.
            Assert.Equal(loot, string.Join(",", storages.GetAllElements(Saved("HomeLocation", 3).InventoryId).Select(s => s.ItemId + s.Count)));

            StartAtForest();
            Turn(1);
            Program.Run("tap " + Hud + "Interact");
            // Taking everything empties this chest, but it stays in the scene until the view is
            // closed; it is then removed and saved as not alive.
            Program.Run("tap UI/InventoryView/OtherInventory/_takeAllButton");
            Assert.Contains("Chest[0] pos=(2.00, 0.00, 0.00)", Program.Show());
            Program.Run("tap UI/InventoryView/_closeButton");
            Program.Wait(0.1f);
            Assert.DoesNotContain("pos=(2.00, 0.00, 0.00)", Program.Show());
            Assert.False(Saved("ForestIsland", 2).IsAlive);

            Turn(2);
            // This chest empties into mail on interaction: it disappears, its storage is left
            // empty and the mail holds items.
            Program.Run("tap " + Hud + "Interact");
            Program.Wait(0.1f);
            Assert.DoesNotContain("Island/Chest", Program.Show());
            Assert.False(Saved("ForestIsland", 3).IsAlive);
            Assert.NotEmpty(GameScene.SharedLogic.Get<MailStorageModule>().GetAllItems());
            Assert.True(GameScene.SharedLogic.Get<StoragesModule>().IsEmpty(Saved("ForestIsland", 3).InventoryId));
        }

        [Fact]
        public void ADeadChestIsNotGivenNewLoot()
        {
            GameScene.StartGameWith();
            GameScene.EnterIsland();
            var islands = GameScene.SharedLogic.Get<IslandObjectsModule>();
            // A replacement record with the same hash but IsAlive false is stored before the
            // restart.
            var dead = IslandObject.CreateById(3, Saved("HomeLocation", 3).Hash);
            dead.IsAlive = false;
            islands.UpdateObjectInfo("HomeLocation", 3, dead);
            Program.Run("tap " + Hud + "OpenPopUp");
            Program.Run("tap UI/PopUp/Restart");
            Program.Wait(0.1f);
            Assert.DoesNotContain("Island/Chest", Program.Show());
            // On restart the dead chest is not placed and gets no storage, so its InventoryId
            // stays -1.
            Assert.Equal(-1, Saved("HomeLocation", 3).InventoryId);
        }

        [Fact]
        public void AttacksLowerAMobsHealthAndAtZeroItDiesCountedWithItsExperience()
        {
            StartAtForest();
            var sl = GameScene.SharedLogic;
            Turn(2);
            Program.Run("tap " + Hud + "Attack");
            var screen = Program.Show();
            // The first attack takes 5 of the crab's health, leaving 15; the bar fill of 0.75 is
            // 15 out of 20.
            Assert.Contains("Island/Crab pos=(0.00, 0.00, -2.50) health=15", screen);
            Assert.Contains(Hud + "DamageShower/_panel/_name text=\"Crab\"", screen);
            Assert.Contains(Hud + "DamageShower/_panel/_damage text=\"-5\"", screen);
            Assert.Contains(Hud + "DamageShower/_panel/_health image=none fill=0.75", screen);
            Program.Wait(2.1f);
            Assert.DoesNotContain("DamageShower/_panel", Program.Show());

            for (var i = 0; i < 4; i++)
            {
                Program.Run("tap " + Hud + "Attack");
            }
            // The further attacks bring health to zero, so the kill is counted once, the crab's 15
            // experience is granted and an analytics event is sent.
            Assert.Equal(1, sl.Get<StatisticModule>().GetStatisticCount(ActionType.Kill, "mob_crab"));
            Assert.Equal(15, sl.Get<ExperienceModule>().GetXP());
            Assert.Contains("MobDie lvl=1, scene=ForestIsland, mobId=mob_crab", string.Join("\n", DevToDev.Analytics.SentEvents));
            Program.Wait(3.1f);
            Assert.DoesNotContain("Crab", Program.Show());
        }

        [Fact]
        public void LeavingReturnsToTheMapAndTheIslandsStateOutlivesAQuit()
        {
            GameScene.StartGameWith();
            GameScene.EnterIsland();
            Turn(1);
            Program.Run("tap " + Hud + "Interact");
            Leave();
            Assert.Equal(Scene.MapScene, SceneNames.CurrentScene);
            Assert.True(GameScene.SharedLogic.Get<IslandObjectsModule>().IsFirstIslandExitted());

            // The game is quit and started again from its save; the bush is still missing, while
            // the untouched palm remains.
            Application.Quit();
            GameScene.StartGame(true);
            GameScene.EnterIsland();
            Assert.DoesNotContain("Bush", Program.Show());
            Assert.Contains("PalmTree", Program.Show());
        }

        [Fact]
        public void ChoppingMakesANoiseThatTurnsTheMobsInItsRadiusAggressive()
        {
            StartAtForest();
            var crab = Program.Find("Island/Crab").GetComponent<AggroIslandMob>();
            Assert.False(crab.IsAgressive());
            // The crab starts calm and turns aggressive after a single chop.
            Program.Run("tap " + Hud + "Interact");
            Assert.True(crab.IsAgressive());
        }

        [Fact]
        public void TheAutoHarvesterChopsEachSecondAndAPausedWaitResumesWhereItWas()
        {
            GameScene.StartGameWith();
            GameScene.EnterIsland();
            Program.Run("tap " + Hud + "AutoHarvest");
            // The harvester chops once a second, so after 1.05 seconds the palm is at 2 chops.
            Program.Wait(1.05f);
            Assert.Contains("PalmTree pos=(0.00, 0.00, 2.00) chops=2", Program.Show());
            Program.Wait(0.5f);
            // Switched off 0.55 seconds into the next second, it chops nothing for two seconds;
            // switched back on, the next chop lands within 0.6 seconds, because 0.55 plus 0.6
            // passes one second, so the wait resumes instead of restarting.
            Program.Run("tap " + Hud + "AutoHarvest");
            Program.Wait(2f);
            Assert.Contains("chops=2", Program.Show());
            Program.Run("tap " + Hud + "AutoHarvest");
            Program.Wait(0.6f);
            Assert.Contains("PalmTree pos=(0.00, 0.00, 2.00) chops=1", Program.Show());
        }

        [Fact]
        public void SitSwitchesTheMoveStyleItsIconAndThePace()
        {
            GameScene.StartGameWith();
            GameScene.EnterIsland();
            var player = Program.Find("Player");
            // The trailing newline makes the match end at the icon's name, and carriage returns
            // are stripped so the check holds with either line ending.
            Assert.Contains(Hud + "Sit/_sit\n", Program.Show().Replace("\r", ""));
            Program.Run("tap " + Hud + "Sit");
            Assert.Equal(FirstPersonControl.MoveStyle.Crouch, player.GetComponent<FirstPersonControl>().CurrentMoveStyle);
            var screen = Program.Show().Replace("\r", "");
            Assert.Contains(Hud + "Sit/_stand\n", screen);
            Assert.DoesNotContain(Hud + "Sit/_sit\n", screen);

            // The second CustomAxis on the stick is driven by a drag 100 up; one second of
            // crouched movement carries the player to about 2.5 on z.
            Program.Find(Hud + "Controls/Stick").GetComponents<CustomInput.CustomAxis>()[1]
                .OnDrag(new UnityEngine.EventSystems.PointerEventData(null) {position = new Vector2(0, 100)});
            Program.Wait(1f);
            Assert.Equal(2.5f, player.transform.position.z, 1);
        }

        [Fact]
        public void SimpleMovingMovesFromTheAxesAndAnimatesAtTheMeasuredPace()
        {
            var moving = new GameObject("Walker").AddComponent<SimpleMoving>();
            var animator = new GameObject("Body").AddComponent<Animator>();
            animator.transform.SetParent(moving.transform, false);
            // Sets the shared Vertical axis fully forward for one second of frames; the finally
            // resets it so the value does not leak into later tests even if waiting throws.
            PlayerLoop.SetAxis("Vertical", 1f);
            try
            {
                Program.Wait(1f);
            }
            finally
            {
                PlayerLoop.SetAxis("Vertical", 0f);
            }
            // A full axis for one second moves 3 units on z, and the animator's move speed reads 1
            // at that pace.
            Assert.Equal(3f, moving.transform.position.z, 1);
            Assert.Equal(1f, animator.GetFloat(Core.Character.AnimatorHashes.MoveSpeed), 2);
            UnityEngine.Object.Destroy(moving.gameObject);
        }

        [Fact]
        public void ThePirateGeneratorGivesAnObjectThePiratesParts()
        {
            var pirate = new GameObject("Pirate").AddComponent<PirateGenerator>();
            // Generate alone is expected to add the controller, the agent and the listed character
            // components, with a height and a speed of 2.
            pirate.Generate();
            Assert.Equal(2f, pirate.GetComponent<CharacterController>().height);
            Assert.Equal(2f, pirate.GetComponent<UnityEngine.AI.NavMeshAgent>().speed);
            foreach (var part in new[] {typeof(Core.Character.CharacterMover), typeof(Core.Character.AI.HumanoidInput), typeof(Core.Character.DieController), typeof(IslandMob), typeof(Effects.ImpactEffect)})
            {
                Assert.NotNull(pirate.GetComponent(part));
            }
            UnityEngine.Object.Destroy(pirate.gameObject);
        }
    }
}
