/*
 * Matches queued players into groups of four survivors and one maniac and sends each full group to
 * a new room on a randomly picked map. Each LobbyPlayer starts alone in its own LobbyGroup; each
 * call to CheckRooms merges groups whose ranks are close enough, fills groups of newbie players
 * with generated bots, counts filled groups down and then launches them. Clients learn about
 * roster changes, leaves and room joins through the host's BroadcastEvent. Most access to the
 * player list goes through the static sync lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameCore.Data;
using GameCore.Tools;
using GameSimulation.Utils;
using Google.Protobuf;
using UnityEngineRef;

namespace GameSimulation.Core
{
    public class Lobby
    {
        /// <summary>
        /// Receives every event this lobby sends, addressed by a list of actor numbers.
        /// </summary>
        private IGameHost _gameHost;
        private List<Map> _availableMaps;
        private List<string> _nicknames;
        /// <summary>
        /// Players still waiting; an entry is removed when the player leaves or when its group is
        /// sent to a room.
        /// </summary>
        private List<LobbyPlayer> _players = new List<LobbyPlayer>();
        /// <summary>
        /// Once false, CheckRooms returns at once, so no matching or launching happens, while
        /// players can still be added and removed.
        /// </summary>
        private bool _enabled = true;
        public Lobby(IGameHost gameHost, List<Map> maps, List<string> nicknames)
        {
            _gameHost = gameHost;
            _availableMaps = maps;
            _nicknames = nicknames;
        }

        /// <summary>
        /// A user already queued is ignored; otherwise the player gets a starting rank range of 3
        /// and a new group of its own.
        /// </summary>
        public void AddPlayer(PlayerData player)
        {
            lock (sync)
            {
                if (_players.Any(lp => lp.Player.userId == player.userId)) return;
                var lobbyPlayer = new LobbyPlayer(player, 3);
                _players.Add(lobbyPlayer);
            }
        }

        /// <summary>
        /// Drops the player from the queue and from its group without sending any event; an unknown
        /// id does nothing.
        /// </summary>
        public void RemovePlayer(long userId)
        {
            lock (sync)
            {
                var lp = _players.FirstMatch(p => p.Player.userId == userId);
                if (lp == null) return;
                _players.Remove(lp);
                lp.Leave();
            }
        }

        public void TryLeave(long userId)
        {
            lock (sync)
            {
                var lp = _players.FirstMatch(p => p.Player.userId == userId);
                if (lp == null) return;
                // A player whose group has already been started cannot leave this way.
                if (lp.IsReady) return;
                _players.Remove(lp);
                lp.Leave();
                // Only the leaving player's own actor receives the Leave event.
                _gameHost.BroadcastEvent(new List<int> {lp.Player.actorNr}, (byte) Event.Lobby.Leave, null);
            }
        }

        public void DisableLobby()
        {
            _enabled = false;
        }

        /// <summary>
        /// Adds bots to the user's group until it holds four survivors and one maniac, then sets
        /// its launch countdown to 3.
        /// </summary>
        public void FillRoom(long userId)
        {
            var lp = _players.FirstMatch(p => p.Player.userId == userId);
            if (lp == null) return;
            var random = new Random();
            while (!lp.Group.IsFilled)
            {
                // A bot is built as a maniac only while the group has no maniac yet; after that,
                // every later bot is built as a survivor.
                var maniac = lp.Group.Maniacs == 0;
                // Random.Next excludes its upper bound, so the offset is -3 to 2; for a level 10
                // player and an offset of -3 the bot gets level 7, rank 21 and skillLevel 2, and a
                // level 1 player's bots are clamped up to level 1.
                var playerLevel = lp.Player.level + random.Next(-3, 3);
                playerLevel = Mathf.Clamp(playerLevel, 1, 30);
                var group = lp.Group;
                var bot = new PlayerData
                {
                    userId = random.Next(1, 10000),
                    characterId = maniac ? random.Next(101, 103) : random.Next(1, 7),
                    actorNr = ++_actorNr,
                    rank = playerLevel * 3,
                    level = playerLevel,
                    skillLevel = playerLevel / 3,
                    username = _nicknames.Random(),
                    isBot = true,
                    aiLevel = maniac ? random.Next(1, 9) : random.Next(1, 4),
                    aiRole = (AIRole) (maniac ? 0 : random.Next(1, 5)),
                    ready = true
                };
                group.Join(new LobbyPlayer(bot, 3));
            }

            lp.Group.StepsBeforeLaunch = 3;
        }

        /// <summary>
        /// Static, so every Lobby instance shares this one lock; C# locks are re-entrant, so the
        /// locks taken again inside AcknowledgePlayers and JoinGroup don't block CheckRooms.
        /// </summary>
        private static object sync = new object();

        /// <summary>
        /// Pre-incremented per bot, so bot actor numbers start at 10001.
        /// </summary>
        private int _actorNr = 10000;

        /// <summary>
        /// Runs three passes: merge compatible groups, then tell each group its roster and count
        /// filled groups down, then widen every player's range and launch groups whose countdown
        /// has reached zero.
        /// </summary>
        public void CheckRooms()
        {
            if (!_enabled) return;
            lock (sync)
            {
                for (var i = 0; i < _players.Count; i++)
                {
                    var ply1 = _players[i];
                    if (ply1.Group.IsFilled) continue;
                    // Newbies are never paired with other players; their group is completed with
                    // bots instead.
                    if (ply1.Player.newbie)
                    {
                        FillRoom(ply1.Player.userId);
                        continue;
                    }

                    for (var j = i + 1; j < _players.Count; j++)
                    {
                        var ply2 = _players[j];
                        if (ply2.Group.IsFilled || ply2.Group.HasBusyManiac) continue;
                        if (ply2.Player.newbie) continue;
                        // Example: ranks 30 and 34 give a gap of 4, which merges when both ranges
                        // are 3 (sum 6) but not when both are 2 (4 is not below 4).
                        var rankGap = Math.Abs(ply1.Player.rank - ply2.Player.rank);
                        var rankRange = ply1.Range + ply2.Range;
                        if (rankGap >= rankRange) continue;
                        ply1.Group.Absorb(ply2.Group);
                        // Every merge restarts the countdown, so a group launches only after a few
                        // calls pass with no new member.
                        ply1.Group.StepsBeforeLaunch = 3;
                    }
                }

                // Several players share one group, so the list makes sure each group is
                // acknowledged and counted down only once per call.
                var groups = new List<LobbyGroup>();
                for (var i = 0; i < _players.Count; i++)
                {
                    var group = _players[i].Group;
                    if (groups.Contains(group))
                        continue;
                    groups.Add(group);
                    AcknowledgePlayers(group);
                    if (group.IsFilled)
                    {
                        group.StepsBeforeLaunch--;
                    }
                }

                for (var i = 0; i < _players.Count; i++)
                {
                    var lp = _players[i];
                    // Each call widens the player's range over time, so players left unmatched can
                    // later match wider rank gaps.
                    lp.Upgrade();
                    if (!lp.Group.IsFilled) continue;

                    if (lp.Group.StepsBeforeLaunch > 0) continue;

                    lp.Group.Start();
                    JoinGroup(lp.Group);
                    // JoinGroup removed the current player from _players, so the index steps back
                    // to look at the slot again.
                    i--;
                }
            }
        }

        public void FillStats(StatsCache stats)
        {
            lock (sync)
            {
                // Players whose role is neither value are not counted in either figure.
                stats.maniacsInLobby = _players.Count(pl => pl.Player.role == Role.Maniac);
                stats.survivorsInLobby = _players.Count(pl => pl.Player.role == Role.Survivor);
            }
        }

        /// <summary>
        /// Sends the whole current roster of the group to each of its members' actors.
        /// </summary>
        private void AcknowledgePlayers(LobbyGroup group)
        {
            lock (sync)
            {
                var ack = new UpdateRoom();
                foreach (var p in group.Players)
                    ack.Players.Add(new UpdateRoom.Types.PlayerData
                    {
                        UserId = p.Player.userId,
                        CharacterId = p.Player.characterId,
                        Rank = p.Player.rank,
                        Level = p.Player.level,
                        Name = p.Player.username
                    });
                var actors = group.Players.ConvertAll(pl => pl.Player.actorNr);
                _gameHost.BroadcastEvent(actors, (byte) Event.Lobby.Update, ack);
            }
        }

        /// <summary>
        /// Each launched group gets its own new room on a randomly picked map, and its players
        /// leave the queue.
        /// </summary>
        private void JoinGroup(LobbyGroup group)
        {
            lock (sync)
            {
                var roomMap = _availableMaps.Random();
                var room = new Room(roomMap);
                foreach (var lp in group.Players)
                {
                    JoinPlayerToRoom(lp.Player, room);
                    _players.Remove(lp);
                }
            }
        }

        private void JoinPlayerToRoom(PlayerData player, Room room)
        {
            room.AddPlayer(player);

            var info = new JoinRoom
            {
                Token = room.GetGameToken(player),
                RoomId = room.RoomId,
                Map = (int) room.Map
            };
            _gameHost.BroadcastEvent(new List<int> {player.actorNr}, (byte) Event.Lobby.Join, info);
            // The player's actor number is used for the Join event first and only then reset to
            // -1.
            player.actorNr = -1;
        }
    }
}
