using GameCore.Data;

namespace GameCore.Common.Game.Items
{
    /// <summary>
    /// A maniac's throwing item (knife, spear): thrown at a survivor it can hit.
    /// </summary>
    public abstract class ManiacThrowItem : BaseItem
    {
        protected ManiacThrowItem(ItemData data) : base(data)
        {
        }
    }
}
