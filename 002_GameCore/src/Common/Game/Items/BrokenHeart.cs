using GameCore.Data;

namespace GameCore.Common.Game.Items
{
    /// <summary>
    /// A maniac's item that starts the BrokenHeartEffect for its duration.
    /// </summary>
    // Rules: no older version.
    public class BrokenHeart : BaseItem
    {
        public BrokenHeart(ItemData data) : base(data)
        {
        }
    }
}
