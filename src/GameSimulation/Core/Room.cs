using System.Collections.Generic;
using System.Linq;
using GameCore.Data;
using GameCore.Tools;

namespace GameSimulation.Core {
    public class Room : System.IDisposable {
        /// <summary>
        /// Registry of live rooms by id. Dispose removes the entry, so GetRoomByRoomId returns null
        /// for a disposed room.
        /// </summary>
        static readonly Dictionary<string, Room> _roomsByRoomId = new Dictionary<string, Room>();
        static int Count = 0;

        public static Room GetRoomByRoomId(string roomId)
        {
            return _roomsByRoomId.ContainsKey(roomId) ? _roomsByRoomId[roomId] : null;
        }

        /// <summary>
        /// Counts only rooms with more than one player, so a room holding a single player adds 0.
        /// </summary>
        public static int CountRooms {
            get { return _roomsByRoomId.Sum(entry => {
                    if (!entry.Value.Disposed && entry.Value.players.Count > 1)
                        return 1;
                    return 0;
                });
            }
        }

        public static int CountPlayersInRooms {
            get { return _roomsByRoomId.Sum(entry => {
                    if (entry.Value.Disposed)
                        return 0;

                    return entry.Value.players.Count(pl => pl.active && !pl.IsEndedGame);
                });
            }
        }
        
        public static int CountBotsInRooms {
            get {
                return _roomsByRoomId.Sum(entry => {
                    if (entry.Value.Disposed)
                        return 0;
                    return entry.Value.players.Count(pl => pl.active && !pl.IsEndedGame && pl.isBot);
                });
            }
        }
        
        public static int CountLeaversInRooms {
            get {
                return _roomsByRoomId.Sum(entry => {
                    if (entry.Value.Disposed)
                        return 0;
                    return entry.Value.players.Count(pl => pl.active && pl.isLeaver);
                });
            }
        }

        public string RoomId { get; private set; }
        public Map Map { get; private set; }

        private readonly List<PlayerData> _players;

        public List<PlayerData> players
        {
            get { return _players; }
        }

        /// <summary>
        /// Caps per role: 4 Survivor plus 1 Maniac gives 5, the count IsFull checks. HasSlot indexes
        /// this dictionary directly, so a role missing from it throws KeyNotFoundException.
        /// </summary>
        Dictionary<Role, int> slots = new Dictionary<Role, int>()
        {
            {Role.Survivor, 4},
            {Role.Maniac, 1},
        };

        bool _started = false;

        public bool HasSlot(Role role)
        {
            return _players.Count(pl => pl.role == role) < slots[role];
        }

        public bool IsFull
        {
            get { return _players.Count == 5; }
        }
        
        public RoomState RoomState
        {
            get {
                if (_started)
                    return RoomState.Started;
                if (!IsFull)
                    return RoomState.WaitingForJoin;
                // Ready only when the room is full and no player is NotReady. Before Start, any
                // NotReady player keeps the room at WaitingForReady.
                return _players.FirstMatch(pl=>pl.ready==PlayerReadyState.NotReady) == null ? RoomState.Ready : RoomState.WaitingForReady;
            }
        }
        
        public Room(Map map)
        {
            Map = map;
            // The counter suffix keeps ids distinct within this process, e.g. a 32-character hex
            // Guid followed by "7" for the seventh room.
            RoomId = System.Guid.NewGuid().ToString("N") + (++Count);
            _roomsByRoomId.Add(RoomId, this);
            _players = new List<PlayerData>();
            _reservedTokens = new Dictionary<string, long>();
        }

        public bool Disposed { get; private set; }

        /// <summary>
        /// Safe to call more than once; only the first call removes the room from the registry.
        /// </summary>
        public void Dispose()
        {
            if (Disposed)
                return;
            Disposed = true;
            _roomsByRoomId.Remove(RoomId);
            _players.Clear();
            _reservedTokens.Clear();
        }

        /// <summary>
        /// Returns false instead of throwing when the userId is already present or the role is at
        /// its cap.
        /// </summary>
        public bool AddPlayer(PlayerData player)
        {
            var playerWithSameUserId = _players.FirstMatch(pl => pl.userId == player.userId);

            if (playerWithSameUserId != null)
                return false;

            if (!HasSlot(player.role))
                return false;

            _players.Add(player);
            return true;
        }

        public void RemovePlayer(long userId)
        {
            var player = _players.FirstMatch(pl => pl.userId == userId);
            if (player == null)
                return;
            _players.Remove(player);
        }

        private readonly Dictionary<string, long> _reservedTokens;

        /// <summary>
        /// Maps the token to the player's userId. Dictionary.Add throws if the same token string is
        /// produced twice.
        /// </summary>
        public string GetGameToken(PlayerData player)
        {
            var token = System.Guid.NewGuid().ToString("N") + player.actorNr;
            _reservedTokens.Add(token, player.userId);
            return token;
        }

        /// <summary>
        /// Fails if the token is unknown or the player was removed after the token was issued. On
        /// success it rebinds actorNr, which PlayerReady uses to find the player.
        /// </summary>
        public bool UseGameToken(string token, int actorNr)
        {
            if (!_reservedTokens.ContainsKey(token))
                return false;

            var player = _players.FirstMatch(pl => pl.userId == _reservedTokens[token]);
            if (player == null)
                return false;
            player.actorNr = actorNr;
            return true;
        }

        public void PlayerReady(int actorNr)
        {
            var player = _players.FirstMatch(pl => pl.actorNr == actorNr);
            if (player == null)
                return;
            player.ready = PlayerReadyState.Ready;
        }

        public void Start()
        {
            _started = true;
        }
    }
}
