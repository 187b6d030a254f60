/*
 * Opens the shop through the money view's add button, and buys by tapping a slot and confirming
 * with the yes button. A refused purchase shows a dialog titled with the reason. Paid purchases
 * are switched on with UM_InAppPurchaseManager.Client.SetTestPurchasesPaid, and ads with
 * Advertisement.Initialize. Each test switches them back in a finally block, so later tests start
 * with purchases unpaid and no ads. Money and shop counters are read straight from the modules of
 * the game last started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using Example;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Extensions;
using SharedLogic.SharedLogic.src.Core;
using UnityEngine.Advertisements;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The shop, opened from the money view: its gold tab, real-money offers through the billing
    /// stand-in, the ad offer through the ads stand-in, and the shop's counters kept in a save.
    /// </summary>
    [Collection(GameScene.Name)]
    public class ShopTests
    {
        private const string Shop = "UI/ShopManagerUI/";
        private const string Yes = "tap UI/YesNoDialog/_yesButton";

        private static long Money => GameScene.SharedLogic.Get<MoneyModule>().GetMoneyAmount();

        private static ShopModule ShopModule => GameScene.SharedLogic.Get<ShopModule>();

        /// <summary>
        /// First throws when no shop definition has this id, so a mistyped id fails the test at
        /// once.
        /// </summary>
        private static ShopResource Offer(string id)
        {
            return Definitions.GetAll<ShopResource>().First(x => x.id == id);
        }

        private static void OpenShop(Action<SharedLogic.Core.SharedLogicCore> setup = null)
        {
            GameScene.StartGameWith(setup);
            // The short wait lets the shop open before the tests read the dump.
            Program.Run("tap HUD/HUDView/Money/_addMoney");
            Program.Wait(0.1f);
        }

        private static void Buy(string slot)
        {
            // The yes tap confirms the purchase. The same tap also closes a failure dialog, which
            // the tests rely on below.
            Program.Run("tap " + Shop + slot);
            Program.Run(Yes);
        }

        [Fact]
        public void TheMoneyViewOpensTheShopOnTheGoldTabWithItsOffersNamesIconsAndPrices()
        {
            OpenShop();
            var screen = Program.Show();
            Assert.Contains("container/ShopSlot(Clone)/name text=\"Pouch of Coins\"", screen);
            Assert.Contains("container/ShopSlot(Clone)/costText text=\"0.99 USD\"", screen);
            Assert.Contains("container/ShopSlot(Clone)/icon image=shop_gold_small", screen);
            Assert.Contains("resContainer/ShopSlot(Clone)/name text=\"Free Coins\"", screen);
            Assert.Contains("resContainer/ShopSlot(Clone)/costText text=\"Watch ad\"", screen);
            Assert.Contains("Sale/_offerView/name text=\"Starter Pack\"", screen);
            Assert.Contains("Sale/_offerView/costText text=\"1.99 USD\"", screen);
            // The food tab's offer is hidden, and so is the pack that the starter offer replaces.
            Assert.DoesNotContain("Food Chest", screen);
            Assert.DoesNotContain("Chest of Coins", screen);
        }

        [Fact]
        public void ARealMoneyOfferIsGivenOnlyWhenPaidAndALimitedOneStopsAtItsLimit()
        {
            OpenShop();
            var money = Money;
            // With purchases unpaid, the purchase fails and the money is unchanged.
            Buy("container/ShopSlot(Clone)");
            Assert.Contains("_titleText text=\"Purchase failed\"", Program.Show());
            Assert.Equal(money, Money);

            UM_InAppPurchaseManager.Client.SetTestPurchasesPaid(true);
            try
            {
                // This first closes the failure dialog that is still open.
                Program.Run(Yes);
                Buy("container/ShopSlot(Clone)");
                // The pouch pays 100 coins. A counter of −1 marks an offer with no purchase limit.
                Assert.Equal(money + 100, Money);
                Assert.Equal(-1, ShopModule.BuyCounterLeft(Offer("ShopGoldSmall")));

                // The starter pack adds 600 coins (700 − 100) and an axe in mail storage flagged
                // IsFromShop. After its single allowed purchase, it reads Sold out.
                Buy("Sale/_offerView");
                Assert.Equal(money + 700, Money);
                Assert.Equal(1, GameScene.SharedLogic.Get<MailStorageModule>().GetItemCountByID("tool_axe"));
                Assert.True(GameScene.SharedLogic.Get<MailStorageModule>().GetAllItems().Last().IsFromShop);
                Program.Wait(0.1f);
                Assert.Contains("Sale/_offerView/costText text=\"Sold out\"", Program.Show());

                // Tapping the sold-out offer brings up Not available and pays nothing.
                Program.Run("tap " + Shop + "Sale/_offerView");
                Assert.Contains("_titleText text=\"Not available\"", Program.Show());
                Program.Run(Yes);
                Assert.Equal(money + 700, Money);
            }
            finally
            {
                UM_InAppPurchaseManager.Client.SetTestPurchasesPaid(false);
            }
        }

        [Fact]
        public void AnAdOfferGivesItsDropOnlyForAWatchedAdAndThenCoolsDown()
        {
            OpenShop();
            var money = Money;
            // Before ads are initialised, the ad offer brings up No ad and pays nothing.
            Buy("resContainer/ShopSlot(Clone)");
            Assert.Contains("_titleText text=\"No ad\"", Program.Show());
            Program.Run(Yes);
            Assert.Equal(money, Money);

            Advertisement.Initialize("test", true);
            try
            {
                Buy("resContainer/ShopSlot(Clone)");
                // A watched ad pays 20 coins. Ten seconds later, the slot's cost text counts down
                // from under an hour (00:59:).
                Assert.Equal(money + 20, Money);
                Program.Wait(10f);
                Assert.Contains("resContainer/ShopSlot(Clone)/costText text=\"00:59:", Program.Show());
                // During the cool-down, a tap brings up Not available and pays nothing.
                Program.Run("tap " + Shop + "resContainer/ShopSlot(Clone)");
                Assert.Contains("_titleText text=\"Not available\"", Program.Show());
                Assert.Equal(money + 20, Money);
            }
            finally
            {
                Advertisement.Initialize("test", false);
            }
        }

        [Fact]
        public void ASaveFromBeforeNewOffersGetsTheirCountersAndACoolDownGoesOnCountingDown()
        {
            // The injected save holds a counter only for the ad-gold offer: bought once, with its
            // refresh started 1000 * 1000 timestamp units earlier. Offers missing from the save
            // still get their own counters.
            OpenShop(sl => ((ISharedModule) sl.Get<ShopModule>()).SetSerializedState(Serializer.Serialize(
                new AllShopElements {AllElements = new List<ShopElement>
                {
                    new ShopElement {Id = HashHelper.ComputeHash("ShopAdGold"), PurchaseTimes = 1, StartRefresh = SharedTime.GetTimestamp(true) - 1000 * 1000}
                }})));
            Assert.Equal(1, ShopModule.BuyCounterLeft(Offer("ShopStarterPack")));
            Assert.True(ShopModule.IsAvailable(Offer("ShopGoldBig")));
            // The 2600 s asserted here fits a one-hour cool-down with a millisecond timestamp:
            // 3600 − 1,000,000 / 1000 = 2600.
            Assert.InRange(ShopModule.GetTimeLeft(Offer("ShopAdGold")), 2599, 2600);
            // 100 s of waiting take 100 s off the time left, and the offer stays unavailable.
            Program.Wait(100f);
            Assert.InRange(ShopModule.GetTimeLeft(Offer("ShopAdGold")), 2499, 2500);
            Assert.False(ShopModule.IsAvailable(Offer("ShopAdGold")));
        }
    }
}
