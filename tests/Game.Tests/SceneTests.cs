/*
 * Starts the example's game scene and checks its state through the text dump and the shared-logic
 * modules. It covers the new-game state and HUD, the HUD catching up with state changes after a
 * frame, and saves made on pause and quit that the next start shows. It also covers the pop-up's
 * open, close and restart taps, and a locked crosshair's colour and spin. StartGame(false) gives
 * the default state, and StartGame(true) the saved one.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using Example;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The game as the example starts it: the scene, frames and taps, one test at a time.
    /// </summary>
    [Collection(GameScene.Name)]
    public class SceneTests
    {
        [Fact]
        public void NewGameStartsWithDefaultStatesAndTheHudShowsThem()
        {
            // A new game has 30 coins, 1 black mark and 0 skill points. The HUD shows full thirst
            // and hunger, bare hands and the base equipment stats.
            GameScene.StartGame(false);
            var sl = UnitySharedLogic.Instance.SharedLogic;
            Assert.Equal(30, sl.Get<MoneyModule>().GetMoneyAmount());
            Assert.Equal(1, sl.Get<BlackMarkModule>().GetMarksAmount());
            Assert.Equal(0u, sl.Get<SkillpointsModule>().GetPoints());

            var screen = Program.Show();
            Assert.Contains("HUD/HUDView/BlackMarks/_moneyCount text=\"1\"", screen);
            Assert.Contains("HUD/HUDView/LevelAndName/_level text=\"1\"", screen);
            Assert.Contains("HUD/HUDView/MainWeapon/_imageCircle image=none(hidden)", screen);
            Assert.Contains("HUD/HUDView/MainWeapon/_weaponImage image=weapon_hand_icon", screen);
            Assert.Contains("HUD/HUDView/ThirstAndHunger/_thirst text=\"100\"", screen);
            Assert.Contains("HUD/HUDView/ThirstAndHunger/_hunger text=\"100\"", screen);
            Assert.Contains("HUD/HUDView/EquipStats/_attack text=\"5\"", screen);
            Assert.Contains("HUD/HUDView/EquipStats/_playerSpeed text=\"60\"", screen);
            Assert.Contains("HUD/HUDView/EquipStats/_attackSpeed text=\"1.0\"", screen);
            // Armor gets no text check here. Its colour is compared with the speed text's colour
            // instead.
            Assert.Equal(GameScene.Get<TextMeshProUGUI>("HUD/HUDView/EquipStats/_armor").color,
                GameScene.Get<TextMeshProUGUI>("HUD/HUDView/EquipStats/_playerSpeed").color);
        }

        [Fact]
        public void HudFollowsTheStateAfterTheNextFrames()
        {
            GameScene.StartGame(false);
            var sl = UnitySharedLogic.Instance.SharedLogic;
            // The calls that follow make 1 + 4 = 5 marks and thirst 100 − 40 = 60, equip the spear
            // from inventory slot 0 and make one attack.
            sl.Get<BlackMarkModule>().AddMark(4);
            sl.Get<PlayerStatsModule>().AddThirst(-40);
            sl.Get<PlayerInventoryModule>().Add("weapon_spear", 1);
            sl.Get<ItemsUsingModule>().UseItem(PlayerInventoryModule.PlayerInventoryId, 0);
            sl.Get<EquipmentModule>().ProccedAttack();
            // One frame step lets the HUD pick up every change before the dump.
            PlayerLoop.Step(Program.FrameTime);

            var screen = Program.Show();
            Assert.Contains("HUD/HUDView/BlackMarks/_moneyCount text=\"5\"", screen);
            Assert.Contains("HUD/HUDView/ThirstAndHunger/_thirst text=\"60\"", screen);
            Assert.Contains("HUD/HUDView/MainWeapon/_imageCircle image=none fill=0.67", screen);
            Assert.Contains("HUD/HUDView/MainWeapon/_weaponImage image=weapon_spear_icon", screen);
            // With the spear, attack reads 20 and attack speed 2.0, up from the bare-hand 5 and
            // 1.0.
            Assert.Contains("HUD/HUDView/EquipStats/_attack text=\"20\"", screen);
            Assert.Contains("HUD/HUDView/EquipStats/_attackSpeed text=\"2.0\"", screen);

            var thirst = GameScene.Get<TextMeshProUGUI>("HUD/HUDView/ThirstAndHunger/_thirst");
            var hunger = GameScene.Get<TextMeshProUGUI>("HUD/HUDView/ThirstAndHunger/_hunger");
            // Thirst turns red right after the change and takes the hunger text's colour again
            // within 1 s.
            Assert.Equal(RaftColors.Red, thirst.color);
            Program.Wait(1f);
            Assert.Equal(hunger.color, thirst.color);
        }

        [Fact]
        public void PauseAndQuitSaveAndTheNextStartShowsTheSavedState()
        {
            GameScene.StartGame(false);
            UnitySharedLogic.Instance.SharedLogic.Get<BlackMarkModule>().AddMark(2);
            // Pausing saves the state, so loading it shows 1 + 2 = 3 marks.
            PlayerLoop.Pause(true);
            GameScene.StartGame(true);
            Assert.Contains("HUD/HUDView/BlackMarks/_moneyCount text=\"3\"", Program.Show());

            UnitySharedLogic.Instance.SharedLogic.Get<BlackMarkModule>().AddMark(1);
            Assert.False(Program.Run("quit"));
            // The quit command is expected to return false. Application.Quit then saves, and the
            // next load shows 3 + 1 = 4.
            Application.Quit();
            GameScene.StartGame(true);
            Assert.Contains("HUD/HUDView/BlackMarks/_moneyCount text=\"4\"", Program.Show());
        }

        [Fact]
        public void TapsOpenAndCloseThePopUpAndRestartReloadsTheScene()
        {
            GameScene.StartGame(false);
            var sharedLogic = UnitySharedLogic.Instance;
            Program.Run("tap HUD/HUDView/OpenPopUp");
            Program.Wait(0.5f);
            Assert.Contains("UI/PopUp/ClosePopUp [button]", Program.Show());

            Program.Run("tap UI/PopUp/ClosePopUp");
            Program.Wait(0.5f);
            Assert.DoesNotContain("UI/PopUp", Program.Show());

            // The UI root is kept to show that Restart destroys it. After one frame, the old
            // reference compares equal to null, as Unity's == does for a destroyed object.
            var ui = Program.Find("UI");
            Program.Run("tap HUD/HUDView/OpenPopUp");
            Program.Run("tap UI/PopUp/Restart");
            PlayerLoop.Step(Program.FrameTime);
            Assert.True(ui == null);
            // The restarted scene keeps the same UnitySharedLogic instance, yet the marks view is
            // back to 1.
            Assert.Same(sharedLogic, UnitySharedLogic.Instance);
            Assert.Contains("HUD/HUDView/BlackMarks/_moneyCount text=\"1\"", Program.Show());
        }

        [Fact]
        public void LockedCrosshairEasesToItsColourAndSpinsWithTime()
        {
            var crosshair = new GameObject("Crosshair", typeof(RectTransform)).AddComponent<RangeCrosshairUI>();
            var image = new GameObject("Part", typeof(RectTransform)).AddComponent<Image>();
            image.color = Color.white;
            // The part list and the locked colour are private, so the test fills them by
            // reflection on a crosshair built by hand.
            var parts = (IList) typeof(RangeCrosshairUI).GetField("_crossHairParts", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(crosshair);
            parts.Add(new CrosshairPart {CrosshairImage = image, CrosshairPartTransform = (RectTransform) image.transform});
            typeof(RangeCrosshairUI).GetField("_lockedColor", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(crosshair, Color.red);

            // After 0.1 s, the white part has eased only part of the way toward red: green is at
            // 0.8 and alpha at 0.5.
            crosshair.LockAim();
            PlayerLoop.Step(0.1f);
            Assert.Equal(0.8f, image.color.g, 3);
            Assert.Equal(0.5f, image.color.a, 3);
            for (int i = 0; i < 9; i++)
            {
                PlayerLoop.Step(0.1f);
            }
            // Ten 0.1 s steps, 1 s in all, leave the crosshair turned 60° about z.
            Assert.Equal(60f, crosshair.transform.rotation.eulerAngles.z, 1);

            // Unlocking sets the part's colour to clear at once, with no easing.
            crosshair.UnLockAim();
            Assert.Equal(Color.clear, image.color);
        }
    }
}
