using System.Collections.Generic;
using System.Linq;
using GameCore.Data;
using GameCore.Multiplayer;
using GameCore.Net.Rest.Server;
using GameCore.Tools;
using GameSimulation.Core.Lobby;

namespace GameSimulation.Core
{
    /// <summary>
    /// The Photon plugin of the "Lobby" room: it runs the Lobby and passes it the lobby events of the
    /// players (the actor's nickname is the user id). The lobby locks its own entry points, so the backend's
    /// answers are taken on the thread that got them.
    /// </summary>
    public class MatchmakingPlugin : PluginGameHost, IRoomPlugin
    {
        public Lobby.Lobby Lobby { get; private set; }

        public void OnCreate(IPluginHost room)
        {
            Room = room;
            // The bots take the names of the process's username list.
            var nicknames = Usernames.Instance != null ? Usernames.Instance.names.ToList() : new List<string>();
            // The lobby's waits run on the server's clock.
            Lobby = new Lobby.Lobby(this, new GameTimer(() => room.ServerTime), EnumUtil.GetValues<Map>().ToList(), nicknames);
        }

        public void OnJoin(PluginActor actor)
        {
        }

        public void OnLeave(PluginActor actor)
        {
            Lobby.RemovePlayer(long.Parse(actor.NickName));
        }

        public void OnEvent(PluginActor actor, byte eventCode, object content)
        {
            switch (eventCode)
            {
                case 3: // join lobby
                    var join = JoinLobby.Parser.ParseFrom((byte[]) content);
                    // The backend tells the user of the client's token before the lobby takes the player.
                    GetUserInfo(join.Token, () =>
                    {
                        Lobby.AddPlayer(CreatePlayer(actor, join));
                        // The client watches its ping while it waits, and leaves when it stays too high.
                        BroadcastEvent(new List<int> { actor.ActorNr }, 4, new PingMonitoringParameters
                        {
                            TimeToPingMonitoring = LobbyParameters.TimeToPingMonitoring,
                            CapasityOfPingsLinkedList = LobbyParameters.CapasityOfPingsLinkedList,
                            MaxAveragePing = LobbyParameters.MaxAveragePing,
                            MaxCountOfExceeding = LobbyParameters.MaxCountOfExceeding
                        });
                    });
                    break;
                case 1: // leave lobby
                    Lobby.TryLeave(long.Parse(actor.NickName));
                    break;
                case 2: // start the game now, filling the group
                    Lobby.FillRoom(long.Parse(actor.NickName));
                    break;
            }
        }

        public void OnClose()
        {
            Lobby.DisableLobby();
        }

        /// <summary>
        /// The player with the chosen character as the user's state has it (level 1 when the state is not
        /// known).
        /// </summary>
        private PlayerData CreatePlayer(PluginActor actor, JoinLobby join)
        {
            var userId = long.Parse(actor.NickName);
            var user = UsersStatesCache.Inst.Get(userId);
            StateCharacter character = null;
            if (user != null)
                user.Characters.TryGetValue(join.CharacterId, out character);

            var player = new PlayerData
            {
                userId = userId,
                actorNr = actor.ActorNr,
                username = user != null ? user.Name : actor.NickName,
                characterId = join.CharacterId,
                level = character != null ? character.Level : 1,
                league = character != null ? character.League : 0,
                skillLevel = character != null ? character.SkillLevel : 0,
                slots = character != null ? character.Slots : 0,
                goldLimit = user != null ? user.DailyGoldAvailable : 0,
                newbie = user != null && user.Newbie
            };
            if (character != null)
                foreach (var item in character.Items)
                    player.items.Add(new ItemSlot
                    {
                        item = item.Id,
                        count = item.Count,
                        unlimited = item.Unlimited,
                        level = user.ItemLevels.ContainsKey(item.Id) ? user.ItemLevels[item.Id] : 1
                    });
            return player;
        }
    }
}
