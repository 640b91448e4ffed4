using System;
using System.Collections;
using System.Collections.Generic;
using GameCore.Data;

namespace GameCore.Common.Game.Stats
{
    /// <summary>
    /// What a player has done in the match (synced to the player itself) and the experience and
    /// gold it earns for each stat, with the match's gold and silver rewards.
    /// </summary>
    public class PlayerStats : GameInstanceStateComplex, IEnumerable<KeyValuePair<PlayerStat, PlayerStats.StatReward>>
    {
        /// <summary>
        /// The reward of one stat.
        /// </summary>
        public class StatReward
        {
            public float exp;
            public float gold;
        }

        public PlayerStats(PlayerObject carrier)
        {
            throw new NotImplementedException();
        }

        public void AddStat(PlayerStat stat, float amount)
        {
            throw new NotImplementedException();
        }

        public void Update(float delta)
        {
            throw new NotImplementedException();
        }

        public void EndGame(bool win)
        {
            throw new NotImplementedException();
        }

        public int GetGoldReward()
        {
            throw new NotImplementedException();
        }

        public int GetSilverReward()
        {
            throw new NotImplementedException();
        }

        public IEnumerator<KeyValuePair<PlayerStat, StatReward>> GetEnumerator()
        {
            throw new NotImplementedException();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
