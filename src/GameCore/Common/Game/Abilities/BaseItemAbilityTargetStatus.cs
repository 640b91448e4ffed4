using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// The status of an item ability against one target; the item in use may take over the
    /// target's validation (BaseItemAbility.ItemOverridesTargetValidation).
    /// </summary>
    public abstract class BaseItemAbilityTargetStatus : BaseAbilityTargetStatus
    {
        private ICell<bool> _isTargetValidForItem;

        protected BaseItemAbilityTargetStatus(BaseAbility ability, GameInstance target, CellsGraph parentGraph = null) : base(ability, target, parentGraph)
        {
        }

        /// <summary>
        /// With an item in use, the target is valid by the item's validation where it replaces the
        /// ability's; before the use, the item must also have a use left and be off cooldown.
        /// </summary>
        public override ICell<bool> IsTargetValid
        {
            get
            {
                if (_isTargetValidForItem != null) return _isTargetValidForItem;
                var itemAbility = (BaseItemAbility) Ability;
                return _isTargetValidForItem = UpdateGraph.Add(itemAbility.ItemSource.MergeInGraph(UpdateGraph, base.IsTargetValid, (source, valid) =>
                {
                    var item = itemAbility.ItemInUse;
                    if (item == null) return valid;
                    if (!itemAbility.IsRunning && !item.CanUse) return false;
                    return itemAbility.ItemOverridesTargetValidation ? item.GetTargetValidation(Target).value : valid;
                }));
            }
        }
    }
}
