using System.Collections;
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

        /// <summary>
        /// The item used now: the one handed to the ability, or the one its run started with.
        /// </summary>
        public BaseItem ItemInUse
        {
            get { return ItemSource.value ?? _usedItem; }
        }

        private BaseItem _usedItem;

        protected override IAbilityTargetStatus CreateAbilityTargetStatus(GameInstance target, CellsGraph parentGraph = null)
        {
            return new ItemTargetStatus(this, target, parentGraph);
        }

        protected override void OnTriggered(GameInstance target)
        {
            base.OnTriggered(target);
            _usedItem = ItemSource.value;
            if (isServer && willTurnOffInvisibility) carrier.PlayerEffects.CancelEffect<InvisibilityEffect>();
        }

        protected override void OnStopped(GameInstance target)
        {
            base.OnStopped(target);
            _usedItem = null;
        }

        /// <summary>
        /// The use: the ability's wind-up, then the item takes effect on the target.
        /// </summary>
        protected override IEnumerator ProcessInner()
        {
            var target = CurrentTargetStatus.value.Target;
            yield return base.ProcessInner();
            ApplyItem(target);
        }

        /// <summary>
        /// On the server, the item in use takes effect on the target.
        /// </summary>
        protected void ApplyItem(GameInstance target)
        {
            var item = ItemInUse;
            if (isServer && item != null) item.Apply(target);
        }

        public override void Dispose()
        {
            if (Disposed) return;
            base.Dispose();
            ItemSource.Dispose();
        }

        private class ItemTargetStatus : BaseItemAbilityTargetStatus
        {
            public ItemTargetStatus(BaseAbility ability, GameInstance target, CellsGraph parentGraph) : base(ability, target, parentGraph)
            {
            }
        }
    }
}
