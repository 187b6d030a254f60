/*
 * Checks player-facing modules of a freshly created shared-logic core: stats, item use,
 * experience, mail, the starter gift, trades and statistics. Each test calls module methods
 * directly and reads back amounts, events from the core's event manager and recorded analytics
 * events. xUnit's new instance per test keeps each test's state apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Modules;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using Xunit;

namespace Game.Tests
{
    public class PlayerTests
    {
        private const int Inv = PlayerInventoryModule.PlayerInventoryId;
        private readonly SharedLogicCore _sl = ConcreteSLCreater.CreateNewSharedLogic();
        private PlayerStatsModule Stats => _sl.Get<PlayerStatsModule>();
        private MailStorageModule Mail => _sl.Get<MailStorageModule>();

        [Fact]
        public void EatingAndDrinkingChangeHungerAndThirst()
        {
            Stats.AddHunger(-40);
            Stats.AddThirst(-90);
            var inventory = _sl.Get<PlayerInventoryModule>();
            inventory.Add("food_coconut", 2);
            inventory.Add("food_water", 1);

            // Using the item consumes one coconut and changes both hunger and thirst; the water
            // then adds 30 thirst, from 20 to 50, and leaves an empty flask in the inventory.
            _sl.Get<ItemsUsingModule>().UseItem(Inv, inventory.GetIndexOf("food_coconut"));
            Assert.Equal(75, Stats.GetHunger());
            Assert.Equal(20, Stats.GetThirst());
            _sl.Get<ItemsUsingModule>().UseItem(Inv, inventory.GetIndexOf("food_water"));
            Assert.Equal(50, Stats.GetThirst());
            Assert.Equal(1, inventory.Count("food_coconut"));
            Assert.Equal(0, inventory.Count("food_water"));
            Assert.Equal(1, inventory.Count("res_empty_flask"));
            Assert.Equal(1, _sl.Get<StatisticModule>().GetStatisticCount(ActionType.Use, "food_water"));
        }

        [Fact]
        public void ItemsThatCannotBeUsedAreRefused()
        {
            var inventory = _sl.Get<PlayerInventoryModule>();
            inventory.Add("res_wood", 1);
            Assert.False(_sl.Get<ItemsUsingModule>().CanUse("res_wood"));
            Assert.False(_sl.Get<ItemsUsingModule>().CanUse("no_such_item"));
            Assert.True(_sl.Get<ItemsUsingModule>().CanUse("amulet"));
            // Slot 0 holds the wood; UseItem on it throws rather than doing nothing, and the wood
            // is kept.
            Assert.Throws<NotImplementedException>(() => _sl.Get<ItemsUsingModule>().UseItem(Inv, 0));
            Assert.Equal(1, inventory.Count("res_wood"));
        }

        [Fact]
        public void CoinsMarksAndLootboxesAreUsedIntoTheirModules()
        {
            var inventory = _sl.Get<PlayerInventoryModule>();
            inventory.Add("coins", 2);
            inventory.Add("blackMark", 1);
            inventory.Add("lootbox_wood", 1);
            // Slots 0, 1 and 2 hold the coins, the mark and the lootbox in the order added; each
            // use consumes one unit and credits the matching module, with the lootbox going to
            // mail and one coin left.
            _sl.Get<ItemsUsingModule>().UseItem(Inv, 0);
            _sl.Get<ItemsUsingModule>().UseItem(Inv, 1);
            _sl.Get<ItemsUsingModule>().UseItem(Inv, 2);
            Assert.Equal(31, _sl.Get<MoneyModule>().GetMoneyAmount());
            Assert.Equal(2, _sl.Get<BlackMarkModule>().GetMarksAmount());
            Assert.Equal(1, Mail.GetItemCountByID("lootbox_wood"));
            Assert.Equal(1, inventory.Count("coins"));
            Assert.Equal(0, inventory.Count("lootbox_wood"));
        }

        [Fact]
        public void StarvingDehydrationDamageDeathAndName()
        {
            var starved = 0;
            _sl.EventManager.SubscribeTo<PlayerStatsStarvedEvent>(e => starved++);
            Stats.AddHunger(-150);
            Stats.AddThirst(-100);
            Assert.True(Stats.IsStarved());
            Assert.True(Stats.IsDehydrated());
            Assert.Equal(0, Stats.GetHunger());
            // The starved event fires on each drop while hunger is at 0, not only on reaching it:
            // the first drop and this extra one make 2.
            Stats.AddHunger(-1);
            Assert.Equal(2, starved);

            // Ordinary damage reports no death even at 500 and leaves health at 20.
            Assert.False(Stats.ProceedDamage(500));
            Assert.Equal(20, Stats.GetHealth());

            Stats.ChangeName("Robinson");
            Assert.Equal("Robinson", Stats.GetName());
            var died = 0;
            _sl.EventManager.SubscribeTo<PlayerStatsDieEvent>(e => died++);
            // Crystal damage can kill: 19 leaves 1 of the 20, and 5 more kills, firing the die
            // event once and resetting health and hunger to 100 and the name to User.
            Assert.False(Stats.ProceedCrystalDamage(19));
            Assert.True(Stats.ProceedCrystalDamage(5));
            Assert.Equal(1, died);
            Assert.Equal(100, Stats.GetHealth());
            Assert.Equal(100, Stats.GetHunger());
            Assert.Equal("User", Stats.GetName());
        }

        [Fact]
        public void ExperienceLevelsUpGivingSkillPointsAndStopsAtTheTop()
        {
            var experience = _sl.Get<ExperienceModule>();
            var levelUps = 0;
            _sl.EventManager.SubscribeTo<LevelUpEvent>(e => levelUps++);
            Assert.Equal(1, experience.GetLvl());
            // Level 1 needs 100 experience; 120 crosses it once, giving one level-up event and one
            // skill point and restoring hunger to 100.
            Assert.Equal(100, experience.ExpToNextLvl());

            Stats.AddHunger(-30);
            experience.AddExp(120);
            Assert.Equal(2, experience.GetLvl());
            Assert.Equal(1, levelUps);
            Assert.Equal(1u, _sl.Get<SkillpointsModule>().GetPoints());
            Assert.Equal(100, Stats.GetHunger());

            // 400 more brings the total to 520 and two further levels, up to 4, the top, with a
            // level-up event and a skill point for each; experience added after that is not
            // counted.
            experience.AddXPByReason(400);
            Assert.Equal(4, experience.GetLvl());
            Assert.Equal(3, levelUps);
            Assert.Equal(3u, _sl.Get<SkillpointsModule>().GetPoints());
            Assert.True(experience.IsMaxLvl());
            experience.AddExp(100);
            Assert.Equal(520, experience.GetXP());
            Assert.True(experience.GetLastTimestamp() > 0);
        }

        [Fact]
        public void MailCreditsMoneyMergesLootboxesAndDropsExpiredEntries()
        {
            Mail.AddItem("coins", 15, "test");
            Mail.AddItem("blackMark", 2, "test");
            // Coins and black marks sent to mail are credited straight to their modules and never
            // held as mail items.
            Assert.Equal(45, _sl.Get<MoneyModule>().GetMoneyAmount());
            Assert.Equal(3, _sl.Get<BlackMarkModule>().GetMarksAmount());
            Assert.Equal(0, Mail.GetItemCountByID("coins"));

            // With the last flag true, a second lootbox of the same id merges into the existing
            // entry, giving one entry with count 3.
            Mail.AddLootbox("lootbox_wood", 1, "test", true);
            Mail.AddLootbox("lootbox_wood", 2, "test", true);
            Assert.Single(Mail.GetAllItems(), m => m.ItemId == "lootbox_wood");
            Assert.Equal(3, Mail.GetItemCountByID("lootbox_wood"));

            // An entry added with 0 as the last argument is dropped by CheckAllItems, while one
            // added with -1 reports -1 time left and is kept.
            Mail.AddItem("food_water", 1, "test", false, 0);
            Mail.AddItem("amulet", 1, "shop", false, -1);
            Mail.AddItem("res_wood", 1, "test", false, 0);
            Assert.Equal(-1, Mail.GetTimeLeft(Mail.GetAllItems().Last(m => m.ItemId == "amulet")));
            Mail.CheckAllItems();
            Assert.Equal(0, Mail.GetItemCountByID("food_water"));
            Assert.Equal(1, Mail.GetItemCountByID("amulet"));
            // The starter 10 wood stay; only the added unit, given 0, is dropped.
            Assert.Equal(10, Mail.GetItemCountByID("res_wood"));

            Mail.RemoveItem("res_wood", 4);
            Assert.Equal(6, Mail.GetItemCountByID("res_wood"));
            // Removing 9 when 6 are held empties the entry instead of throwing, unlike the
            // inventory's Remove.
            Mail.RemoveItem("res_wood", 9);
            Assert.Equal(0, Mail.GetItemCountByID("res_wood"));
            Assert.Contains(DevToDev.Analytics.SentEvents, e => e.Contains("itemId=amulet") && e.Contains("source=shop"));
        }

        [Fact]
        public void StarterGiftGoesIntoMailOnceAndNeverExpires()
        {
            var pro = _sl.Get<ProVersionModule>();
            // The gift is granted only on the first call, which returns true; all of its entries
            // are marked as from the shop, unlike the starter wood and grass.
            Assert.True(pro.GetStartGift());
            Assert.False(pro.GetStartGift());
            Assert.Equal(1, Mail.GetItemCountByID("tool_axe"));
            Assert.Equal(3, Mail.GetItemCountByID("food_water"));
            Assert.Equal(5, Mail.GetItemCountByID("food_coconut"));
            Assert.All(Mail.GetAllItems().Where(m => m.ItemId != "res_wood" && m.ItemId != "res_grass"),
                m => Assert.True(m.IsFromShop));
        }

        [Fact]
        public void TradeTakesItemsFromMailAndInventoryThenCompletes()
        {
            var trades = _sl.Get<ItemsTradeModule>();
            var completed = new List<int>();
            _sl.EventManager.SubscribeTo<ItemsTradeCompleteEvent>(e => completed.Add(e.IndxOfTrade));
            // Registering the amulet trade returns id 1, and its info lists two requirements.
            var trade = trades.RegisterTrade("drop_trade_amulet");
            Assert.Equal(1, trade);
            Assert.Equal(2, trades.GetInfo(trade).Count);

            Mail.AddItem("amulet", 5, "test");
            // Auto-adding from mail takes 2 amulets, leaving 3; with the wood still missing, the
            // trade cannot complete.
            trades.AutoAddItemsFromMailStorage(trade);
            Assert.Equal(3, Mail.GetItemCountByID("amulet"));
            Assert.False(trades.CompleteTrade(trade));

            var inventory = _sl.Get<PlayerInventoryModule>();
            inventory.Add("res_wood", 2);
            trades.AddItemsFromPlayerInvetory(trade, 0);
            Assert.False(trades.IsCompleted(trade));
            inventory.Add("res_wood", 4);
            // The 2 wood from slot 0 went in first; after 4 more land in slot 0, only 1 more is
            // taken, leaving 3, so the trade needed 3 wood.
            trades.AddItemsFromPlayerInvetory(trade, 0);
            Assert.Equal(3, inventory.Count("res_wood"));

            Assert.True(trades.CompleteTrade(trade));
            Assert.Equal(new[] {trade}, completed);
            // A completed trade is removed, and its id is handed out again by the next
            // registration.
            Assert.False(trades.Exist(trade));
            Assert.Equal(1, trades.RegisterTrade("drop_trade_amulet"));
        }

        [Fact]
        public void StatisticsAddUpAndSurviveSaveAndLoad()
        {
            var statistic = _sl.Get<StatisticModule>();
            statistic.StoreStatitic(ActionType.Kill, "crab", 2);
            // Stored counts for the same action and id add up, 2 and 3 making 5, while another
            // action for that id stays 0.
            statistic.StoreStatitic(ActionType.Kill, "crab", 3);
            Assert.Equal(5, statistic.GetStatisticCount(ActionType.Kill, "crab"));
            Assert.Equal(0, statistic.GetStatisticCount(ActionType.Craft, "crab"));

            _sl.UpdateSerializedState();
            var loaded = ConcreteSLCreater.CreateNewSharedLogic(Serializer.Serialize(_sl.SerializedState));
            Assert.Equal(5, loaded.Get<StatisticModule>().GetStatisticCount(ActionType.Kill, "crab"));
        }
    }
}
