/*
 * Base map object placed by an optional spawn point, with a lazily cached ID, a nearest-anchor
 * lookup and a default state of 1 that subclasses such as Generator override.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameCore.Data.MapObjects
{
    public class MapObject : IMapObject
    {
        public SpawnPoint spawnPoint;
        private string uniqueID;
        public List<Point> anchors;

        public string GetUniqueID()
        {
            if (uniqueID == null)
            {
                // The ID is the hash code as text, computed once and then reused.
                uniqueID = GetHashCode().ToString();
            }
            return uniqueID;
        }

        public virtual Point GetPosition()
        {
            return (spawnPoint != null)? spawnPoint.position : Point.Empty;
        }

        public virtual Point GetAnchor(PlayerObject player)
        {
            // Picks the anchor closest to the player's position; anchors must not be null, and an
            // empty list gives Point.Empty.
            return (anchors.Count > 0)? anchors.OrderBy((val)=>val.Distance(player.GetPosition())).FirstOrDefault() : Point.Empty;
        }

        public virtual float GetState()
        {
            return 1.0f;
        }

        public float Distance(IMapObject target)
        {
            return GetPosition().Distance(target.GetPosition());
        }
    }
}
