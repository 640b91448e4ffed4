using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// The status of an item ability against one target; the item in use may take over the
    /// target's validation (BaseItemAbility.ItemOverridesTargetValidation).
    /// </summary>
    public abstract class BaseItemAbilityTargetStatus : BaseAbilityTargetStatus
    {
        protected BaseItemAbilityTargetStatus(BaseAbility ability, GameInstance target, CellsGraph parentGraph = null) : base(ability, target, parentGraph)
        {
        }
    }
}
