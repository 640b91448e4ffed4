using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Items
{
    /// <summary>
    /// A maniac's item that starts the BrokenHeartEffect for its duration; usable while the effect
    /// is not running.
    /// </summary>
    public class BrokenHeart : BaseItem
    {
        public BrokenHeart(ItemData data) : base(data)
        {
        }

        public override bool OverridesTargetValidation
        {
            get { return true; }
        }

        protected override void ApplyInternal(PlayerObject target)
        {
            target.PlayerEffects.StartEffect<BrokenHeartEffect>(duration);
        }

        protected override ICell<bool> CreateTargetValidation(GameInstance target)
        {
            var player = target as PlayerObject;
            if (player == null) return StaticCell<bool>.Intern(false);
            return player.PlayerEffects.BrokenHeartEffect.active.Map(act => !act);
        }
    }
}
