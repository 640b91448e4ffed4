using GameCore.Common.Game.Effects;
using GameCore.Common.Game.Items;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// The ability of using an item of a group (the group shares one cooldown); ItemSource is the
    /// item being used.
    /// </summary>
    public abstract class BaseItemAbility : BaseAbility
    {
        public readonly Cell<BaseItem> ItemSource = new Cell<BaseItem>();

        protected BaseItemAbility(short id) : base(new AbilityData(id))
        {
        }

        public abstract ItemGroupTypes ItemGroup { get; }

        /// <summary>
        /// Whether the item's own target validation replaces the ability's.
        /// </summary>
        public virtual bool ItemOverridesTargetValidation
        {
            get { return false; }
        }

        /// <summary>
        /// Whether using the item makes an invisible carrier visible again.
        /// </summary>
        public virtual bool willTurnOffInvisibility
        {
            get { return true; }
        }

        protected override void OnTriggered(GameInstance target)
        {
            base.OnTriggered(target);
            if (isServer && willTurnOffInvisibility) carrier.PlayerEffects.CancelEffect<InvisibilityEffect>();
        }

        public override void Dispose()
        {
            if (Disposed) return;
            base.Dispose();
            ItemSource.Dispose();
        }
    }
}
