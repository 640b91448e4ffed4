using System;
using System.Collections.Generic;

namespace GameCore.Data
{
    /// <summary>
    /// A survivor's scream of fear or pain at a point, sent on its screamStream; screams are pooled
    /// (Create takes one, Return gives it back once handled).
    /// </summary>
    public class Scream
    {
        private static readonly Stack<Scream> Pool = new Stack<Scream>();

        public PlayerObject player;
        public ScreamType type;
        public Point position;

        public static Scream Create(PlayerObject player, ScreamType type, Point position)
        {
            Scream scream;
            lock (Pool) scream = Pool.Count > 0 ? Pool.Pop() : new Scream();
            scream.player = player;
            scream.type = type;
            scream.position = position;
            return scream;
        }

        public void Return()
        {
            player = null;
            lock (Pool) Pool.Push(this);
        }

        /// <summary>
        /// The minimap alert the scream raises.
        /// </summary>
        // Rules: see 001_GameCore/src/GameCore/Data/Scream.cs:12 (the older version's notification).
        public MinimapNotification notification
        {
            get { throw new NotImplementedException(); }
        }
    }
}
