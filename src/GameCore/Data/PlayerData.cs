using System;
using System.Collections.Generic;
using GameCore.Common.Game.Controller.AI;
using GameCore.Tools;

namespace GameCore.Data
{
    /// <summary>
    /// A player as the lobby, the room and the match see it: who it is (user, Photon actor,
    /// name), the character it plays with its level, rank, league and skill level, the items it
    /// brings, whether it is a bot (and how it plays), and where it is in the room and the match.
    /// </summary>
    [Serializable]
    public class PlayerData
    {
        public long userId;
        public int actorNr;
        public string username;

        public int characterId;
        public int level;
        public int rank;
        public int league;
        public int skillLevel;
        public int slots;
        public List<ItemSlot> items = new List<ItemSlot>();

        /// <summary>
        /// The gold the user can still win today.
        /// </summary>
        public int goldLimit;
        public bool newbie;

        public bool isBot;
        public int aiLevel;
        public AIRole aiRole;

        public PlayerReadyState ready;
        public bool active;
        public bool isLeaver;
        public bool IsEndedGame;

        /// <summary>
        /// The role of the character, from the config.
        /// </summary>
        public Role role
        {
            get { return Config.Inst.Characters[characterId].role; }
        }

        public bool IsManiac
        {
            get { return role == Role.Maniac; }
        }
    }
}
