/*
 * Runs a full offline match inside the test process. Global Config flags switch it to offline
 * simulation, and a Simulation over a RecordingHost gets a room of one human player and four bots.
 * The room is then started with the map's level JSON and walk-graph assets. The level timer is
 * replaced by one that reads a local clock, so each loop pass advances the match by exactly
 * TickMilliseconds before Simulation.Tick. Once a second RepairNearestGenerator steers the player;
 * the loop stops when OfflineGameEnded delivers an EndGameMessage or after MaxMinutes. The
 * assertions then tie together the player's state history, the message's stats, gold and silver,
 * and the single result the host recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Controller.AI;
using GameCore.Common.Game.Stats;
using GameCore.Data;
using GameCore.Tools;
using GameSimulation.Core;
using GameSimulation.Core.Lobby;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests.Match
{
    /// <summary>
    /// An offline match as OfflineMultiplayer runs it: one player and four bots in a room on a map
    /// of Resources, started with the map's level file and walk graph, ticked until the player's
    /// match ends. The player repairs generators until the maniac bot catches it.
    /// </summary>
    [Collection("Match")]
    public class SimulationTests
    {
        /// <summary>
        /// Bots take UserId + actorNr (1002 to 1005), so the lookup by UserId after start finds
        /// only the human.
        /// </summary>
        private const long UserId = 1000;
        /// <summary>
        /// 20 ticks make a second, so the repair check at clock % 1000 == 0 runs on every 20th
        /// tick.
        /// </summary>
        private const int TickMilliseconds = 50;
        /// <summary>
        /// The cap is 10 * 60 * 1000 = 600000 ms, or 12000 ticks; reaching it leaves end null and
        /// Assert.NotNull fails.
        /// </summary>
        private const int MaxMinutes = 10;

        private readonly ITestOutputHelper _output;

        public SimulationTests(ITestOutputHelper output)
        {
            _output = output;
        }

        [Fact]
        public void OfflineMatch_OfAPlayerAndFourBots_EndsWithTheRewardsOfThePlayer()
        {
            // These global Config values are set before the Simulation is created, so the room and
            // match are built offline with bots on. The "Match" collection keeps xUnit from
            // running this test in parallel with others of that collection.
            Config.IsOfflineSimulation = true;
            Config.OfflineUserId = UserId;
            Config.BotsOff = false;
            Config.Inst.OnSync(MatchData.MakeConfig());

            var host = new RecordingHost();
            var simulation = new Simulation(host);
            simulation.Init(Resources.Load<TextAsset>("config/ai").text);
            simulation.CreateOfflineRoom(Map.Bunker);

            // The human takes actorNr 1 with goldLimit 50, the cap the final Gold assertion
            // checks.
            Assert.True(simulation.JoinRoom(new PlayerData
            {
                actorNr = 1, userId = UserId, username = "Player", characterId = 1, level = 1, goldLimit = 50,
                ready = PlayerReadyState.Ready, aiLevel = 1, aiRole = AIRole.SURV
            }));
            // The maniac bot takes actor 2 and survivors take 3 to 5, giving the five players
            // asserted after start.
            var bots = new List<PlayerData> { LobbyBot.CreateBot(Role.Maniac, 1, 2, "Maniac", 1) };
            for (var actorNr = 3; actorNr <= 5; actorNr++)
                bots.Add(LobbyBot.CreateBot(Role.Survivor, 1, actorNr, "Survivor" + actorNr, 1));
            foreach (var bot in bots)
            {
                bot.userId = UserId + bot.actorNr;
                Assert.True(simulation.JoinRoom(bot));
            }
            // CheckRoom must pass before simulation.Map is read for the asset names.
            Assert.True(simulation.CheckRoom());

            var map = simulation.Map;
            // The room's map names three assets: "Config/<map>" (level JSON), "-graph" (bytes) and
            // "-graph-settings" (text).
            var levelData = JsonUtility.FromJson<LevelData>(Resources.Load<TextAsset>("Config/" + map).text);
            var timerStopped = false;
            // The callback sets timerStopped, which the last assertion expects to be true after
            // Dispose.
            simulation.StartGame(this, timer => timerStopped = true, null, levelData,
                Resources.Load<TextAsset>("Config/" + map + "-graph").bytes, Resources.Load<TextAsset>("Config/" + map + "-graph-settings").text, true, false);

            // The match's clock runs on the ticks of the test (TickMilliseconds each).
            long clock = 0;
            // simulation.level exists only after this first StartGame call; from now on, match
            // time moves only when the loop advances clock.
            simulation.level.timer = new GameTimer(() => clock);

            EndGameMessage end = null;
            var levelReady = false;
            // Both listeners are attached before PlayerReady and StartGame(0), and
            // Assert.True(levelReady) right after shows the event fires during those calls.
            simulation.LevelReady.Listen(() => levelReady = true);
            simulation.OfflineGameEnded.Listen(message => end = message);

            simulation.PlayerReady(1);
            simulation.StartGame(0);
            Assert.True(levelReady);
            Assert.True(simulation.Started);

            var level = simulation.level;
            var player = level.players.Single(p => p.playerData.userId == UserId);
            Assert.Equal(5, level.players.Count);
            Assert.Equal(7, level.generators.Count);
            Assert.True(level.players.Where(p => p != player).All(p => p.IsBot));

            var states = new List<PlayerState>();
            player.state.ListenUpdates(states.Add);
            var repair = player.PlayerAbilities.GetAbility<Repair>();
            var repaired = 0f;
            while (end == null && clock < MaxMinutes * 60 * 1000)
            {
                clock += TickMilliseconds;
                // The input is given before Tick, so a repair order takes effect in the same tick.
                if (clock % 1000 == 0) RepairNearestGenerator(simulation, player, repair);
                simulation.Tick();
                // This is recomputed every tick, so after the loop it holds the total repair
                // progress as of the last tick.
                repaired = level.generators.Sum(g => g.repairProgress.value);
                // Every 10 s (200 ticks) one line lists each player's state, AI action and
                // position.
                if (clock % 10000 == 0)
                    _output.WriteLine("{0} s: {1}", clock / 1000, string.Join(", ", level.players.Select(p => p.playerData.username + " " + p.state.value + " " + p.aiAction.value + " at " + p.position.value)));
            }
            _output.WriteLine("generators repaired: {0}, the player's states: {1}; end: {2}", repaired, string.Join(", ", states), end);

            Assert.NotNull(end);
            Assert.False(end.Win);
            // The player must lose by death, not by time or leaving.
            Assert.Equal((int)EndGameReason.Dead, end.Reason);
            // Wounded, Stunned and Locked must each occur somewhere in the recorded updates, in
            // any order, while Dead must be the very last.
            Assert.Contains(PlayerState.Wounded, states);
            Assert.Contains(PlayerState.Stunned, states);
            Assert.Contains(PlayerState.Locked, states);
            Assert.Equal(PlayerState.Dead, states.Last());
            // The message carries stats for exactly keys 1 to 7, checked regardless of order.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, end.Stats.Keys.OrderBy(k => k));
            Assert.True(repaired > 0);
            Assert.True(end.Stats[(int)PlayerStat.SurvivorRepair].Exp > 0);
            // Gold is the stats' gold summed and capped by goldLimit; for example, stats worth 70
            // gold give 50.
            Assert.Equal(Math.Min(50, end.Stats.Sum(s => s.Value.Gold)), end.Gold);
            // Silver is half the total exp; for example, 40 exp gives 20 silver.
            Assert.Equal(end.Stats.Sum(s => s.Value.Exp) / 2, end.Silver);
            // The host records exactly one result, the human's, none for the bots.
            var result = Assert.Single(host.Results);
            Assert.Equal(UserId, result.UserId);
            Assert.Equal(end.Gold, result.Gold);
            Assert.Equal(end.Silver, result.Silver);
            // The result's per-stat values must add up to the same total exp the message reports.
            Assert.Equal(end.Stats.Sum(s => s.Value.Exp), result.Stats.Values.Sum());

            simulation.Dispose();
            Assert.True(timerStopped);
        }

        /// <summary>
        /// What the player does, as its client would have it do (a tap on a generator): while it may
        /// act and is neither repairing nor on its way, it walks to the nearest generator not yet
        /// repaired to repair it.
        /// </summary>
        private static void RepairNearestGenerator(Simulation simulation, PlayerObject player, Repair repair)
        {
            // Nothing is done while the start countdown runs or while the player is in any state
            // other than Normal, Adrenaline or Wounded, such as Stunned, Locked or Dead.
            if (player.startTimer.value > 0 || !player.CheckState(PlayerState.Normal, PlayerState.Adrenaline, PlayerState.Wounded)) return;
            // An order already in progress (repairing or walking a path) is not reissued, so a
            // repair isn't restarted every second.
            if (player.PlayerAbilities.CurrentAbility.value == repair || player.PlayerMovement.followingPath) return;

            // This picks the closest generator not yet repaired; when all are repaired it is null
            // and no input is given.
            var generator = simulation.level.generators.Where(g => !g.repaired.value).OrderBy(g => g.Distance(player)).FirstOrDefault();
            if (generator != null) player.PlayerMovement.Input(repair, generator);
        }
    }
}
