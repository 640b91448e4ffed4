/*
 * Snapshot of a player's state, time, position, rotation and flip, usable wherever an IMapObject
 * is expected; it has no anchor and reports state 0.
 */
using UnityEngine;

namespace GameCore.Data.MapObjects
{
    public class Step : IMapObject
    {
        public PlayerObject player;
        public PlayerState state;
        public float time;
        public Point position;
        public float rotation;
        public bool flip;
        private string uniqueID;
        
        public string GetUniqueID()
        {
            if (uniqueID == null)
            {
                // The ID is the hash code as text, cached after the first call.
                uniqueID = GetHashCode().ToString();
            }
            return uniqueID;
        }

        public Point GetPosition()
        {
            return position;
        }

        public Point GetAnchor(PlayerObject player)
        {
            return Point.Empty;
        }

        public float GetState()
        {
            return 0;
        }

        public float Distance(IMapObject target)
        {
            return position.Distance(target.GetPosition());
        }
    }
}
