using Game.Tests.Player;
using GameCore.Common;
using GameCore.Data;
using GameCore.Data.ProfileModel;
using GameCore.Net.Rest;
using GameCore.UI.Common;
using GameCore.UI.Shop;
using Xunit;

namespace Game.Tests.Menu
{
    /// <summary>
    /// The workshop: putting a recipe on a workbench, unlocking an item or a workbench,
    /// collecting what a workbench made, moving it to another workbench, making an item for an ad; then the
    /// rules of a workbench's production.
    /// </summary>
    public class WorkshopTests
    {
        const string Bench = "UIWorkShop/parentWorkbench/Slot_0/";

        [Fact]
        public void WorkshopUnlocksCollectsAndMakesForAnAd()
        {
            using (var player = MenuData.Start())
            {
                // The maniac's three recipes, then the survivor's seven (the list grows from its hidden template).
                player.Click("UIMainMenu/workshopManiacButton");
                Assert.Equal("Item_title_101", player.Label("UIWorkShop/parentRecipe/Item_0/name"));
                player.Click("UIWorkShop/btnClouseMan");
                player.Click("UIMainMenu/workshopSurvivorButton");
                Assert.Equal("Item_title_6", player.Label("UIWorkShop/parentRecipe/Item_6/name"));
                // A finger drags the second recipe (toolboxes; the bandages are in research) onto the free second workbench.
                Assert.True(NGUIHost.Drag(player.Find("UIWorkShop/parentRecipe/Item_1/dragndropObj"), player.Find("UIWorkShop/parentWorkbench/Slot_1")));
                Assert.Contains("{ \"workbenchId\": 2, \"itemId\": 3 }", player.Request("/user/workbench/buildItem"));

                // A locked workbench opens the unlock pop-up.
                player.Click("UIWorkShop/parentWorkbench/Slot_3/btnIcon");
                player.Tick(0.5f);
                player.Click("Popups/UIUnlockPopup(Clone)/BuySlotBtn");
                player.Request("/user/workbench/unlockWorkbench");

                // The backend's data has bandages (5 min, weight 1) on the first workbench for long: it holds its six.
                MenuData.Settle(player);
                Assert.Equal("6", player.Label(Bench + "count"));
                lock (player.Backend.Log)
                    Assert.DoesNotContain(player.Backend.Log, line => line.Contains("/user/workbench/collectAllItem"));
                player.Click("UIWorkShop/btnTakeToWarehouse");
                player.Request("/user/workbench/collectAllItem");
                MenuData.Settle(player);
                player.Click(Bench + "btnIcon");
                Assert.Contains("{ \"workbenchId\": 1 }", player.Request("/user/workbench/collectItem"));

                // Two workbenches: a finger drags the first one's bandages onto the second.
                MenuData.Settle(player);
                Assert.True(NGUIHost.Drag(player.Find(Bench + "dragndropObj"), player.Find("UIWorkShop/parentWorkbench/Slot_1")));
                Assert.Contains("{ \"from\": 1, \"to\": 2 }", player.Request("/user/workbench/moveItem"));

                // The third workbench began its energy drinks a minute ago: nothing made yet, so it offers to make the
                // item for an ad.
                // A quick finger taps the pop-up in the frame after the one that opened it: its Start runs first.
                MenuData.Settle(player);
                NGUIHost.Click(player.Find("UIWorkShop/parentWorkbench/Slot_2/btnIcon"));
                Assert.True(PlayerSession.RunUntil(() => global::Player.Program.Find("Popups/UISpeedItemUp(Clone)") != null, 1f));
                player.Click("Popups/UISpeedItemUp(Clone)/btnWatchADS");
                Assert.Contains("{ \"workbenchId\": 3 }", player.Request("/user/workbench/buildItemForAds"));

                // A locked item unlocks for gold from its info pop-up.
                player.Click("UIWorkShop/parentRecipe/Item_3/btnOpenInfo");
                player.Tick(0.5f);
                player.Click("Popups/UIWorkShop_ItemInfo(Clone)/btnUnlockForGold");
                Assert.Contains("{ \"id\": 2, \"forGold\": true }", player.Request("/user/unlockItem"));
            }
        }

        [Fact]
        public void TheManiacWorkshopsTileDoesNotFollowTheSurvivorWorkbenchItShowedBefore()
        {
            using (var player = MenuData.Start())
            {
                player.Click("UIMainMenu/workshopSurvivorButton");
                player.Click("UIWorkShop/btnClouseSur");
                player.Click("UIMainMenu/workshopManiacButton");
                var icon = global::Player.Program.Find("UIWorkShop/parentWorkbench/Slot_1/icon").GetComponent<UI2DSprite>();

                MenuData.Answer(user => user.SurvivorWorkbenches[2] = new StateWorkbench { SpeedLevel = 1, WeightLevel = 1, ItemId = 3, StartTime = MenuData.Now() });
                player.Tick(0.1f);

                Assert.NotEqual("ToolBox", icon.sprite2D?.name);
            }
        }

        [Fact]
        public void AWorkbenchMakesAnItemEachCreationTimeScaledBySpeed_UpToWhatItsWeightHolds()
        {
            using (new MenuRules())
            {
                TimerInstance.Inst.SetServerTime(1000);
                var bench = new Workbench(1, new StateWorkbench { ItemId = 3, SpeedLevel = 2, WeightLevel = 1, StartTime = 0 });

                // A toolbox: 8 minutes at 125% speed is 384 s; at weight 2, a bench that holds 6 keeps three.
                Assert.Equal(384, bench.CreateTime.value);
                Assert.Equal(3, bench.MaxCount.value);
                Assert.Equal(2, bench.ItemsCount.value);
                Assert.Equal(384 - 1000 % 384, bench.TimeLeft.value);
                Assert.True(bench.IsProducingItem.value);

                TimerInstance.Inst.SetServerTime(5000);

                Assert.Equal(3, bench.ItemsCount.value);
                Assert.True(bench.AtMaxCapacity.value);
                Assert.False(bench.IsProducingItem.value);
            }
        }
    }
}
