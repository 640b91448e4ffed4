using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Items
{
    /// <summary>
    /// A maniac's item that disguises it as a survivor (AncientMaskEffect, as the character of a
    /// survivor of the match picked at random) for its duration; usable while not disguised.
    /// </summary>
    public class AncientMask : BaseItem
    {
        public AncientMask(ItemData data) : base(data)
        {
        }

        public override bool OverridesTargetValidation
        {
            get { return true; }
        }

        protected override void ApplyInternal(PlayerObject target)
        {
            var survivor = target.level.survivors.Random();
            if (survivor == null) return;
            target.PlayerEffects.StartEffect<AncientMaskEffect>(ef => ef.charaId.value = survivor.playerData.characterId, duration);
        }

        protected override ICell<bool> CreateTargetValidation(GameInstance target)
        {
            var player = target as PlayerObject;
            if (player == null) return StaticCell<bool>.Intern(false);
            return player.PlayerEffects.AncientMaskEffect.active.Map(act => !act);
        }
    }
}
