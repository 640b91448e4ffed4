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
                // The daily bonus waits out its time (a day in the backend's data): its timer, no ad to watch.
                player.Find("UIShop/objSpecialOffer/grid/DailyOffer(Clone)/_timer");
                Assert.False(global::Player.Program.Find("UIShop/objSpecialOffer/grid/DailyOffer(Clone)/_btnADS").activeInHierarchy);
                player.Click("UIShop/objSpecialOffer/grid/PaidOffer(Clone)/_btnADS");
                player.Request("/shop/getDailyOffer");
                player.Tick(1f);
                // The offer's rewards rise from it: its silver and its items.
                Assert.Equal("200", player.Find("UIShop/objSpecialOffer/numericAnimations/numeric(Clone)/NumericAnimation").GetComponent<UILabel>().text);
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
