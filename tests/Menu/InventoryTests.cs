using System.Linq;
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

        static string[] SetItems(PlayerSession player)
        {
            lock (player.Backend.Log)
                return player.Backend.Log.Where(line => line.StartsWith("[backend] POST /user/setItem ")).ToArray();
        }

        /// <summary>
        /// A move is made at once and blocks the screen until its answer; a failed answer swaps it back, and
        /// first the moves made after it, newest first, as they were made on top of it.
        /// </summary>
        [Fact]
        public void AFailedMoveRollsBackItselfAndTheMovesAfterIt()
        {
            using (var player = CharacterScreen.Boot())
            {
                var profile = (Profile) Profile.Inst.value;
                var inventory = profile.InventorySurvivor;
                var toolBox = inventory.Get(1).Object.value;
                var drink = inventory.Get(2).Object.value;

                Assert.True(profile.RequestMoveItem(Role.Survivor, inventory.Get(1), inventory.Get(3)));
                Assert.True(profile.RequestMoveItem(Role.Survivor, inventory.Get(2), inventory.Get(1)));
                Assert.Same(drink, inventory.Get(1).Object.value);
                Assert.Null(inventory.Get(2).Object.value);
                Assert.Same(toolBox, inventory.Get(3).Object.value);
                Assert.True(profile.UIBlocked.value);

                // The profile's transactions are numbered from 1: the first move failed.
                profile.OnFailedTransaction(1);
                Assert.Same(toolBox, inventory.Get(1).Object.value);
                Assert.Same(drink, inventory.Get(2).Object.value);
                Assert.Null(inventory.Get(3).Object.value);
                Assert.False(profile.UIBlocked.value);
                Assert.False(profile.HasUnfinishedTransactions);
            }
        }

        /// <summary>
        /// An equipped item dropped on another of the character's slots moves there (one slot per item); dropped
        /// on no slot or cell, it goes back to the inventory, and its slot is emptied.
        /// </summary>
        [Fact]
        public void AnEquippedItemMovesBetweenSlotsOrIsTakenOff()
        {
            using (var player = CharacterScreen.Boot())
            {
                player.Click("UIMainMenu/playSurvivorButton");
                var character = Profile.Inst.value.Characters.Get(1).Inventory;
                var bandage = character.Get(1).Object.value;

                player.Drag(Anchors + "0", Anchors + "1");
                Assert.Same(bandage, character.Get(2).Object.value);
                Assert.Null(character.Get(1).Object.value);
                Assert.Contains("\"char\": 1, \"slot\": 2, \"item\": 1 }", player.Request("/user/setItem"));

                // The answer (the backend's user, unchanged) puts the bandage back in slot 1.
                Assert.True(PlayerSession.RunUntil(() => character.Get(1).Object.value != null, 5f));
                player.Drag(Anchors + "0", "UICharacterSelection/Header");
                Assert.Null(character.Get(1).Object.value);
                Assert.True(PlayerSession.RunUntil(() => SetItems(player).Length == 2, 5f));
                Assert.Contains("\"char\": 1, \"slot\": 1 }", SetItems(player)[1]);
            }
        }
    }
}
