using GameCore.Data;

namespace GameCore.Common.Game.Items
{
    /// <summary>
    /// A maniac's item that makes it invisible for the item's duration (Dracula's cloak).
    /// </summary>
    public abstract class ManiacInvisibleItem : BaseItem
    {
        protected ManiacInvisibleItem(ItemData data) : base(data)
        {
        }
    }
}
