using GameCore.Common.Game.Abilities;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Items
{
    /// <summary>
    /// A caged survivor's item that unlocks its cage (used through UseUnlockItemAbility): the cage's
    /// free progress completes at once. The older Lockpick sped freeing and unlocking up while a
    /// Free was under way; this one does the unlocking itself.
    /// </summary>
    public class Lockpick : BaseItem
    {
        public Lockpick(ItemData data) : base(data)
        {
        }

        public override bool ShownInCage
        {
            get { return true; }
        }

        public override bool OverridesTargetValidation
        {
            get { return true; }
        }

        public override ItemGroupTypes CooldownGroup
        {
            get { return ItemGroupTypes.Survivor_UnlockItem; }
        }

        protected override BaseItemAbility GetAbility(PlayerObject carrier)
        {
            return carrier.PlayerAbilities.GetAbility<UseUnlockItemAbility>();
        }

        protected override void ApplyInternal(PlayerObject target)
        {
            var cage = target.LockedInCage.value;
            if (cage != null && target.isServer) cage.freeProgress.value = 1f;
        }

        /// <summary>
        /// A survivor locked in a cage.
        /// </summary>
        protected override ICell<bool> CreateTargetValidation(GameInstance target)
        {
            var player = target as PlayerObject;
            if (player == null) return StaticCell<bool>.Intern(false);
            return player.LockedInCage.Merge(player.state, (cage, state) => cage != null && state == PlayerState.Locked);
        }
    }
}
