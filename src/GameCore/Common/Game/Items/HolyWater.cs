using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Items
{
    /// <summary>
    /// A survivor's flask thrown at the maniac (used through UseHolyWaterAbility): for the item's
    /// duration the maniac is under the HolyWaterEffect and slowed by the level's param1 percents
    /// (the older HolyWater's HolyWaterEffect(speed)).
    /// </summary>
    public class HolyWater : BaseItem
    {
        public HolyWater(ItemData data) : base(data)
        {
        }

        public override bool OverridesTargetValidation
        {
            get { return true; }
        }

        public override ItemGroupTypes CooldownGroup
        {
            get { return ItemGroupTypes.Survivor_HolyWater; }
        }

        protected override BaseItemAbility GetAbility(PlayerObject carrier)
        {
            return carrier.PlayerAbilities.GetAbility<UseHolyWaterAbility>();
        }

        protected override void ApplyInternal(PlayerObject target)
        {
            target.PlayerEffects.StartEffect<HolyWaterEffect>(duration);
            target.PlayerEffects.StartEffect<SlowEffect>(ef => ef.speed.value = -levelData.param1 * 0.01f, duration);
        }

        /// <summary>
        /// A maniac that is not under holy water already.
        /// </summary>
        protected override ICell<bool> CreateTargetValidation(GameInstance target)
        {
            var player = target as PlayerObject;
            if (player == null || player.data.role != Role.Maniac) return StaticCell<bool>.Intern(false);
            return player.PlayerEffects.HolyWaterEffect.active.Map(act => !act);
        }
    }
}
