using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Effects;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Items
{
    /// <summary>
    /// A survivor's repair item (nippers, tool box), used through UseRepairItemAbility: for its
    /// duration it gives the RepairItemEffect, which speeds its carrier's repairs up by its level's
    /// param1 percents.
    /// </summary>
    public abstract class RepairItem : BaseItem
    {
        protected RepairItem(ItemData data) : base(data)
        {
        }

        public override bool OverridesTargetValidation
        {
            get { return true; }
        }

        public override ItemGroupTypes CooldownGroup
        {
            get { return ItemGroupTypes.Survivor_RepairItem; }
        }

        protected override BaseItemAbility GetAbility(PlayerObject carrier)
        {
            return carrier.PlayerAbilities.GetAbility<UseRepairItemAbility>();
        }

        protected override void ApplyInternal(PlayerObject target)
        {
            target.PlayerEffects.StartEffect<RepairItemEffect>(ef => ef.repairSpeed.value = levelData.param1 * 0.01f, duration);
        }

        /// <summary>
        /// A player that is not repairing with a repair item already.
        /// </summary>
        protected override ICell<bool> CreateTargetValidation(GameInstance target)
        {
            var player = target as PlayerObject;
            if (player == null) return StaticCell<bool>.Intern(false);
            return player.PlayerEffects.RepairItemEffect.active.Map(act => !act);
        }
    }
}
