/*
 * Drives the example game through its scenes with taps and waits, and checks the HUD's toasts, the
 * quest badge, window, panel and reward cards, the money view, the reminders scheduled on pause
 * and the no-internet dialog. Each test first calls Start, which clears the notification queue and
 * then starts a fresh game through GameScene. As a result, only what the current game queues is
 * counted. Most checks match path, text and image fragments in the dump from Program.Show. Others
 * read QuestModule and the other shared-logic modules directly. Tests in the GameScene collection
 * share the scene, so xUnit runs them one at a time.
 */
using System;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Modules;
using Example;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.SharedLogic.src.Core;
using SimpleUI;
using SimpleUI.YesNoDialog;
using TMPro;
using Unity.Notifications.Android;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The HUD's toasts, the quests with their button and window, the money view, the push
    /// reminders sent on pause and the no-internet dialog, through the example's scenes.
    /// </summary>
    [Collection(GameScene.Name)]
    public class QuestAndNotificationTests
    {
        /// <summary>
        /// The HUD root inside an island scene. MapHud is the same view under the map's HUD root.
        /// Toasts is the container whose cloned toast views are addressed as [0], [1].
        /// </summary>
        private const string Hud = "UI/HUDView/";
        private const string MapHud = "HUD/HUDView/";
        private const string Toasts = Hud + "Notifications/SmallLog/_notificationContentRoot/";

        /// <summary>
        /// Evaluated anew on every access, so it always belongs to the shared logic of the game
        /// most recently started.
        /// </summary>
        private static QuestModule Quests => GameScene.SharedLogic.Get<QuestModule>();

        /// <summary>
        /// setup is handed on to GameScene.StartGameWith, and the tests use it to seed stats,
        /// inventory or saved state. With tutorialDone false, the game starts with the tutorial
        /// unfinished, which later tests show hides new-quest toasts and the add-money button.
        /// </summary>
        private static void Start(Action<SharedLogic.Core.SharedLogicCore> setup = null, bool tutorialDone = true)
        {
            // Cleared before the game starts, so notifications left by an earlier test never
            // satisfy this test's assertions.
            UI.Notifications.Queue.Clear();
            GameScene.StartGameWith(setup, tutorialDone);
        }

        private static void EnterAndChopThePalm()
        {
            GameScene.EnterIsland();
            // Three Interact taps chop the island's palm. The toast test shows this yields +2
            // Coconut and +3 Wood, and the badge test shows Firewood at 3/3 afterwards.
            for (var i = 0; i < 3; i++)
            {
                Program.Run("tap " + Hud + "Interact");
            }
        }

        private static QuestModule.Quest Quest(string id)
        {
            // Returns null when no active quest has that config id. Tests use this to check that a
            // quest is not given yet or is already gone.
            return Quests.GetActiveQuests().FirstOrDefault(q => q.Config.Id == id);
        }

        [Fact]
        public void ToastsShowThroughTheirControllerOneAfterAnotherMoveInAndHide()
        {
            Start();
            EnterAndChopThePalm();
            // At 0.8 s the first toast has slid fully in, so its moving child is back at the
            // origin, while the second toast still waits its turn.
            Program.Wait(0.8f);
            var first = GameScene.Get<NotificationView>(Toasts + "NotificationView(Clone)[0]");
            var second = GameScene.Get<NotificationView>(Toasts + "NotificationView(Clone)[1]");
            Assert.True(first.IsShowing);
            Assert.False(second.IsShowing);
            Assert.Contains("_label text=\"+2 Coconut\"", Program.Show());
            Assert.Contains("_icon image=food_coconut_icon", Program.Show());
            Assert.Equal(Vector3.zero, first.transform.Find("_transformToMove").localPosition);

            // One more second, 1.8 s in all, brings the second toast up, so the two never show at
            // the same moment.
            Program.Wait(1f);
            Assert.True(second.IsShowing);
            Assert.Contains("_label text=\"+3 Wood\"", Program.Show());

            // By 4.8 s in total both toasts are hidden, and the first toast's background alpha has
            // faded to zero.
            Program.Wait(3f);
            Assert.False(first.IsShowing);
            Assert.False(second.IsShowing);
            Assert.Equal(0f, first.transform.Find("_bgImage").GetComponent<Image>().color.a);
        }

        [Fact]
        public void ANewQuestIsToldOnlyAfterTheTutorialAndEveryScenesManagerStopsListeningWhenItGoes()
        {
            // With the tutorial unfinished, meeting and collecting the wood quest queues no
            // Default toast for the quest that follows it.
            Start(tutorialDone: false);
            // Storing 3 wood meets the Firewood goal. CheckQuestCompleted then runs before
            // CollectReward, the same order the other tests use.
            GameScene.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Get, "res_wood", 3);
            Quests.CheckQuestCompleted(Quest("quest_wood"));
            Quests.CollectReward(Quest("quest_wood").QuestId);
            Assert.DoesNotContain(UI.Notifications.Queue, n => n.NotifType == UI.NotifType.Default);

            // A second Start replaces the first game. The Assert.Single checks below fail if a
            // manager from the first scene were still listening and queued a second copy of either
            // toast.
            Start();
            GameScene.EnterIsland();
            GameScene.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Get, "res_wood", 3);
            Quests.CheckQuestCompleted(Quest("quest_wood"));
            Quests.CollectReward(Quest("quest_wood").QuestId);
            Assert.Single(UI.Notifications.Queue, n => n.Text == "New quest: INTO THE FOREST");
            Assert.Single(UI.Notifications.Queue, n => n.NotifType == UI.NotifType.QuestCompleted);
        }

        [Fact]
        public void TheBadgeCountsUnseenQuestsAndTheWindowCollectsACompletedQuestsRewardOnce()
        {
            Start();
            // All three starting quests are unseen, and the badge shows 3 once 1.1 s have passed.
            Program.Wait(1.1f);
            Assert.Contains("Quest/_countOfNotif text=\"3\"", Program.Show());

            EnterAndChopThePalm();
            // Opening the window lists Firewood as complete and ready to collect. About a second
            // later the badge has dropped to 1.
            Program.Run("tap " + Hud + "Quest/_button");
            Assert.Contains("Firewood: Gather wood 3/3 - tap to collect", Program.Show());
            Assert.Contains("Soft Bedding: Gather grass 0/2", Program.Show());
            Program.Wait(1.1f);
            Assert.Contains("Quest/_countOfNotif text=\"1\"", Program.Show());

            var money = GameScene.SharedLogic.Get<MoneyModule>().GetMoneyAmount();
            // Tapping the completed Firewood row collects it: +10 coins, level 2 and 2 coconuts in
            // mail storage. The two follow-up quests then appear in the list.
            Program.Run("tap UI/QuestManagerUI/_content/QuestRow(Clone)[0]");
            Assert.Equal(money + 10, GameScene.SharedLogic.Get<MoneyModule>().GetMoneyAmount());
            Assert.Equal(2, GameScene.SharedLogic.Get<ExperienceModule>().GetLvl());
            Assert.Equal(2, GameScene.SharedLogic.Get<MailStorageModule>().GetItemCountByID("food_coconut"));
            Assert.Contains("Into the Forest: Sail to the forest island 0/1", Program.Show());
            Assert.Contains("Crab Hunt: Defeat a crab 0/1", Program.Show());

            // Collecting again by hash after the reward was taken leaves the money at money + 10,
            // so a reward pays only once.
            Quests.CollectReward(HashOf("quest_wood"));
            Assert.Equal(money + 10, GameScene.SharedLogic.Get<MoneyModule>().GetMoneyAmount());

            Program.Run("tap UI/QuestManagerUI/_closeButton");
            // The reward card comes up after the window closes. By 5.5 s it shows the quest name
            // and three reward slots: experience, 10 coins and a coconut.
            Program.Wait(5.5f);
            var screen = Program.Show();
            Assert.Contains("QuestNotification(Clone)/_questName text=\"Firewood\"", screen);
            Assert.Contains("Reward1/_icon image=exp_icon", screen);
            Assert.Contains("Reward2/_count text=\"10\"", screen);
            Assert.Contains("Reward3/_icon image=food_coconut_icon", screen);
        }

        [Fact]
        public void AQuestRewardCollectedOnTheMapShowsItsCardThereOnceTheWindowIsClosed()
        {
            Start();
            // Here the goal is met on the map without entering the island, and the reward is
            // collected from the window opened by the map HUD's quest button.
            GameScene.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Get, "res_wood", 3);
            Program.Run("tap " + MapHud + "Quest/_button");
            Program.Run("tap UI/QuestManagerUI/_content/QuestRow(Clone)[0]");
            // Even after eight seconds with the window open, no card is on screen. Closing the
            // window brings the card up within 4 s under the map HUD's notification root.
            Program.Wait(8f);
            Assert.DoesNotContain("QuestNotification(Clone)", Program.Show());

            Program.Run("tap UI/QuestManagerUI/_closeButton");
            Program.Wait(4f);
            Assert.Contains(MapHud + "Notifications/Quest/_root/QuestNotification(Clone)/_questName text=\"Firewood\"", Program.Show());
        }

        [Fact]
        public void AQuestCardClosedByTapLeavesTheNextCardShownForItsWholeTime()
        {
            // The tutorial is left unfinished, and both the wood and grass goals are met before
            // the window opens.
            Start(null, false);
            GameScene.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Get, "res_wood", 3);
            GameScene.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Get, "res_grass", 2);
            Program.Run("tap " + MapHud + "Quest/_button");
            Program.Run("tap UI/QuestManagerUI/_content/QuestRow(Clone)[0]");
            Program.Run("tap UI/QuestManagerUI/_closeButton");
            Program.Wait(1.25f);
            // The close tap lands 1.25 s after the window closes. The test then expects a Firewood
            // card to still be on screen 2.5 s after that tap.
            Program.Run("tap " + MapHud + "Notifications/Quest/_root/QuestNotification(Clone)/_btnClose");
            Program.Wait(2.5f);
            Assert.Contains(MapHud + "Notifications/Quest/_root/QuestNotification(Clone)/_questName text=\"Firewood\"", Program.Show());
        }

        private static int HashOf(string id)
        {
            // The tests pass this hash wherever a quest id is taken, including for quests that are
            // no longer in the active list.
            return SharedLogic.Extensions.HashHelper.ComputeHash(id);
        }

        [Fact]
        public void AQuestCountsOnlyWhatIsDoneAfterItIsTakenAndAnAutoRewardQuestCollectsItself()
        {
            // The forest travel is stored during setup, while quest_forest is not yet active, and
            // the assertion below confirms it is absent.
            Start(sl => sl.Get<StatisticModule>().StoreStatitic(ActionType.Travel, "region1_forest", 1));
            Assert.Null(Quest("quest_forest"));

            GameScene.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Get, "res_wood", 5);
            // Five wood are stored, but the first goal's progress reads 3, not 5.
            Assert.Equal(3, Quests.GetProgress(Quest("quest_wood"), 0));
            Quests.CheckQuestCompleted(Quest("quest_wood"));
            Quests.CollectReward(HashOf("quest_wood"));
            var forest = Quest("quest_forest");
            // The travel recorded before the quest was given does not count: progress stays 0, the
            // quest stays incomplete, and it becomes the tracked quest.
            Assert.Equal(0, Quests.GetProgress(forest, 0));
            Quests.CheckQuestCompleted(forest);
            Assert.False(Quests.GetQuestState(QuestModule.QuestParameterType.IsCompleted, forest.QuestId));
            Assert.Equal(forest, Quests.GetTrackedQuest());

            var money = GameScene.SharedLogic.Get<MoneyModule>().GetMoneyAmount();
            // Grass is collected by itself: once CheckQuestCompleted sees 2 grass, the quest
            // leaves the active list and 5 coins arrive with no CollectReward call.
            GameScene.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Get, "res_grass", 2);
            Quests.CheckQuestCompleted(Quest("quest_grass"));
            Assert.Null(Quest("quest_grass"));
            Assert.Equal(money + 5, GameScene.SharedLogic.Get<MoneyModule>().GetMoneyAmount());
        }

        [Fact]
        public void TheQuestPanelCollectsTheTrackedQuestOnlyOnceItIsCompleted()
        {
            Start();
            // While the tracked quest is incomplete, the quest panel's button opens the quest
            // window.
            Program.Run("tap " + MapHud + "QuestPanel/_button");
            Assert.True(SimpleUI.SimpleUI.Instance.Get<QuestManagerUI>().gameObject.activeSelf);
            Program.Run("tap UI/QuestManagerUI/_closeButton");

            GameScene.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Get, "res_wood", 3);
            Quests.CheckQuestCompleted(Quest("quest_wood"));
            // Once the quest is complete, the same button collects its reward and leaves the
            // window closed.
            Program.Run("tap " + MapHud + "QuestPanel/_button");
            Assert.False(SimpleUI.SimpleUI.Instance.Get<QuestManagerUI>().gameObject.activeSelf);
            Assert.True(Quests.GetQuestState(QuestModule.QuestParameterType.IsRewardTaken, HashOf("quest_wood")));
        }

        [Fact]
        public void TheMoneyViewFollowsTheCoinsAndOffersMoreOnlyAfterTheTutorial()
        {
            Start(tutorialDone: false);
            Assert.DoesNotContain("Money/_addMoney", Program.Show());

            Start();
            GameScene.SharedLogic.Get<MoneyModule>().AddMoney(12);
            // The command form of a wait gives the money view time to pick up the new amount. The
            // test then expects the shown count to equal the module's amount.
            Program.Run("wait 0.1");
            var screen = Program.Show();
            Assert.Contains("Money/_moneyCount text=\"" + GameScene.SharedLogic.Get<MoneyModule>().GetMoneyAmount() + "\"", screen);
            Assert.Contains("Money/_addMoney [button]", screen);
        }

        [Fact]
        public void PausingSchedulesTheRemindersThatApplyResumingCancelsThemAndACoolDownHoldsOne()
        {
            // Setup leaves wood in the inventory, spends 2 energy and takes today's daily reward
            // before the game starts.
            Start(sl =>
            {
                sl.Get<PlayerInventoryModule>().Add("res_wood", 2);
                sl.Get<EnergyModule>().SpendEnergy(2);
                sl.Get<DailyRewardsModule>().TakeReward();
            });
            Program.Run("pause");
            // At this first pause, only the reminder under id 1000, titled Daily gift, is
            // scheduled.
            Assert.Equal(new[] {1000}, AndroidNotificationCenter.Scheduled.Keys);
            Assert.Equal("Daily gift", AndroidNotificationCenter.Scheduled[1000].Title);
            Program.Run("resume");

            // The steps that follow chop the palm, open the map from the pop-up and start a trip
            // to the forest island.
            EnterAndChopThePalm();
            Program.Run("tap " + Hud + "OpenPopUp");
            Program.Run("tap UI/PopUp/ToMap");
            Program.Wait(0.1f);
            Program.Run("tap HUD/GlobalMapUI/_onMapUi/region1_forest_icon(Clone)");
            Program.Run("tap HUD/GlobalMapUI/StartTrip/_startTripButton");

            // After 60 s of the trip, a pause schedules four reminders. Fire times are checked as
            // ranges from now: energy full in 120 to 240 s, the raft's arrival in 100 to 125 s, id
            // 103 in 4 to 6 hours, and id 1000 in about a day.
            Program.Wait(60);
            var now = DateTime.Now;
            Program.Run("pause");
            var scheduled = AndroidNotificationCenter.Scheduled;
            Assert.Equal(new[] {100, 101, 103, 1000}, scheduled.Keys.OrderBy(id => id));
            Assert.Equal("Energy is full", scheduled[100].Title);
            Assert.InRange((scheduled[100].FireTime - now).TotalSeconds, 120, 240);
            Assert.Equal("Your raft has reached the island.", scheduled[101].Text);
            Assert.InRange((scheduled[101].FireTime - now).TotalSeconds, 100, 125);
            Assert.InRange((scheduled[103].FireTime - now).TotalHours, 4, 6);
            Assert.InRange((scheduled[1000].FireTime - now).TotalHours, 22.9, 26);

            // The EndTravel send time from the last pause is kept. A pause 2 s later leaves it
            // unchanged, so that reminder is not sent again within its cool-down.
            var sent = EventNotifications.Get(EventNotificationType.EndTravel).LastSendTime;
            Program.Wait(2);
            Program.Run("pause");
            Assert.Equal(sent, EventNotifications.Get(EventNotificationType.EndTravel).LastSendTime);

            // Resuming empties the schedule and clears EndTravel's sent flag.
            Program.Run("resume");
            Assert.Empty(AndroidNotificationCenter.Scheduled);
            Assert.False(EventNotifications.Get(EventNotificationType.EndTravel).IsSended);
        }

        [Fact]
        public void TheNoInternetDialogShowsItsTextsAndItsButtonsRunTheirActionAndCloseIt()
        {
            // The dialog prefab is built in code and registered under the path Show loads it from.
            // It is kept inactive, so only its clones appear on screen.
            var prefab = new GameObject("NoInternetDialog", typeof(RectTransform));
            prefab.SetActive(false);
            prefab.AddComponent<NoInternetDialog>();
            PlayerLoop.SetResource("UI/YesNoDialog/NoInternetDialog", prefab);
            var retried = 0;
            var cancelled = 0;

            NoInternetDialog.Show(() => retried++, () => cancelled++);
            var screen = Program.Show();
            Assert.Contains("NoInternetDialog(Clone)/_titleText text=\"No connection\"", screen);
            Assert.Contains("_yesText text=\"Retry\"", screen);
            Assert.Contains("_noText text=\"Cancel\"", screen);
            // Yes runs the retry action once, and 0.6 s later the dialog is gone.
            Program.Run("tap NoInternetDialog(Clone)/_yesButton");
            Assert.Equal(1, retried);
            Program.Wait(0.6f);
            Assert.DoesNotContain("NoInternetDialog(Clone)", Program.Show());

            NoInternetDialog.Show(() => retried++, () => cancelled++);
            // No runs the cancel action, which brings cancelled to 1.
            Program.Run("tap NoInternetDialog(Clone)/_noButton");

            Program.Wait(0.6f);
            // This dialog has only a retry action. Its close button is kept, and a second Show
            // then puts up a new dialog.
            NoInternetDialog.Show(() => retried++);
            var replacedClose = Program.Find("NoInternetDialog(Clone)/_closeButton");
            NoInternetDialog.Show(() => retried++);
            // Pressing the first dialog's close button leaves the newer dialog on screen.
            PlayerLoop.Press(replacedClose);
            Program.Wait(0.6f);
            Assert.Contains("NoInternetDialog(Clone)/_titleText", Program.Show());
            // The current close button closes the dialog without running retry, so both counts
            // stay at one.
            Program.Run("tap NoInternetDialog(Clone)/_closeButton");
            Program.Wait(0.6f);
            Assert.DoesNotContain("NoInternetDialog(Clone)", Program.Show());
            Assert.Equal(1, retried);
            Assert.Equal(1, cancelled);
            // The test created this prefab, so it destroys it when done.
            UnityEngine.Object.Destroy(prefab);
        }
    }
}
