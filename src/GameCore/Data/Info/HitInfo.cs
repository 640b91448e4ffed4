using GameCore.Data.MapObjects;

namespace GameCore.Data.Info
{
    /// <summary>
    /// Plain data record of a hit against one player target.
    /// </summary>
    public class HitInfo
    {
        public PlayerObject target;
        public bool instant;
        public bool damage;
        public bool slow;
    }
}
