/*
 * Runs matchmaking that gathers one maniac and four survivors into a LobbyGroup and hands each
 * full group to a new Room. AddPlayer registers clients: a maniac joins or founds a group in
 * lobbyGroups, and a survivor waits in a per-level queue. Each survivor's LobbyPlayer timer later
 * moves it to the priority queue and then into a survivor-founded priority group. One background
 * thread runs a matchmaking pass every second, pulling queued players into groups starting nearest
 * each group's base level. A second thread calls Timer.Tick every 500 ms, and the player and group
 * countdowns subscribe to that timer's tick stream; they call back into the lobby through its
 * methods that lock sync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Google.Protobuf;
using GameCore.Data;
using GameCore.Tools;
using GameCore.Tools;
using GameSimulation.Utils;

namespace GameSimulation.Core.Lobby
{
    public class Lobby : ILobby
    {
        /// <summary>
        /// When true, a group whose wait runs out is topped up with bots, including a maniac bot if
        /// it has none; when false, its players are sent away with a message and the group is
        /// dissolved.
        /// </summary>
        public static bool AllowBots = false;
        
        public GameTimer Timer { get; private set; }

        private IGameHost gameHost;

        /// <summary>
        /// Name pool handed to bots created for short groups.
        /// </summary>
        private List<string> nicknames;
        private bool enabled = true;

        private object sync = new object();


        /// <summary>
        /// Also the running source of bot identities: each LobbyBot.CreateBot call increments it
        /// through ref and uses its negation as userId and actorNr, so bot ids here are negative
        /// and do not repeat.
        /// </summary>
        private int botActorNr = 0; //количество ботов

        /// <summary>
        /// These count only real players: AddPlayer raises them, the private RemovePlayer lowers
        /// them and skips bots, and FillStats reports them.
        /// </summary>
        private int maniacsInLobbyCounter = 0;
        private int survivorsInLobbyCounter = 0;

        //"игроки лобби" - клиенты
        private Dictionary<long, LobbyPlayer> players = new Dictionary<long, LobbyPlayer>();

        //очередь, в которой находятся игроки перед перемещением в очередь их lobbyGroup
        private Dictionary<int, LinkedList<LobbyPlayer>> queueOfPriorityPlayers = new Dictionary<int, LinkedList<LobbyPlayer>>();
        //очередь, в которой находятся игроки перед перемещением их в очередь их lobbyGroup
        private Dictionary<int, LinkedList<LobbyPlayer>> queueOfPlayers = new Dictionary<int, LinkedList<LobbyPlayer>>();

        //таблица priorityLobbyGroups (ключ - userId упрощенного игрока (без маньяка))
        private Dictionary<long, LobbyGroup> priorityLobbyGroups = new Dictionary<long, LobbyGroup>();
        //очередь, в которой хранится группа priorityLobbyGroups (ключ - userId упрощенного игрока (без маньяка))
        private List<long> queueOfPriorityLobbyGroups = new List<long>();

        //таблица lobbyGroups (ключ - userId маньяка)
        private Dictionary<long, LobbyGroup> lobbyGroups = new Dictionary<long, LobbyGroup>();
        //очередь, в которой хранится группа lobbyGroups (ключ - userId маньяка)
        private List<long> queueOfLobbyGroups = new List<long>();

        private List<Map> availableMaps;

        private Thread matchmakingThread;
        private Thread timerThread;

        /// <summary>
        /// Both loops start at once, so the lobby is matching as soon as it is constructed; each
        /// loop ends at its next check of enabled after DisableLobby.
        /// </summary>
        public Lobby(IGameHost gameHost, GameTimer gameTimer, List<Map> maps, List<string> nicknames)
        {
            this.gameHost = gameHost;
            Timer = gameTimer;
            availableMaps = maps;
            this.nicknames = nicknames;
            matchmakingThread = new Thread(Matchmaking) { IsBackground = true };
            matchmakingThread.Start();

            timerThread = new Thread(TimerTick) { IsBackground = true };
            timerThread.Start();
        }

        /// <summary>
        /// This only stops the two loops at their next iteration; groups and players already
        /// waiting are left as they are.
        /// </summary>
        public void DisableLobby()
        {
            enabled = false;
        }
        
        //регистрация в лобби
        public void AddPlayer(PlayerData player)
        {
            lock (sync)
            {

                // A second registration with the same userId is ignored, so one client never holds
                // two LobbyPlayers.
                if (players.ContainsKey(player.userId))
                    return;

                var pkg = new UpdateRoom();
                pkg.Players.Add(new UpdateRoom.Types.PlayerData
                {
                    UserId = player.userId,
                    CharacterId = player.characterId,
                    Rank = player.league,
                    Level = player.level,
                    Name = player.username
                });

                // The joining client is sent only its own entry here; the full roster reaches it
                // later through AcknowledgePlayers once it sits in a group.
                gameHost.BroadcastEvent(new List<int>() { player.actorNr }, (byte)GameOperationCode.UpdateRoom, pkg);

                var lobbyPlayer = new LobbyPlayer(this, player);
                players[player.userId] = lobbyPlayer;

                // A maniac first tries to take over a queued group whose maniac has left and whose
                // level range covers its level; only when none fits does it found a new group
                // keyed by its own userId.
                if (player.IsManiac)
                {
                    var result = CheckGroups(lobbyPlayer, lobbyGroups, queueOfLobbyGroups);
                    // The ContainsKey check keeps an existing entry under this userId from being
                    // overwritten; in that case the maniac is neither grouped nor counted.
                    if (!result && !lobbyGroups.ContainsKey(player.userId))
                    {
                        var lobbyGroup = new LobbyGroup(this, lobbyPlayer);
                        lobbyGroups[player.userId] = lobbyGroup;
                        queueOfLobbyGroups.Add(player.userId);

                        maniacsInLobbyCounter++;
                    }
                    else if (result)
                    {
                        maniacsInLobbyCounter++;
                    }
                }
                else
                {
                    // Survivors start in the ordinary level queue. The true flag is what counts
                    // them, because later moves between queues reuse AddInQueue without it.
                    AddInQueue(lobbyPlayer, queueOfPlayers, true);
                }

            }
        }

        /// <summary>
        /// Appends to the first-in-first-out list for the player's level and creates the list on
        /// first use; SearchPlayers takes from the front, so earlier arrivals are matched first.
        /// </summary>
        private void AddInQueue(LobbyPlayer lobbyPlayer, IDictionary<int, LinkedList<LobbyPlayer>> queueOfPlayers, bool isNewPlayer = false)
        {
            if (queueOfPlayers.ContainsKey(lobbyPlayer.Player.level))
                queueOfPlayers[lobbyPlayer.Player.level].AddLast(lobbyPlayer);
            else
            {
                var queue = new LinkedList<LobbyPlayer>();
                queue.AddFirst(lobbyPlayer);
                queueOfPlayers[lobbyPlayer.Player.level] = queue;
            }

            if (isNewPlayer)
                survivorsInLobbyCounter++;
        }

        //того, кто закрыл окно, нужно удалить
        public void RemovePlayer(long userId)
        {
            // This path removes a client even from a group that is starting. Leave runs the
            // LobbyPlayer's Leave state, which drops it from its group, both queues and players,
            // and disposes it.
            lock (sync)
            {
                if (players.ContainsKey(userId))
                    players[userId].Leave();
            }
        }

        /// <summary>
        /// This is the last step of every removal path. It adjusts the counters for real players,
        /// drops the entry and disposes the LobbyPlayer, which ends its timer subscription. Bots
        /// are never registered in players, so for them it returns at the first check.
        /// </summary>
        private void RemovePlayer(LobbyPlayer lobbyPlayer)
        {
            if (!players.ContainsKey(lobbyPlayer.Player.userId))
                return;

            if (!lobbyPlayer.Player.isBot)
            {
                if (lobbyPlayer.Player.IsManiac)
                    maniacsInLobbyCounter--;
                else
                    survivorsInLobbyCounter--;
            }

            players.Remove(lobbyPlayer.Player.userId);
            lobbyPlayer.Dispose();
        }

        //закрытие окна (продолжаем ждать другого игрока)
        public void TryLeave(long userId)
        {
            lock (sync)
            {
                // The call is ignored for unknown ids and once the player's group has IsStartGame
                // set, which keeps that group intact for StartGame.
                if (!players.ContainsKey(userId) || players.ContainsKey(userId) &&
                    players[userId].LobbyGroup != null && players[userId].LobbyGroup.IsStartGame)
                    return;

                // actorNr is read before removal because the players entry is gone afterwards; the
                // Leaved event then confirms the leave to that client.
                int actorNr = players[userId].Player.actorNr;
                RemovePlayer(userId);
                gameHost.BroadcastEvent(new List<int>() { actorNr }, (byte)GameOperationCode.Leaved, null);
            }
        }


        /// <summary>
        /// On each pass, priority groups get first pick of the priority queue; both passes run
        /// under one hold of sync.
        /// </summary>
        public void Matchmaking()
        {
            while (enabled)
            {
                lock (sync)
                {
                    CheckGroups(priorityLobbyGroups, queueOfPriorityLobbyGroups);
                    CheckGroups(lobbyGroups, queueOfLobbyGroups);
                }

                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// This runs outside sync. Listeners on the timer's tick stream take the lock themselves
        /// through the lobby methods they call.
        /// </summary>
        public void TimerTick()
        {
            while (enabled)
            {
                Timer.Tick();
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Each queued group is filled from the priority queue first. Maniac-founded groups then
        /// also draw from the ordinary queue, while priority groups never do. A group that becomes
        /// full goes to JoinPlayersToRoom, which also takes it off the queue.
        /// </summary>
        private void CheckGroups(Dictionary<long, LobbyGroup> lobbyGroups, List<long> queueOfLobbyGroups)
        {
            for (var i = 0; i < queueOfLobbyGroups.Count; i++)
            {
                var group = lobbyGroups[queueOfLobbyGroups[i]];

                SearchPlayers(group, queueOfPriorityPlayers);
                if (!group.GroupIsPriority)
                    SearchPlayers(group, queueOfPlayers);

                if (group.IsFilled)
                    JoinPlayersToRoom(group);
            }
        }

        /// <summary>
        /// Places one arriving player into the first queued group, in queue order, whose current
        /// range contains its level; a maniac skips groups that already have one. For example, a
        /// group with range (4, 6) accepts levels 4, 5 and 6. It returns false when nothing fits,
        /// so the caller can found a group.
        /// </summary>
        private bool CheckGroups(LobbyPlayer lobbyPlayer, Dictionary<long, LobbyGroup> lobbyGroups, List<long> queueOfLobbyGroups)
        {
            for (var i = 0; i < queueOfLobbyGroups.Count; i++)
            {
                var group = lobbyGroups[queueOfLobbyGroups[i]];

                if (lobbyPlayer.Player.IsManiac && group.Maniac != null)
                    continue;

                var baseLvl = group.RangeOfParameterForSearch.Item1;
                var maxLvl = group.RangeOfParameterForSearch.Item2;
                if (lobbyPlayer.Player.level < baseLvl || lobbyPlayer.Player.level > maxLvl)
                    continue;
                
                lobbyPlayer.JoinLobby(group);

                if (group.IsFilled)
                    JoinPlayersToRoom(group);
                
                return true;
            }
            return false;
        }

        /// <summary>
        /// Visits each level of the group's range once, starting at BaseParameterForSearch and
        /// zig-zagging outward. At each level it moves players from the front of that level's list
        /// into the group until the group is full. For base 5 and range (3, 7) the order is 5, 6,
        /// 4, 7, 3; for base 4 and range (2, 6) it is 4, 3, 5, 2, 6.
        /// </summary>
        private void SearchPlayers(LobbyGroup lobbyGroup, Dictionary<int, LinkedList<LobbyPlayer>> queueOfPlayers)
        {
            var baseLvl = lobbyGroup.RangeOfParameterForSearch.Item1;
            var maxLvl = lobbyGroup.RangeOfParameterForSearch.Item2;
            var correctedBaseParameterForSearchPlayers = lobbyGroup.BaseParameterForSearch;

            var range = maxLvl - baseLvl;
            // The sign is set opposite to the first step's direction because it is flipped before
            // use, so odd bases step up first and even bases step down first.
            var firstLvlAfterMultiply = lobbyGroup.BaseParameterForSearch % 2 == 1 ? 1 : -1;
            var signFlag = true;

            for (var lvlCounter = 0; lvlCounter <= range; lvlCounter++)
            {
                if (signFlag)
                {
                    firstLvlAfterMultiply *= -1;
                    correctedBaseParameterForSearchPlayers = correctedBaseParameterForSearchPlayers + lvlCounter * firstLvlAfterMultiply;
                    var boundaryCheck = correctedBaseParameterForSearchPlayers;
                    // A zig-zag step that leaves the range is replaced by the level one step back
                    // toward the range from that out-of-range value. Clearing signFlag then makes
                    // the remaining iterations move one level at a time in that direction.
                    if (boundaryCheck < baseLvl || boundaryCheck > maxLvl)
                    {
                        firstLvlAfterMultiply = boundaryCheck < baseLvl ? 1 : -1;
                        boundaryCheck = correctedBaseParameterForSearchPlayers + firstLvlAfterMultiply;
                        signFlag = false;
                    }
                    correctedBaseParameterForSearchPlayers = boundaryCheck;
                }
                else
                {
                    correctedBaseParameterForSearchPlayers = correctedBaseParameterForSearchPlayers + firstLvlAfterMultiply;
                }

                if (!queueOfPlayers.ContainsKey(correctedBaseParameterForSearchPlayers))
                    continue;

                // JoinLobby marks the player ready, so IsFilled can turn true inside this loop and
                // stop it mid-list.
                while (!lobbyGroup.IsFilled && queueOfPlayers[correctedBaseParameterForSearchPlayers].Any())
                {
                    queueOfPlayers[correctedBaseParameterForSearchPlayers].First().JoinLobby(lobbyGroup);
                    queueOfPlayers[correctedBaseParameterForSearchPlayers].RemoveFirst();
                }
                // Empty level lists are dropped, so ContainsKey on a queue means at least one
                // player is waiting at that level.
                if (!queueOfPlayers[correctedBaseParameterForSearchPlayers].Any())
                    queueOfPlayers.Remove(correctedBaseParameterForSearchPlayers);
                if (lobbyGroup.IsFilled)
                    break;
            }
        }

        public void JoinPlayersToRoom(LobbyGroup lobbyGroup)
        {
            lock (sync)
            {
                // Marking start first lets the group timer begin its countdown to StartGame, and
                // also blocks TryLeave; a dissolved group stops its timer, so it starts nothing.
                lobbyGroup.IsStartGame = true;
                // The group leaves the matchmaking queue before any filling, so later passes and
                // arriving players no longer see it.
                RemoveGroupFromQueue(lobbyGroup.Id, lobbyGroup.GroupIsPriority);
                // A full group only waits for its StartGame countdown; a short group is topped up
                // or dissolved here.
                if (!lobbyGroup.IsFilled)
                {
                    if (AllowBots)
                    {
                        AddBotsInLobbyGroup(lobbyGroup);
                    }
                    else
                    {
                        // Without bots, each member is unregistered and disposed, then told
                        // through ServerCustomMessage that no suitable players were found. The
                        // private RemovePlayer does not touch group.Players, so this index loop
                        // sees a stable list.
                        var actors = new List<int>();
                        for (int i = 0; i < lobbyGroup.Players.Count; i++)
                        {
                            var lbsPlayer = lobbyGroup.Players[i];
                            actors.Add(lbsPlayer.Player.actorNr);
                            RemovePlayer(lbsPlayer);
                        }
                    
                        gameHost.BroadcastEvent(actors, (int) GameOperationCode.ServerCustomMessage, 
                            new ServerCustomMessage()
                            {
                                Title = "Переход в оффлайн",
                                Description = "Не нашлось подходящих игроков для совместной игры",
                            });
                        lobbyGroup.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// The group's timer calls this after its countdown. It creates a Room on a map from
        /// availableMaps.Random(), sends each member its join data, then unregisters and disposes
        /// every member and the group.
        /// </summary>
        public void StartGame(LobbyGroup lobbyGroup)
        {
            lock (sync)
            {
                var room = new Room(availableMaps.Random());
                foreach (var lobbyPlayer in lobbyGroup.Players)
                {
                    JoinPlayerToRoom(lobbyPlayer.Player, room);
                    RemovePlayer(lobbyPlayer);
                }

                lobbyGroup.Dispose();
            }
        }

        /// <summary>
        /// Setting actorNr to -1 after the Join event marks the client as handed off, so
        /// AcknowledgePlayers no longer addresses it.
        /// </summary>
        private void JoinPlayerToRoom(PlayerData player, Room room)
        {
            room.AddPlayer(player);
            var pkg = new JoinRoom
            {
                Token = room.GetGameToken(player),
                RoomId = room.RoomId,
                Map = (int) room.Map,
            };

            gameHost.BroadcastEvent(new List<int>() { player.actorNr }, (byte)GameOperationCode.Join, pkg);
            player.actorNr = -1;
        }

        /// <summary>
        /// LobbyGroup calls this when its last player leaves, and JoinPlayersToRoom calls it too;
        /// the flag picks which table and queue hold the group.
        /// </summary>
        public void RemoveGroupFromQueue(long lobbyGroupId, bool groupIsPriority)
        {
            lock (sync)
            {
                if (groupIsPriority)
                    RemoveGroupFromQueue(lobbyGroupId, priorityLobbyGroups, queueOfPriorityLobbyGroups);
                else
                    RemoveGroupFromQueue(lobbyGroupId, lobbyGroups, queueOfLobbyGroups);
            }
        }

        /// <summary>
        /// Removing an id that is not present has no effect, so repeated calls change nothing.
        /// </summary>
        private void RemoveGroupFromQueue(long lobbyGroupId, Dictionary<long, LobbyGroup> lobbyGroups, List<long> queueOfLobbyGroups)
        {
            if (lobbyGroups.ContainsKey(lobbyGroupId))
            {
                lobbyGroups.Remove(lobbyGroupId);
                queueOfLobbyGroups.Remove(lobbyGroupId);
            }
        }


        /// <summary>
        /// A missing maniac is supplied first, since IsFilled requires one. Survivor bots are then
        /// added until IsFilled holds. Bots are made around the group's base level and join
        /// directly, without entering players or any queue.
        /// </summary>
        private void AddBotsInLobbyGroup(LobbyGroup lobbyGroup)
        {
            if (lobbyGroup.Maniac == null)
                LobbyBot.CreateBot(this, lobbyGroup.BaseParameterForSearch, nicknames, ref botActorNr, true).JoinLobby(lobbyGroup);
            while (!lobbyGroup.IsFilled)
            {
                LobbyBot.CreateBot(this, lobbyGroup.BaseParameterForSearch, nicknames, ref botActorNr).JoinLobby(lobbyGroup);
            }
        }

        
        /// <summary>
        /// A LobbyPlayer's timer calls this when its ordinary wait ends; the player moves to the
        /// end of its level's priority list and is not counted again.
        /// </summary>
        public void AddInQueueOfPriorityPlayers(LobbyPlayer lobbyPlayer)
        {
            lock (sync)
            {
                RemoveFromQueueOfPlayers(lobbyPlayer, queueOfPlayers);
                AddInQueue(lobbyPlayer, queueOfPriorityPlayers);
            }
        }

        /// <summary>
        /// This is reached when a survivor's priority wait ends without a group. It tries the
        /// queued priority groups in order and otherwise founds its own group, whose constructor
        /// joins the player.
        /// </summary>
        public void AddInPriorityLobbyGroup(LobbyPlayer lobbyPlayer)
        {
            lock (sync)
            {
                RemoveFromQueueOfPlayers(lobbyPlayer, queueOfPriorityPlayers);
                if (!CheckGroups(lobbyPlayer, priorityLobbyGroups, queueOfPriorityLobbyGroups) && lobbyPlayer.LobbyGroup == null)
                    CreateLobbyGroup(lobbyPlayer);
            }
        }

        /// <summary>
        /// The group is keyed by its Id, which is the founder's userId, and appended to the
        /// priority queue, where later survivors and matchmaking passes find it.
        /// </summary>
        private void CreateLobbyGroup(LobbyPlayer lobbyPlayer)
        {
            var lobbyGroup = new LobbyGroup(this, lobbyPlayer);
            priorityLobbyGroups[lobbyGroup.Id] = lobbyGroup;
            queueOfPriorityLobbyGroups.Add(lobbyGroup.Id);
        }


        public void RemovePlayerFromQueues(LobbyPlayer lobbyPlayer)
        {
            lock (sync)
            {
                // The call acts only for a player already in the Leave state, so it works solely
                // as the final step of LobbyPlayer's leave handling.
                if (!lobbyPlayer.IsLeave)
                    return;

                // Both level queues are checked, since another player of the same level may sit
                // in the queue that does not hold this one.
                if (queueOfPlayers.ContainsKey(lobbyPlayer.Player.level))
                    RemoveFromQueueOfPlayers(lobbyPlayer, queueOfPlayers);
                if (queueOfPriorityPlayers.ContainsKey(lobbyPlayer.Player.level))
                    RemoveFromQueueOfPlayers(lobbyPlayer, queueOfPriorityPlayers);

                RemovePlayer(lobbyPlayer);
            }
        }

        /// <summary>
        /// LinkedList.Remove on a player that is not in the list has no effect, so calling this for
        /// the other queue changes nothing; an emptied level list is dropped.
        /// </summary>
        private void RemoveFromQueueOfPlayers(LobbyPlayer lobbyPlayer, Dictionary<int, LinkedList<LobbyPlayer>> queue)
        {
            if (!queue.ContainsKey(lobbyPlayer.Player.level))
                return;

            queue[lobbyPlayer.Player.level].Remove(lobbyPlayer);

            if (!queue[lobbyPlayer.Player.level].Any())
                queue.Remove(lobbyPlayer.Player.level);
        }


        /// <summary>
        /// Sends the group's full roster to its members. Actors below zero are skipped, which
        /// covers bots (negative actorNr) and clients already sent to a room (set to -1 in
        /// JoinPlayerToRoom).
        /// </summary>
        public void AcknowledgePlayers(LobbyGroup lobbyGroup)
        {
            lock (sync)
            {
                var pkg = new UpdateRoom();
                var actors = new List<int>();
                foreach (var lobbyPlayer in lobbyGroup.Players)
                {
                    pkg.Players.Add(new UpdateRoom.Types.PlayerData
                    {
                        UserId = lobbyPlayer.Player.userId,
                        CharacterId = lobbyPlayer.Player.characterId,
                        Rank = lobbyPlayer.Player.league,
                        Level = lobbyPlayer.Player.level,
                        Name = lobbyPlayer.Player.username
                    });

                    if (lobbyPlayer.Player.actorNr >= 0)
                    {
                        actors.Add(lobbyPlayer.Player.actorNr);
                    }
                }

                gameHost.BroadcastEvent(actors, (byte) GameOperationCode.UpdateRoom, pkg);
            }
        }

        /// <summary>
        /// Lets a client start its group at once instead of waiting; a short group is then topped
        /// up or dissolved as AllowBots decides. userId must be registered, or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public void FillRoom(long userId)
        {
            lock (sync)
            {
                var lobbyGroup = players[userId].LobbyGroup;
                if (lobbyGroup != null)
                    JoinPlayersToRoom(lobbyGroup);
            }
        }

        /// <summary>
        /// Copies the real-player counters; bots never change them.
        /// </summary>
        public void FillStats(StatsCache stats)
        {
            stats.maniacsInLobby = maniacsInLobbyCounter;
            stats.survivorsInLobby = survivorsInLobbyCounter;
        }
    }
}
