using Game.Tests.Player;
using GameCore.Common;
using GameCore.Data;
using Xunit;

namespace Game.Tests.Menu
{
    /// <summary>
    /// Rewarded ads: the shop's free offer is claimed for an ad; the reward is claimed from the backend once the
    /// ad has finished.
    /// </summary>
    public class AdsTests
    {
        [Fact]
        public void FreeOfferIsClaimedFromTheBackendOnceItsAdHasFinished()
        {
            using (var player = new PlayerSession())
            {
                player.Click("UIMainMenu/specialOffer");
                player.Click("UIShop/objSpecialOffer/grid/PaidOffer(Clone)/_btnADS");
                player.Request("/shop/getDailyOffer");
                player.Tick(1f);
                // The offer's rewards rise from it: its silver and its items.
                Assert.Equal("200", player.Find("UIShop/objSpecialOffer/numericAnimations/numeric(Clone)/NumericAnimation").GetComponent<UILabel>().text);
            }
        }

        [Fact]
        public void TheDailyBonusIsReadyFromTheStartAndClaimedForAnAd()
        {
            using (var player = new PlayerSession())
            {
                // The backend's data has the day's bonus ready: its ad to watch, no timer.
                player.Click("UIMainMenu/specialOffer");
                Assert.False(global::Player.Program.Find("UIShop/objSpecialOffer/grid/DailyOffer(Clone)/_timer").activeInHierarchy);
                player.Click("UIShop/objSpecialOffer/grid/DailyOffer(Clone)/_btnADS");
                player.Request("/shop/getDailyOffer");
            }
        }

        [Fact]
        public void TheRewardWaitsForTheAdToFinishUnlessAdsAreOff()
        {
            using (var player = new PlayerSession())
            {
                var rewarded = 0;
                AdsController.Show(AdsPlacement.DailyBonus, finish_action: () => rewarded++);
                Assert.Equal(0, rewarded);
                player.Tick(0.2f);
                Assert.Equal(1, rewarded);

                ActionManager.Instance.ADSEnabled = false;
                AdsController.Show(AdsPlacement.DailyBonus, finish_action: () => rewarded++);
                Assert.Equal(2, rewarded);
            }
        }
    }
}
