/*
 * Drives bots on a server level without InitAll. CreateLevel syncs the match config and loads a
 * text walk graph into an AStarCarrier. AddBot builds a bot player by hand with its own
 * PlayerMovement, and Run feeds fixed ticks into the level timer's tickStream. Movement must be
 * started before Input is given a target, and the AI test also starts a PlayerAI over an AI level
 * it registers. The tests check a detour around a wall, a refused target that no path reaches, and
 * the AI's switch of action when the maniac comes close.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GameCore.Common.Game;
using GameCore.Common.Game.AI;
using GameCore.Common.Game.Controller.AI;
using GameCore.Common.Game.Movement;
using GameCore.Data;
using GameCore.Pathfinding;
using UnityEngine;
using Xunit;

namespace Game.Tests.Match
{
    /// <summary>
    /// A bot on the server walks the paths of the level's walk graph, and its AI runs the action of
    /// the highest priority that checks.
    /// </summary>
    [Collection("Match")]
    public class MovementTests
    {
        /// <summary>
        /// Seconds per simulated tick; every Run call moves time forward in these steps.
        /// </summary>
        private const float Tick = 0.1f;

        /// <summary>
        /// 7 x 5 nodes of 1 unit (map x 0..7, y 0..5): a wall at x 3..4 from y 0 to 4, open above.
        /// </summary>
        private const string WallGraph = "grid 7 5 1 3.5 0 -2.5\n.......\n...#...\n...#...\n...#...\n...#...\n";

        /// <summary>
        /// 7 x 5 nodes whose right part (x 4..7) no walk reaches.
        /// </summary>
        private const string ClosedGraph = "grid 7 5 1 3.5 0 -2.5\n...#...\n...#...\n...#...\n...#...\n...#...\n";

        /// <summary>
        /// 20 x 20 open nodes (map x 0..20, y 0..20).
        /// </summary>
        private static readonly string OpenGraph = "grid 20 20 1 10 0 -10\n" + string.Concat(Enumerable.Repeat(new string('.', 20) + "\n", 20));

        /// <summary>
        /// A Level that reports isServer true; the bots in these tests run on it.
        /// </summary>
        private class ServerLevel : Level
        {
            public override bool isServer
            {
                get { return true; }
            }
        }

        private static Level CreateLevel(string graph)
        {
            Config.Inst.OnSync(MatchData.MakeConfig());
            var level = new ServerLevel();
            // The pathfinder is built from the graph text as UTF-8 bytes and shares the level's
            // scheduler.
            level.pathfinding = new AStarCarrier(level.scheduler, Encoding.UTF8.GetBytes(graph), "");
            return level;
        }

        private static PlayerObject AddBot(Level level, int characterId, Point position)
        {
            // The bot is never passed to AddInstance. Its level, its instanceId (players.Count +
            // 1, as a short) and its place in the players list are all set here, and actorNr
            // repeats the instanceId.
            var player = new PlayerObject { level = level, instanceId = (short)(level.players.Count + 1) };
            player.playerDataState.value = new PlayerData { actorNr = player.instanceId, characterId = characterId, aiLevel = 9, aiRole = AIRole.SURV, isBot = true };
            player.position.value = position;
            // Speed is set straight on the state to 2, not taken from config properties.
            player.speed.value = 2f;
            player.Bot.value = true;
            level.players.Add(player);
            player.PlayerMovement = new PlayerMovement(player);
            return player;
        }

        private static void Run(Level level, float seconds)
        {
            // Sends a tick while the summed time is below seconds. Run(level, Tick) therefore
            // sends exactly one tick, and Run(level, 10f) about a hundred.
            for (var time = 0f; time < seconds; time += Tick)
                level.timer.tickStream.Send(Tick);
        }

        [Fact]
        public void Bot_WalksAroundAWall_AlongTheGraph_AndStopsAtTheTarget()
        {
            var level = CreateLevel(WallGraph);
            var bot = AddBot(level, 1, new Point(1f, 0.5f));
            bot.PlayerMovement.Start();
            var walked = new List<Point>();
            bot.position.ListenUpdates(walked.Add);

            var target = new Point(5f, 0.5f);
            // Input returns true only when a path reaches the target; here the path has to go
            // around the wall.
            Assert.True(bot.PlayerMovement.Input(target));
            Assert.True(bot.PlayerMovement.followingPath);
            // 10 s at speed 2 allows up to 20 units of walking. That is more than the detour of at
            // least 3.5 up, 4 across and 3.5 down around the wall's top end.
            Run(level, 10f);

            Assert.True(bot.position.value.Distance(target) < PlayerMovement.ReachDistance);
            Assert.False(bot.PlayerMovement.followingPath);
            // On arrival the bot stops following the path and clears its target.
            Assert.True(bot.PlayerMovement.CurrentTarget.value.empty);
            // The wall is passed above its end (y over 4), never through it.
            Assert.Contains(walked, point => point.y > 4f);
            Assert.DoesNotContain(walked, point => point.x > 3f && point.x < 4f && point.y < 4f);
        }

        [Fact]
        public void Input_ToAPointNoPathReaches_IsRefused()
        {
            var level = CreateLevel(ClosedGraph);
            var bot = AddBot(level, 1, new Point(1f, 0.5f));
            bot.PlayerMovement.Start();

            // With no path, Input refuses and the bot stays exactly where it started.
            Assert.False(bot.PlayerMovement.Input(new Point(5f, 0.5f)));
            Run(level, 1f);
            Assert.Equal(new Point(1f, 0.5f), bot.position.value);
        }

        [Fact]
        public void PlayerAI_RunsTheHighestActionThatChecks_AndSwitchesToAHigherOneOverItsBreakability()
        {
            var level = CreateLevel(OpenGraph);
            // The AI data is loaded from the config/ai resource first. Survivor9 is then replaced
            // by a level with only three actions.
            GameDataStorage.Init(Resources.Load<TextAsset>("config/ai").text);
            var aiLevel = new GameDataStorage.AILevel { name = "Survivor9", role = Role.Survivor, level = 9 };
            aiLevel.actions.Add("AI_FindSafePlace", new GameDataStorage.AIActionPriority { Action = "AI_FindSafePlace", Modificator = 80 });
            // Exploring gives way only to an action whose priority is above its 50 by more than
            // its breakability of 20.
            aiLevel.actions.Add("AI_Explore", new GameDataStorage.AIActionPriority { Action = "AI_Explore", Modificator = 50, Breakability = 20 });
            aiLevel.actions.Add("AI_Idle", new GameDataStorage.AIActionPriority { Action = "AI_Idle", Modificator = 10 });
            GameDataStorage.aiLevels["Survivor9"] = aiLevel;

            var maniac = AddBot(level, 101, new Point(19f, 19f));
            // The maniac is registered both in maniacs and as level.maniac before the AI starts.
            level.maniacs.Add(maniac);
            level.maniac = maniac;
            var bot = AddBot(level, 1, new Point(10f, 10f));
            level.survivors.Add(bot);
            bot.fear.value = 1f;
            bot.PlayerMovement.Start();
            var ai = new PlayerAI(bot);
            ai.Start();

            // The maniac is far: fleeing does not check, exploring does.
            Run(level, Tick);
            Assert.Equal("AI_Explore", ai.CurrentActionName.value);

            // Beside the maniac fleeing checks, and its priority (80) is above exploring's (50) by
            // more than exploring's breakability (20).
            maniac.position.value = bot.position.value + new Point(1f, 0f);
            // Running DecisionInterval + Tick makes at least one more decision happen after the
            // maniac moves.
            Run(level, PlayerAI.DecisionInterval + Tick);
            // The running action reports its name as SafePlace, not as the AI_FindSafePlace key.
            Assert.Equal("SafePlace", ai.CurrentActionName.value);
            Run(level, 2f);
            // The maniac does not move. In 2 s at speed 2 the bot must get from 1 unit away to
            // more than 3.
            Assert.True(bot.position.value.Distance(maniac.position.value) > 3f);

            // Disposes the AI that was started above, at the end of the test.
            ai.Dispose();
        }
    }
}
