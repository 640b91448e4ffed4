using GameCore.Data;

namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// An effect that changes its carrier's movement speed by speed (a factor added to 1: 0.3 runs
    /// 30% faster, -0.3 30% slower).
    /// </summary>
    public abstract class MoveSpeedEffect : BaseEffect, IPropertyModifierProperty
    {
        [StateTarget(StateTargetTypes.All, StateUpdateFrequency.MediumFrequency)]
        public GameInstanceState<float> speed = new GameInstanceState<float>();

        public virtual ICell<float> GetPropertyModifier(CharacterPropertyEnum property)
        {
            return property == CharacterPropertyEnum.speed ? speed : null;
        }
    }
}
