/*
 * Runs the MatchmakingPlugin inside an in-process Photon server against a test backend. Each test
 * enters fake users through Enter, which caches their state, joins them to this test's own room
 * and sends JoinLobby. Tests then watch the protobuf events each client records. Lobby.AllowBots,
 * the user id counter and the character config are static and shared between tests. For that
 * reason the constructor sets them and Dispose resets bots, leaves every joined actor and stops
 * the backend.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Backend;
using ExitGames.Client.Photon;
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
using Room = GameSimulation.Core.Room;

namespace Game.Tests.Server
{
    /// <summary>
    /// The lobby as the Photon server runs it: actors join the "Lobby"-like room of MatchmakingPlugin and send
    /// their JoinLobby event. The lobby's own threads match them (a pass a second); the waits that take
    /// seconds are sent on the lobby's timer.
    /// </summary>
    [Collection("Match")]
    public class MatchmakingPluginTests : IDisposable
    {
        /// <summary>
        /// These ids match the constructor's config, where 1 to 6 are survivors and 101 and 102 are
        /// maniacs.
        /// </summary>
        const int Survivor = 1;
        const int Maniac = 101;

        /// <summary>
        /// The counter is shared by every test instance and bumped with Interlocked, so each
        /// entered client gets a fresh id such as 7001, then 7002.
        /// </summary>
        static long _lastUserId = 7000;

        /// <summary>
        /// A fresh GUID per test instance keeps one test's lobby room apart from any room another
        /// instance has left behind.
        /// </summary>
        readonly string _roomName = "Lobby-" + Guid.NewGuid().ToString("N");
        readonly RoomOptions _options = new RoomOptions { Plugins = new[] { "MatchmakingPlugin" }, PlayerTtl = 1000, EmptyRoomTtl = 0 };
        readonly List<Client> _clients = new List<Client>();
        readonly GameBackend _backend = GameBackend.Start();

        class Client
        {
            public long UserId;
            public PluginActor Actor;
            /// <summary>
            /// The server's send callback fills this queue, so it is concurrent to allow the test
            /// thread to read it at the same time.
            /// </summary>
            public readonly ConcurrentQueue<KeyValuePair<byte, byte[]>> Events = new ConcurrentQueue<KeyValuePair<byte, byte[]>>();

            public IEnumerable<UpdateRoom> Updates
            {
                // Events with code 1 are parsed anew on each read, so every enumeration sees the
                // updates received so far.
                get { return Events.Where(e => e.Key == 1).Select(e => UpdateRoom.Parser.ParseFrom(e.Value)); }
            }

            public JoinRoom Join
            {
                // This stays null until an event with code 2 arrives, which is why tests poll it
                // with WaitFor.
                get { return Events.Where(e => e.Key == 2).Select(e => JoinRoom.Parser.ParseFrom(e.Value)).FirstOrDefault(); }
            }
        }

        public MatchmakingPluginTests()
        {
            var config = new GameConfig();
            for (int id = 1; id <= 6; id++)
                config.Characters.Add(id, new GameConfig.Types.Character { Role = GameConfig.Types.CharacterRole.Survivor });
            config.Characters.Add(101, new GameConfig.Types.Character { Role = GameConfig.Types.CharacterRole.Maniac });
            config.Characters.Add(102, new GameConfig.Types.Character { Role = GameConfig.Types.CharacterRole.Maniac });
            // The config has to be synced before any player enters, because the lobby reads each
            // character's role from it.
            Config.Inst.OnSync(config);
            Lobby.AllowBots = false;
            // The plugin's backend calls go to the backend this instance started, which Dispose
            // stops again.
            PluginGameHost.BackendUrl = _backend.Url;
        }

        public void Dispose()
        {
            // AllowBots is static, so it is reset here, or a bot test would leak bots into the
            // next test.
            Lobby.AllowBots = false;
            foreach (var client in _clients)
                PhotonServer.LeaveRoom(client.Actor, false);
            _backend.Stop();
        }

        Client Enter(int characterId, int level)
        {
            var client = new Client { UserId = Interlocked.Increment(ref _lastUserId) };
            // The user is cached with the one given character at the given level, so the lobby can
            // read its level and role without loading it.
            UsersStatesCache.Inst.Set(client.UserId, new StateUser
            {
                Id = client.UserId,
                Name = "user" + client.UserId,
                Characters = { { characterId, new StateCharacter { Id = characterId, Level = level } } }
            });
            PluginActor actor;
            var error = PhotonServer.JoinOrCreateRoom(_roomName, _options, client.UserId.ToString(), new Hashtable(),
                (to, code, content, sender) => client.Events.Enqueue(new KeyValuePair<byte, byte[]>(code, (byte[]) content)), out actor);
            // A code of 0 is required here, and an actor is only recorded once the join has
            // succeeded.
            Assert.Equal(0, error);
            client.Actor = actor;
            _clients.Add(client);
            // Event code 3 carries the JoinLobby request, and its token is built from the user id.
            PhotonServer.RaiseEvent(actor, 3, new JoinLobby { Token = "token" + client.UserId, CharacterId = characterId, Build = 1 }.ToByteArray());
            // The lobby takes the player once the backend has answered (here: it knows no such token).
            Assert.True(WaitFor(() => client.Updates.Any(), 2));
            return client;
        }

        Lobby TheLobby
        {
            // The plugin is looked up by room name, so this only works after Enter has created the
            // room.
            get { return ((MatchmakingPlugin) PhotonServer.FindPlugin(_roomName)).Lobby; }
        }

        /// <summary>
        /// Lets the lobby's timer see the seconds pass.
        /// </summary>
        void Pass(float seconds)
        {
            // Pushing seconds straight into the timer's tick stream lets a test skip waits of 10 s
            // in a fraction of a second.
            TheLobby.Timer.tickStream.Send(seconds);
        }

        /// <summary>
        /// This polls every 50 ms until the condition holds. It returns false once the deadline has
        /// passed and the condition still fails, so a 2 s wait makes about 40 checks.
        /// </summary>
        internal static bool WaitFor(Func<bool> condition, float seconds)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        [Fact]
        public void PlayersOfOneLevel_GoFromTheLobbyIntoOneRoom_EachWithItsToken()
        {
            var maniac = Enter(Maniac, 5);
            var survivors = Enumerable.Range(1, 4).Select(id => Enter(id, 5)).ToList();

            // One maniac and four survivors of the same level fill a group of five.
            Assert.True(WaitFor(() => maniac.Updates.Any(update => update.Players.Count == 5), 3));
            // After the group is full, the 2 s fed to the timer let it move its players into a
            // room.
            Pass(2);
            var everyone = survivors.Concat(new[] { maniac }).ToList();
            Assert.True(WaitFor(() => everyone.All(client => client.Join != null), 2));

            var roomId = maniac.Join.RoomId;
            Assert.All(everyone, client => Assert.Equal(roomId, client.Join.RoomId));
            // Each of the five players must get its own token.
            Assert.Equal(5, everyone.Select(client => client.Join.Token).Distinct().Count());
            var room = Room.GetRoomByRoomId(roomId);
            Assert.Equal(everyone.Select(client => client.UserId).OrderBy(id => id), room.players.Select(player => player.userId).OrderBy(id => id));
            // Using a token binds that player to the given actor number, here 9, and an unknown
            // token is refused.
            Assert.True(room.UseGameToken(survivors[0].Join.Token, 9));
            Assert.Equal(9, room.players.First(player => player.userId == survivors[0].UserId).actorNr);
            Assert.False(room.UseGameToken("unknown", 9));
            room.Dispose();
        }

        [Fact]
        public void ASurvivorOutOfTheGroupsRange_JoinsOnceTheRangeHasWidened()
        {
            var maniac = Enter(Maniac, 10);
            var survivor = Enter(Survivor, 12);

            // The sleep lets at least one lobby pass run while levels 10 and 12 are still too far
            // apart for the two to be grouped.
            Thread.Sleep(1300);
            Assert.All(maniac.Updates, update => Assert.Single(update.Players));

            // Three seconds on the timer widen the group's range until it takes the level 12
            // survivor.
            Pass(3);
            Assert.True(WaitFor(() => maniac.Updates.Any(update => update.Players.Count == 2), 2));
            Assert.Contains(survivor.Updates, update => update.Players.Any(player => player.UserId == maniac.UserId));
        }

        [Fact]
        public void AManiac_DoesNotJoinAGroupThatHasOne()
        {
            var first = Enter(Maniac, 5);
            var second = Enter(102, 5);
            var survivor = Enter(Survivor, 5);

            Assert.True(WaitFor(() => first.Updates.Any(update => update.Players.Count == 2), 2));
            Assert.Contains(first.Updates, update => update.Players.Any(player => player.UserId == survivor.UserId));
            // The second maniac's group never grows past itself, because the first group already
            // has a maniac.
            Assert.All(second.Updates, update => Assert.Single(update.Players));
        }

        [Fact]
        public void AnUnfilledGroup_IsFilledWithBots_WhenBotsAreAllowed()
        {
            Lobby.AllowBots = true;
            // The Usernames component is given a single name for the bots to use.
            new GameObject("Usernames").AddComponent<Usernames>().names = new[] { "Bot" };
            var maniac = Enter(Maniac, 5);

            Pass(10);
            Pass(2);

            Assert.True(WaitFor(() => maniac.Join != null, 1));
            var room = Room.GetRoomByRoomId(maniac.Join.RoomId);
            Assert.Equal(5, room.players.Count);
            // The four empty slots beside the maniac are filled by bot survivors.
            Assert.Equal(4, room.players.Count(player => player.isBot && player.role == Role.Survivor));
            Assert.True(room.UseGameToken(maniac.Join.Token, 1));
            room.Dispose();
        }

        [Fact]
        public void ALoneSurvivor_FoundsAGroupOnceItsWaitsAreOver_ThatBotsFill()
        {
            Lobby.AllowBots = true;
            new GameObject("Usernames").AddComponent<Usernames>().names = new[] { "Bot" };
            var survivor = Enter(Survivor, 5);

            // 10 s in the queue, 5 s in the priority queue, then a group of its own that waits 5 s for players.
            Pass(10);
            Pass(5);
            // The sleep lets a lobby pass run after the first 15 s, and the survivor must still
            // have no room at that point.
            Thread.Sleep(1300);
            Assert.Null(survivor.Join);
            Pass(5);
            Pass(2);

            Assert.True(WaitFor(() => survivor.Join != null, 1));
            var room = Room.GetRoomByRoomId(survivor.Join.RoomId);
            Assert.Equal(5, room.players.Count);
            Assert.Single(room.players, player => player.isBot && player.role == Role.Maniac);
            Assert.Equal(survivor.UserId, room.players.Single(player => !player.isBot).userId);
            room.Dispose();
        }

        [Fact]
        public void AnUnfilledGroup_WithoutBots_SendsItsPlayersOffline()
        {
            var maniac = Enter(Maniac, 5);

            Pass(10);

            // Without bots, the unfilled group sends its maniac an event with code 150.
            Assert.True(WaitFor(() => maniac.Events.Any(e => e.Key == 150), 1));
            Pass(2);
            // The Join is expected never to arrive, so this WaitFor must time out.
            Assert.False(WaitFor(() => maniac.Join != null, 1));
        }

        [Fact]
        public void APlayerLeavingTheLobby_IsToldItLeft()
        {
            var survivor = Enter(Survivor, 5);

            // Event code 1 carrying a PingMonitor makes the player leave, and the lobby answers it
            // with event code 3.
            PhotonServer.RaiseEvent(survivor.Actor, 1, new PingMonitor().ToByteArray());

            Assert.True(WaitFor(() => survivor.Events.Any(e => e.Key == 3), 1));
        }

        [Fact]
        public void APlayerWhoLeftWhileWaitingLonger_IsNotMatchedIntoAGroup()
        {
            var left = Enter(Survivor, 5);
            // Ten seconds on the timer move the first survivor on from the queue before the second
            // survivor enters.
            Pass(10);
            var waiting = Enter(2, 5);
            PhotonServer.RaiseEvent(left.Actor, 1, new PingMonitor().ToByteArray());
            Assert.True(WaitFor(() => left.Events.Any(e => e.Key == 3), 1));

            var maniac = Enter(Maniac, 5);

            Assert.True(WaitFor(() => maniac.Updates.Any(update => update.Players.Any(player => player.UserId == waiting.UserId)), 3));
            // The survivor that left must never show up in the maniac's group updates.
            Assert.DoesNotContain(maniac.Updates, update => update.Players.Any(player => player.UserId == left.UserId));
        }
    }
}
