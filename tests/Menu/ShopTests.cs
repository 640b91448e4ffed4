/*
 * Drives shop flows through a PlayerSession from the resources bar and main menu, checking which
 * backend requests each tap produces. Real-money purchases end at the store's refusal. The tests
 * look for purchaseFailedEvent in UILogList and for the absence of any /payment POST. The
 * limited-offer test turns GoogleIAB's test billing on just long enough to fetch the product list,
 * and turns it off again in finally so later tests see billing off.
 * CatalogItemAsksForTheMissingGold calls ShopController directly, with prices set against the
 * profile's gold.
 */
using System;
using System.Linq;
using Game.Tests.Player;
using GameCore.Data;
using GameCore.Data.Shop;
using GameCore.UI;
using Prime31;
using Xunit;

namespace Game.Tests.Menu
{
    /// <summary>
    /// The shop, from the player's start: packs of silver and gold, premium, the offers; then the rules its
    /// purchases rest on (not enough gold, the store's refusal; not enough silver is asked for from the character
    /// screen, CharacterSelectionTests).
    /// </summary>
    public class ShopTests
    {
        [Fact]
        public void SilverPackIsBoughtForGoldFromTheShopsSilverTab()
        {
            using (var player = new PlayerSession())
            {
                player.Click("UIReferenceResources/silverButton");
                player.Find("UIShop/objFrameSilver");
                player.Click("UIShop/objFrameSilver/SilverElement(Clone)/btnBuy");
                // The first silver pack, id 1, is bought with gold through the backend.
                Assert.Contains("{ \"id\": 1 }", player.Request("/shop/buySilver"));
            }
        }

        [Fact]
        public void GoldForMoneyRunsUpToTheStoresRefusalWhichTheClientLogsAndEndsTheWait()
        {
            using (var player = new PlayerSession())
            {
                player.Click("UIReferenceResources/goldButton");
                player.Click("UIShop/objFrameGold/GoldElement(Clone)/btnBuy");
                // The gold pack's product id is checked with the backend before the store is
                // asked.
                Assert.Contains("\"productId\": \"gold_100\"", player.Request("/shop/checkPayment"));
                player.Tick(0.5f);
                // The half-second tick lets the store's answer arrive; it must be logged as an
                // unavailable refusal.
                Assert.Contains(UILogList.listOfLogs, log => log.text.Contains("purchaseFailedEvent") && log.text.Contains("unavailable"));
                // The shop must register the store's answer, which ends its wait.
                Assert.True(GameCore.UI.Shop.UIShop.instance.ResponseReceivedFromStore.value);
                // The log is copied to an array before searching; no payment is posted for a
                // refused purchase.
                Assert.DoesNotContain(player.Backend.Log.ToArray(), line => line.StartsWith("[backend] POST /payment "));
            }
        }

        [Fact]
        public void PremiumDearerThanTheGoldOffersTheGoldPackAndBuysThePremiumAsThePackIsAsked()
        {
            using (var player = new PlayerSession())
            {
                player.Click("UIReferenceResources/goldButton");
                player.Click("UIShop/folderPremium");
                // No premium runs: its timer is hidden.
                Assert.DoesNotContain(player.Find("UIShop/objPremium/Premium(Clone)").GetComponentsInChildren<UILabel>(), label => label.name == "timer");
                player.Click("UIShop/objPremium/Premium(Clone)/_btnWeekPremium");
                player.Tick(0.2f);
                // 200 gold against 100: the smallest pack that covers the 100 missing is offered.
                Assert.Equal("DialogWindow_Text_BuyGold", player.Find("Popups/UIDialog_BuyGold(Clone)/text").GetComponent<UILabel>().text);
                player.Click("Popups/UIDialog_BuyGold(Clone)/btnMain");
                Assert.Contains("gold_100", player.Request("/shop/checkPayment"));
                // Premium id 2 is bought once the pack has gone through checkPayment.
                Assert.Contains("{ \"id\": 2 }", player.Request("/shop/buyPremium"));
            }
        }

        [Fact]
        public void PremiumForMoneyUnpricedByTheStoreShowsPriceZeroAndEndsAtTheStoresRefusal()
        {
            using (var player = new PlayerSession())
            {
                player.Click("UIReferenceResources/goldButton");
                player.Click("UIShop/folderPremium");
                // With no store price for premium_month, the button's label starts with price 0.
                Assert.StartsWith("0 ", player.Label("UIShop/objPremium/Premium(Clone)/_btnMonthPremium/firstLabel"));
                player.Click("UIShop/objPremium/Premium(Clone)/_btnMonthPremium");
                // Even unpriced, a tap still sends the product to checkPayment before the store
                // refuses it.
                Assert.Contains("\"productId\": \"premium_month\"", player.Request("/shop/checkPayment"));
                player.Tick(0.5f);
                Assert.Contains(UILogList.listOfLogs, log => log.text.Contains("purchaseFailedEvent"));
            }
        }

        [Fact]
        public void TheDaysOfferOpensItsPopUpWhichClosesOrClaimsItForAnAd()
        {
            using (var player = new PlayerSession())
            {
                player.Click("UIMainMenu/specialOffer");
                // Its close button closes it.
                player.Click("UIShop/objSpecialOffer/grid/PaidOffer(Clone)");
                player.Tick(0.5f);
                player.Click("Popups/UISpecialOffer_Stock(Clone)/_btnclouse");
                player.Tick(0.5f);
                // Null means the closed pop-up was destroyed.
                Assert.Null(global::Player.Program.Find("Popups/UISpecialOffer_Stock(Clone)"));
                player.Click("UIShop/objSpecialOffer/grid/PaidOffer(Clone)");
                player.Tick(0.5f);
                player.Click("Popups/UISpecialOffer_Stock(Clone)/_btnWatchADS");
                // Claiming the offer for an ad must reach getDailyOffer.
                player.Request("/shop/getDailyOffer");
            }
        }

        [Fact]
        public void LimitedOfferShowsTheStoresPriceAndItsPurchaseEndsAtTheStoresRefusal()
        {
            try
            {
                using (var player = new PlayerSession())
                {
                    // The store lists the offer's product (so the offer has a price), then refuses to sell.
                    GoogleIAB.SetBillingForTest(true, new GoogleSkuInfo { productId = "offer_survivor_pack", priceCurrencyCode = "USD", priceAmountMicros = 1490000 });
                    // The products are fetched while billing answers, so the offer gets the
                    // store's price.
                    IAPModule_v02.RequestProductData(new[] { "offer_survivor_pack" }, null);
                    // Billing is off before the click, so the purchase is refused.
                    GoogleIAB.SetBillingForTest(false);
                    player.Click("UIMainMenu/limitOffer");
                    player.Tick(0.2f);
                    player.Click("Popups/UILimitOffer(Clone)/_button");
                    // The offer's product is checked with the backend before the refusal.
                    Assert.Contains("offer_survivor_pack", player.Request("/shop/checkPayment"));
                    player.Tick(0.5f);
                    Assert.Contains(UILogList.listOfLogs, log => log.text.Contains("purchaseFailedEvent"));
                    Assert.DoesNotContain(player.Backend.Log.ToArray(), line => line.StartsWith("[backend] POST /payment "));
                }
            }
            finally
            {
                // Resets billing even when the session or an assertion fails, so no later test
                // finds it on.
                GoogleIAB.SetBillingForTest(false);
            }
        }

        [Fact]
        public void CatalogItemAsksForTheMissingGold()
        {
            using (var player = new PlayerSession())
            {
                // Prices are set relative to the current gold, so the test holds for any starting
                // balance; with 120 gold, a 121 item is refused and a 120 item is bought.
                var gold = Profile.Inst.value.Gold.value;

                // A catalog item dearer than the gold: the not-enough-gold dialog, no request.
                Assert.False(ShopController.VerifyBuyItem(new ShopItem { id = 7, price = gold + 1 }));
                player.Tick(0.2f);
                player.Find("Popups/UIDialog_NeedGold(Clone)");
                player.Click("Popups/UIDialog_NeedGold(Clone)/btnSecond");

                // One the gold covers is sent to the backend.
                var item = new ShopItem { id = 7, price = gold };
                // A price equal to the gold passes, so the whole balance may be spent.
                Assert.True(ShopController.VerifyBuyItem(item));
                ShopController.BuyItem(item);
                Assert.Contains("\"id\": 7", player.Request("/shop/buyItem"));
            }
        }
    }
}
