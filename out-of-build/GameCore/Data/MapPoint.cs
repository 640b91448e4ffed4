/*
 * Wraps a bare position as an IMapObject with no anchor, state 0, no abilities and a lazily cached
 * hash-code ID.
 */
using System.Collections.Generic;
using GameCore.Common.Game.Abilities;
using UnityEngine;

namespace GameCore.Data
{
    public class MapPoint : IMapObject
    {
        public Point position;
        private string uniqueID;

        public string GetUniqueID()
        {
            if (uniqueID == null)
            {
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
            return 0f;
        }

        public float Distance(IMapObject target)
        {
        	return GetPosition().Distance (target.GetPosition ());
        }

        public List<BaseAbility> GetAbilities()
        {
            // Returns a new empty list on every call, so callers can change it freely.
            return new List<BaseAbility>();
        }
    }
}
