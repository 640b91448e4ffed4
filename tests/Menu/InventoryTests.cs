using Game.Tests.Player;
using GameCore.Data;
using GameCore.UI.CharacterSelection;
using Xunit;

namespace Game.Tests.Menu
{
    /// <summary>
    /// The items tab of the character screen: the role's inventory and the character's equipment slots, whose
    /// drops change the profile at once and send the change.
    /// </summary>
    public class InventoryTests
    {
        const string Cells = "UICharacterSelection/Inventory/InventoryElement_";
        const string Anchors = "UICharacterSelection/ItemAnchors/ItemAnchor_";

        [Fact]
        public void DroppingAnItemMovesItInTheInventoryOrEquipsIt()
        {
            using (var player = CharacterScreen.Boot())
            {
                player.Click("UIMainMenu/playSurvivorButton");
                var profile = (Profile) Profile.Inst.value;
                var toolBox = profile.InventorySurvivor.Get(1).Object.value;
                Assert.Equal("2", player.Label(Cells + "0/ItemElement(Clone)/CounterLabel"));

                var log = CharacterScreen.Logged(() =>
                {
                    player.Drag(Cells + "0", Cells + "2");
                    Assert.Same(toolBox, profile.InventorySurvivor.Get(3).Object.value);
                    Assert.Null(profile.InventorySurvivor.Get(1).Object.value);
                    Assert.Equal("2", player.Label(Cells + "2/ItemElement(Clone)/CounterLabel"));
                    Assert.True(profile.UIBlocked.value);
                    Assert.Contains("\"slotBegin\": 1, \"slotEnd\": 3", player.Request("/user/moveItem"));
                    Assert.True(PlayerSession.RunUntil(() => !profile.HasUnfinishedTransactions, 5f));
                    Assert.False(profile.UIBlocked.value);

                    player.Drag(Cells + "1", Anchors + "1");
                    Assert.Equal(4, profile.Characters.Get(1).Inventory.Get(2).Object.value.Id);
                    Assert.Contains("\"char\": 1, \"slot\": 2, \"item\": 4", player.Request("/user/setItem"));
                });
                Assert.Contains("Move Item Success", log);
                CharacterScreen.NoExceptions(log);
            }
        }
    }
}
