/*
 * Loot lying on the map: an item plus gold and heart counts, placed at a position shifted by a
 * move offset. It carries timers and a collected flag, which GetState reports as 1 or 0.
 */
using GameCore.Common.Game.Items;

namespace GameCore.Data
{
    public class DropObject : IMapObject
    {
        public Point position;
        public Point move;
        public BaseItem item;
        public int goldCount;
        public int heartCount;

        public float appear;
        public float removeByTimer;
        public bool collected;

        string uniqueID;

        public string GetUniqueID()
        {
            // The hash code string is computed on the first call and reused afterwards.
            if (uniqueID == null) uniqueID = GetHashCode().ToString();
            return uniqueID;
        }

        public Point GetPosition()
        {
            return position + move;
        }

        public Point GetAnchor(PlayerObject player)
        {
            return Point.Empty;
        }

        public float GetState()
        {
            return collected? 1 : 0;
        }

        public float Distance(IMapObject target)
        {
            return GetPosition().Distance(target.GetPosition());
        }
    }
}
