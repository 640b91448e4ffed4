/*
 * Two tests of lobby slots. One drives a booted client's menus up to a full five-player lobby and
 * checks the requests it sent. The other calls MultiplayerCarrier.FillSlot and FreeSlot directly
 * on five hand-made slots. Dispose calls MatchSteps.Leave after each test, so the next starts
 * outside a match.
 */
using System;
using System.IO;
using System.Linq;
using Backend;
using GameCore.Net.Rest;
using Google.Protobuf;
using GameCore.Data;
using GameCore.Multiplayer;
using Game.Tests.Player;
using UnityEngine;
using Xunit;

namespace Game.Tests.MatchFlow
{
    /// <summary>
    /// The lobby: from character selection's start the client reserves a slot, connects (offline for the backend's
    /// newbie) and shows the five slots filling.
    /// </summary>
    public class LobbyTests : IDisposable
    {
        public void Dispose()
        {
            MatchSteps.Leave();
        }

        [Fact]
        public void StartFromCharacterSelection_ReservesASlotAndFillsTheFiveSlots()
        {
            using (var player = MatchSteps.Boot())
            {
                player.Click("UIMainMenu/playSurvivorButton");
                player.Click("UICharacterSelection/btnStartGame");
                // The reserveSlot request must carry character 1, the one the start button used.
                Assert.Contains("\"charId\": 1", player.Request("/game/reserveSlot"));
                var carrier = MultiplayerCarrier.instance;
                // Frames run for up to 60 s until all five slots are taken.
                Assert.True(PlayerSession.RunUntil(() => carrier.total == 5, 60f), "the lobby has not filled");
                Assert.True(Config.IsOfflineSimulation);
                Assert.Equal("Lobby_CountPlayer: 5 Lobby_CountPlayer_postfix 5", player.Find("UILobby/labelCounter").GetComponent<UILabel>().text);
                var seated = carrier.slots.Select(slot => slot.value).ToList();
                // Exactly one seat holds the maniac and exactly one holds a non-bot, the player.
                Assert.Single(seated, p => p.role == Role.Maniac);
                Assert.Single(seated, p => !p.isBot);
                Assert.NotEqual("", player.Find("UILobby/Survivor3/labelPlayerName").GetComponent<UILabel>().text);

                Assert.Contains("\"charId\": 1", player.Request("/newbie/startMatch"));
            }
        }

        [Fact]
        public void Slots_SeatAPlayerOnceInAFreeSlotOfItsRole_AndFreeByUser()
        {
            // The backend's config, as a boot syncs it.
            var json = string.Join("\n", File.ReadAllLines(GameBackend.DefaultDataFile).SkipWhile(line => line.StartsWith("//")));
            Config.Inst.OnSync(JsonParser.Default.Parse<StateMain>(json).Config);
            var carrier = new GameObject("Multiplayer").AddComponent<MultiplayerCarrier>();
            try
            {
                // Slots 0 to 3 are Survivor slots and slot 4 is the only Maniac slot.
                for (var i = 0; i < 5; i++)
                    carrier.slots.Add(new PlayerSlot { id = i, role = i >= 4 ? Role.Maniac : Role.Survivor });
                var maniac = new PlayerData { userId = 10, characterId = 101 };
                var otherManiac = new PlayerData { userId = 11, characterId = 102 };
                var survivor = new PlayerData { userId = 12, characterId = 1 };

                carrier.FillSlot(maniac);
                // The repeated fill of the same maniac takes no second slot, and otherManiac finds
                // no free Maniac slot, so total stays 2.
                carrier.FillSlot(maniac);
                carrier.FillSlot(otherManiac);
                carrier.FillSlot(survivor);

                Assert.Same(maniac, carrier.slots[4].value);
                // The survivor lands in slot 0, the first free slot of its role.
                Assert.Same(survivor, carrier.slots[0].value);
                Assert.Equal(2, carrier.total);

                carrier.FreeSlot(maniac.userId);
                // Freeing a userId that holds no slot changes nothing; total drops from 2 to 1
                // only for the maniac.
                carrier.FreeSlot(99);
                Assert.Null(carrier.slots[4].value);
                Assert.Equal(1, carrier.total);
                // The freed Maniac slot can now take the maniac that was refused before.
                carrier.FillSlot(otherManiac);
                Assert.Same(otherManiac, carrier.slots[4].value);
            }
            finally
            {
                // Run in finally so a failed assertion still destroys the carrier's GameObject.
                UnityEngine.Object.DestroyImmediate(carrier.gameObject);
            }
        }
    }
}
