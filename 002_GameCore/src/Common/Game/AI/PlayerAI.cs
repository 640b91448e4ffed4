using System;
using GameCore.Data;

namespace GameCore.Common.Game.AI
{
    /// <summary>
    /// A bot's mind: from its AI level and role (GameDataStorage) it weighs the actions, picks the
    /// one to run and runs it on the level's ticks while started.
    /// </summary>
    public class PlayerAI : IDisposable
    {
        public readonly PlayerObject Player;

        /// <summary>
        /// Set when the bot must leave the level (it then ignores the others).
        /// </summary>
        public bool EscapeLevelForce;

        /// <summary>
        /// A survivor bot flees (AI_FindSafePlace) while the maniac is this close, until it is this
        /// far plus the delta.
        /// </summary>
        public float AI_FindSafePlaceDistance;
        public float AI_FindSafePlaceDeltaToFinish;

        public PlayerAI(PlayerObject player)
        {
            Player = player;
        }

        public ICell<string> CurrentActionName
        {
            get { throw new NotImplementedException(); }
        }

        public void Start()
        {
            throw new NotImplementedException();
        }

        public void Stop()
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
