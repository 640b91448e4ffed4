/*
 * Wraps a queued player with a rank-matching range that grows over time and a link to the group it
 * currently belongs to.
 */
using GameCore.Data;

namespace GameSimulation.Core
{
    public class LobbyPlayer
    {
        public readonly PlayerData Player;
        private int _steps;
        public int Range { get; private set; }
        public LobbyGroup Group;
        public bool IsReady => Group.IsReady;

        public LobbyPlayer(PlayerData player, int defaultRange = 0)
        {
            Player = player;
            Range = defaultRange;
            Group = new LobbyGroup();
            // Every player starts in a group, so Group is set right from construction.
            Group.Join(this);
        }

        /// <summary>
        /// The first two calls change nothing; from the third on each call adds 1, so a default
        /// range of 3 becomes 4, then 5.
        /// </summary>
        public void Upgrade()
        {
            _steps++;
            if (_steps < 3) return;
            Range++;
        }

        public void Leave()
        {
            Group.Leave(this);
        }
    }
}
