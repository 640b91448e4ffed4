using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Items
{
    /// <summary>
    /// A maniac's item that makes it invisible for the item's duration (Dracula's cloak); usable
    /// while it is not invisible already.
    /// </summary>
    public abstract class ManiacInvisibleItem : BaseItem
    {
        protected ManiacInvisibleItem(ItemData data) : base(data)
        {
        }

        public override bool OverridesTargetValidation
        {
            get { return true; }
        }

        protected override ICell<bool> CreateTargetValidation(GameInstance target)
        {
            var player = target as PlayerObject;
            if (player == null) return StaticCell<bool>.Intern(false);
            return player.PlayerProperties.invisibility.Map(invisible => !invisible);
        }
    }
}
