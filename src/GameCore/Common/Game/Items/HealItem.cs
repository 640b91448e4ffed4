using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Items
{
    /// <summary>
    /// A survivor's heal item (bandage, first aid, med kit), used through UseHealItemAbility on a
    /// wounded survivor: for its duration it gives the HealItemEffect, which adds its level's heal
    /// bonus (param1) to the survivor's medicine attribute.
    /// </summary>
    public abstract class HealItem : BaseItem
    {
        protected HealItem(ItemData data) : base(data)
        {
        }

        public float healBonus
        {
            get { return levelData.param1; }
        }

        public override bool OverridesTargetValidation
        {
            get { return true; }
        }

        public override ItemGroupTypes CooldownGroup
        {
            get { return ItemGroupTypes.Survivor_HealItem; }
        }

        protected override BaseItemAbility GetAbility(PlayerObject carrier)
        {
            return carrier.PlayerAbilities.GetAbility<UseHealItemAbility>();
        }

        protected override void ApplyInternal(PlayerObject target)
        {
            target.PlayerEffects.StartEffect<HealItemEffect>(ef => ef.healBonus.value = (int) healBonus, duration);
        }

        /// <summary>
        /// A wounded survivor that is not healing with a heal item already.
        /// </summary>
        protected override ICell<bool> CreateTargetValidation(GameInstance target)
        {
            var player = target as PlayerObject;
            if (player == null) return StaticCell<bool>.Intern(false);
            return player.state.Merge(player.PlayerEffects.HealItemEffect.active, (state, healing) => state == PlayerState.Wounded && !healing);
        }
    }
}
