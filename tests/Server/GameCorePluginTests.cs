using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Backend;
using ExitGames.Client.Photon;
using Game.Tests.Match;
using GameCore.Data;
using GameCore.Multiplayer;
using GameSimulation.Core;
using Google.Protobuf;
using UnityEngine;
using Xunit;
using GameConfig = GameCore.Net.Rest.GameConfig;
using StateCharacter = GameCore.Net.Rest.Server.StateCharacter;
using StateUser = GameCore.Net.Rest.Server.StateUser;
using Lobby = GameSimulation.Core.Lobby.Lobby;

namespace Game.Tests.Server
{
    /// <summary>
    /// A match as the Photon server runs it: the lobby (MatchmakingPlugin) makes a room of the player and bots,
    /// the player's actor joins the match room (GameCorePlugin) with its token and sends ready, and the
    /// plugin's Simulation, ticked by the plugin's own timer, runs the match until the player ends it. The
    /// plugins tell the backend stand-in of the match.
    /// </summary>
    [Collection("Match")]
    public class GameCorePluginTests : IDisposable
    {
        const long UserId = 8001;
        const int Maniac = 101;
        const byte PlayerReady = 101;
        const byte EndGame = 105;
        const byte ForceUpdate = 107;
        const byte EndGameMessageCode = 3;

        readonly GameBackend _backend = GameBackend.Start();

        public GameCorePluginTests()
        {
            PluginGameHost.BackendUrl = _backend.Url;
        }

        public void Dispose()
        {
            _backend.Stop();
        }

        /// <summary>
        /// Joins as the client does: a match room keeps an actor that went away for 15 s.
        /// </summary>
        static PluginActor Join(string roomName, string plugin, Hashtable properties, ConcurrentQueue<Tuple<byte, byte[]>> events)
        {
            PluginActor actor;
            Assert.Equal(0, PhotonServer.JoinOrCreateRoom(roomName, new RoomOptions { Plugins = new[] { plugin }, PlayerTtl = plugin == "GameCorePlugin" ? 15000 : 1000, EmptyRoomTtl = 0 },
                UserId.ToString(), properties, (to, code, content, sender) => events.Enqueue(Tuple.Create(code, (byte[]) content)), out actor));
            return actor;
        }

        /// <summary>
        /// The lobby's room of the player (a maniac) and four bots: the player's actor joins the lobby, whose
        /// wait the test passes on the lobby's timer, and is sent to the room.
        /// </summary>
        static JoinRoom RoomOfThePlayerAndBots()
        {
            Config.IsOfflineSimulation = false;
            Config.BotsOff = false;
            // The lobby's survivor bots carry items of these ids.
            var config = MatchData.MakeConfig();
            foreach (var itemId in new[] { 2, 3, 4, 5, 7, 8 })
            {
                config.Items[itemId] = new GameConfig.Types.Item { Name = "EnergyDrink", Role = GameConfig.Types.CharacterRole.Survivor, Ready = true };
                for (var level = 1; level <= 15; level++)
                    config.Items[itemId].Levels[level] = new GameConfig.Types.ItemLevel { Duration = 5, Cooldown = 10, Param1 = 50 };
            }
            Config.Inst.OnSync(config);
            Lobby.AllowBots = true;
            new GameObject("Usernames").AddComponent<Usernames>().names = new[] { "Bot" };
            UsersStatesCache.Inst.Set(UserId, new StateUser
            {
                Id = UserId, Name = "Player", Characters = { { Maniac, new StateCharacter { Id = Maniac, Level = 1 } } }
            });

            var lobbyEvents = new ConcurrentQueue<Tuple<byte, byte[]>>();
            var lobbyName = "Lobby-" + Guid.NewGuid().ToString("N");
            var inLobby = Join(lobbyName, "MatchmakingPlugin", new Hashtable(), lobbyEvents);
            PhotonServer.RaiseEvent(inLobby, 3, new JoinLobby { Token = "token", CharacterId = Maniac, Build = 1 }.ToByteArray());
            Assert.True(MatchmakingPluginTests.WaitFor(() => lobbyEvents.Any(e => e.Item1 == 1), 2), "the lobby has not taken the player");
            var timer = ((MatchmakingPlugin) PhotonServer.FindPlugin(lobbyName)).Lobby.Timer;
            timer.tickStream.Send(10);
            timer.tickStream.Send(2);
            Assert.True(MatchmakingPluginTests.WaitFor(() => lobbyEvents.Any(e => e.Item1 == 2), 2), string.Join(",", lobbyEvents.Select(e => e.Item1)));
            Lobby.AllowBots = false;
            PhotonServer.LeaveRoom(inLobby, false);
            return JoinRoom.Parser.ParseFrom(lobbyEvents.First(e => e.Item1 == 2).Item2);
        }

        [Fact]
        public void APlayerAndTheLobbysBots_PlayAMatchInTheRoomOfGameCorePlugin_UntilThePlayerEndsIt()
        {
            var join = RoomOfThePlayerAndBots();

            var matchEvents = new ConcurrentQueue<Tuple<byte, byte[]>>();
            var inMatch = Join(join.RoomId, "GameCorePlugin", new Hashtable { { "token", join.Token } }, matchEvents);
            PhotonServer.RaiseEvent(inMatch, PlayerReady, null);
            // The match runs: the state of the level (event 1), then its updates (event 2) tick by tick.
            Assert.True(MatchmakingPluginTests.WaitFor(() => matchEvents.Any(e => e.Item1 == 1) && matchEvents.Count(e => e.Item1 == 2) >= 10, 5));
            PhotonServer.RaiseEvent(inMatch, EndGame, null);

            Assert.True(MatchmakingPluginTests.WaitFor(() => matchEvents.Any(e => e.Item1 == EndGameMessageCode), 5));
            var end = EndGameMessage.Parser.ParseFrom(matchEvents.First(e => e.Item1 == EndGameMessageCode).Item2);
            Assert.False(end.Win);
            Assert.Equal((int) EndGameReason.PlayerLeft, end.Reason);
            PhotonServer.LeaveRoom(inMatch, false);
        }
    
        [Fact]
        public void AnActorBackInTheRunningMatch_GetsTheStateOfEveryObjectOnForceUpdate()
        {
            var join = RoomOfThePlayerAndBots();
            PhotonServer.ClockByHost = true;
            try
            {
                var events = new ConcurrentQueue<Tuple<byte, byte[]>>();
                var inMatch = Join(join.RoomId, "GameCorePlugin", new Hashtable { { "token", join.Token } }, events);
                PhotonServer.RaiseEvent(inMatch, PlayerReady, null);
                // The match starts on the backend's answer.
                Assert.True(MatchmakingPluginTests.WaitFor(() =>
                {
                    PhotonServer.RunTimers(50);
                    return events.Any(e => e.Item1 == 1);
                }, 5), "the match has not started");
                PhotonServer.RunTimers(2000);
                var start = StartGameMessage.Parser.ParseFrom(events.Single(e => e.Item1 == 1).Item2);
                var updates = events.Where(e => e.Item1 == 2).Select(e => UpdateStateMessage.Parser.ParseFrom(e.Item2)).ToList();
                Assert.NotEmpty(updates);

                // The connection drops; the actor comes back within the room's PlayerTtl and asks for the state.
                PhotonServer.LeaveRoom(inMatch, true);
                PhotonServer.RunTimers(3000);
                PluginActor back;
                Assert.Equal(0, PhotonServer.ReJoinRoom(join.RoomId, UserId.ToString(), (to, code, content, sender) => events.Enqueue(Tuple.Create(code, (byte[]) content)), out back));
                while (events.TryDequeue(out _))
                {
                }
                PhotonServer.RaiseEvent(back, ForceUpdate, null);
                PhotonServer.RunTimers(50);

                var forced = events.Where(e => e.Item1 == 2).Select(e => UpdateStateMessage.Parser.ParseFrom(e.Item2)).ToList();
                // An ordinary update holds what changed; the forced one every object that has a state.
                var forcedIds = forced.First().UpdatedObjects.Select(info => info.InstanceId).ToList();
                Assert.True(forcedIds.Count > updates.Skip(2).Max(update => update.UpdatedObjects.Count));
                Assert.Superset(new HashSet<int>(start.Instances.Where(info => info.Data.Count > 0).Select(info => info.InstanceId)), new HashSet<int>(forcedIds));
                PhotonServer.LeaveRoom(back, false);
            }
            finally
            {
                PhotonServer.ClockByHost = false;
            }
        }
    }
}
