using GameCore.Data;

namespace GameCore.Common.Game.Items
{
    /// <summary>
    /// A maniac's throwing item (knife, spear): thrown at a survivor it can hit; the item's
    /// validation of the survivor replaces the throw ability's.
    /// </summary>
    public abstract class ManiacThrowItem : BaseItem
    {
        protected ManiacThrowItem(ItemData data) : base(data)
        {
        }

        public override bool OverridesTargetValidation
        {
            get { return true; }
        }
    }
}
