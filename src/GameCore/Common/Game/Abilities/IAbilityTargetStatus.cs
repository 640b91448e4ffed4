using System;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game.Abilities
{
    /// <summary>
    /// How an ability stands against one target: whether the target is valid, in range and in view,
    /// whether the ability can be triggered on it, its progress and whether it is done, and how the
    /// target's status object is shown.
    /// </summary>
    public interface IAbilityTargetStatus : IDisposable
    {
        BaseAbility Ability { get; }
        GameInstance Target { get; }
        ICell<bool> IsTargetValid { get; }
        ICell<bool> IsTargetWithinAvailableRange { get; }
        ICell<bool> IsTargetVisiblilityValid { get; }
        ICell<bool> CanTrigger { get; }
        ICell<bool> IsDone { get; }
        ICell<float> Progress { get; }
        ICell<bool> StatusObjectHasToBeShown { get; }
        ICell<bool> StatusObjectHasToBeColored { get; }
        ICell<bool> StatusObjectHasToShowText { get; }
    }
}
