/*
 * Three end-to-end tests on a booted client playing an offline match, each started through
 * MatchSteps and ended by MatchSteps.Leave in Dispose. One follows a survivor match from the model
 * and its views, through joystick movement, to quitting and the newbie result request. One sends
 * item uses for a bot and for the local player through a GameHost and expects only the player's to
 * reach the backend. One plays the maniac, breaks the nearest door with BreakDoor and checks the
 * door stat in the result.
 */
using System;
using System.Linq;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Objects;
using GameCore.Common.Game.Stats;
using GameCore.Data;
using GameCore.Multiplayer;
using Game.Tests.Player;
using UnityEngine;
using Xunit;
using ServerGame = GameCore.Net.Rest.Server.Game;

namespace Game.Tests.MatchFlow
{
    /// <summary>
    /// The offline match of the backend's newbie, from the player's start: OfflineMultiplayer joins the bots and runs
    /// the Simulation in the client on the map's data, StateMachine loads the map scene, the views follow the model,
    /// the player moves by the joystick and leaves through the match screen.
    /// </summary>
    public class OfflineMatchTests : IDisposable
    {
        public void Dispose()
        {
            MatchSteps.Leave();
        }

        [Fact]
        public void NewbieMatch_RunsInTheClientOnTheMapScene_MovesByTheJoystick_AndEndsWithTheResult()
        {
            using (var player = MatchSteps.Boot())
            {
                MatchSteps.StartMatch(player);
                Assert.Contains("\"charId\": 1", player.Request("/newbie/startMatch"));

                // LevelController holds the running level and the local player statically.
                var level = LevelController.level;
                var me = LevelController.me;
                Assert.True(Config.IsOfflineSimulation);
                Assert.Equal(Role.Survivor, me.playerData.role);
                Assert.Equal(5, level.players.Count);
                Assert.Equal(4, level.players.Count(p => p.IsBot));
                // Every generator must have a view registered under its uniqueId, and every player
                // a move controller under its instanceId.
                Assert.All(level.generators, g => Assert.NotNull(GeneratorController.generators[g.uniqueId]));
                Assert.All(level.players, p => Assert.NotNull(LevelController.GetMoveController(p.instanceId)));
                var counter = player.Find("UIMap/generatorCounter").GetComponent<UILabel>();
                // The counter label may lag the model, so the check waits up to 10 s for it to
                // show generatorsLeft.
                Assert.True(PlayerSession.RunUntil(() => counter.text == level.generatorsLeft.value.ToString(), 10f), "the generator counter shows " + counter.text);

                // The stick moves the player only once the start countdown is over.
                var spawn = me.position.value;
                Assert.True(global::Player.Program.Move(1f, 0f));
                player.Tick(0.5f);
                // Half a second in, either the countdown still runs or the stick has already moved
                // the player; both are accepted.
                Assert.True(me.startTimer.value > 0 || me.position.value.Distance(spawn) > 0f);
                Assert.True(PlayerSession.RunUntil(() => me.startTimer.value <= 0, 60f));
                var from = me.position.value;
                // After the countdown, the player must get more than one unit from where it stood.
                Assert.True(PlayerSession.RunUntil(() => me.position.value.Distance(from) > 1f, 60f), "the stick has not moved the player");
                Assert.True(global::Player.Program.Move(0f, 0f));
                // The result is not asserted; this only waits up to 10 s for movement to settle
                // before measuring drift.
                PlayerSession.RunUntil(() => !me.PlayerMovement.StillMoving, 10f);
                var stopped = me.position.value;
                player.Tick(0.5f);
                Assert.True(me.position.value.Distance(stopped) < 0.5f, "the player has not stopped when the stick was let go");

                MatchSteps.QuitMatch(player);
                // Quitting ends the match as a loss with reason PlayerLeft.
                var end = LevelController.gameResult;
                Assert.False(end.Win);
                Assert.Equal((int) GameSimulation.Core.EndGameReason.PlayerLeft, end.Reason);
                // The result request must mark the quit, and a user info request follows it.
                Assert.Contains("\"quit\": true", player.Request("/newbie/result"));
                player.Request("/user/info");
            }
        }

        [Fact]
        public void ItemUse_ReachesTheBackendOnlyForTheLocalPlayer()
        {
            using (var player = MatchSteps.Boot())
            {
                MatchSteps.StartMatch(player);
                var host = new GameHost();
                var bot = LevelController.level.players.First(p => p.IsBot);
                // The bot's use carries item 101 and the player's carries item 1, so the single
                // useItem POST must be the player's.
                host.SendUseItem(new ServerGame.Types.UseItem { UserId = bot.playerData.userId, ItemId = 101 });
                host.SendUseItem(new ServerGame.Types.UseItem { UserId = LevelController.me.playerData.userId, ItemId = 1 });
                var line = player.Request("/newbie/useItem");
                lock (player.Backend.Log)
                    Assert.Single(player.Backend.Log, l => l.StartsWith("[backend] POST /newbie/useItem "));
                Assert.Contains("\"itemId\": 1", line);
            }
        }

        /// <summary>
        /// The maniac breaks the nearest door with its strikes (its ability on the door, as the door's button has it)
        /// and leaves: the result counts the broken door.
        /// </summary>
        [Fact]
        public void ManiacBreaksADoor_WhichTheResultCounts()
        {
            using (var player = MatchSteps.Boot())
            {
                // The match starts from the maniac button, so the local player is the maniac.
                MatchSteps.StartMatch(player, "UIMainMenu/playManiacButton");
                var me = LevelController.me;
                var strike = me.PlayerAbilities.GetAbility<BreakDoor>();
                var door = LevelController.level.doors.OrderBy(d => d.Distance(me)).First();
                // In 0.1 s frames for up to 300 s, the strike on the door is reissued whenever the
                // countdown is over, no strike is running and no path is being followed. The loop
                // ends once the door is destructed.
                Assert.True(PlayerLoop.RunUntil(() =>
                {
                    if (me.startTimer.value <= 0 && me.PlayerAbilities.CurrentAbility.value != strike && !me.PlayerMovement.followingPath)
                        me.PlayerMovement.Input(strike, door);
                    return door.destructed.value;
                }, 300f, 0.1f), "the door has not broken");
                MatchSteps.QuitMatch(player);
                // The door stat in the result must show experience for the broken door.
                Assert.True(LevelController.gameResult.Stats[(int) PlayerStat.ManiacDoor].Exp > 0);
            }
        }
    }
}
