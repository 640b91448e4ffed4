/*
 * Tracks one forming match: its players and how many survivors and maniacs it holds, with four
 * survivors and one maniac counting as filled. Join and Leave keep the counts and each player's
 * Group link in step, and any role other than Survivor counts as a maniac. StepsBeforeLaunch is a
 * countdown that Lobby sets and decrements.
 */
using System.Collections.Generic;
using GameCore.Data;

namespace GameSimulation.Core
{
    public class LobbyGroup
    {
        public readonly List<LobbyPlayer> Players;
        public int Survivors;
        public int Maniacs;
        public int StepsBeforeLaunch;
        public bool IsReady { get; private set; }

        public bool IsFilled => Survivors == 4 && Maniacs == 1;
        /// <summary>
        /// True once the group holds both a maniac and at least one survivor; Lobby won't merge
        /// such a group into another.
        /// </summary>
        public bool HasBusyManiac => Maniacs > 0 && Survivors > 0;

        public bool HasSlot(Role role)
        {
            return role == Role.Survivor ? Survivors < 4 : Maniacs < 1;
        }

        public LobbyGroup()
        {
            Players = new List<LobbyPlayer>();
        }

        public void Join(LobbyPlayer player)
        {
            Players.Add(player);
            player.Group = this;
            if (player.Player.role == Role.Survivor)
                Survivors++;
            else
                Maniacs++;
        }

        public void Leave(LobbyPlayer player)
        {
            Players.Remove(player);
            player.Group = null;
            if (player.Player.role == Role.Survivor)
                Survivors--;
            else
                Maniacs--;
        }
        
        public void Absorb(LobbyGroup group)
        {
            // Merging into itself or with a filled group does nothing.
            if (IsFilled || group == this || group.IsFilled) return;
            for (var i = 0; i < group.Players.Count; i++)
            {
                var player = group.Players[i];
                // Players whose role has no free slot stay in their old group.
                if (!HasSlot(player.Player.role)) continue;
                player.Leave();
                Join(player);
                // Leave removed the player from group.Players, so the index steps back to the
                // entry that moved into its place.
                i--;
            }
        }

        public void Start()
        {
            IsReady = true;
        }
    }
}
