using System;
using GameCore.Data;

namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// An effect that changes its carrier's movement speed by speed (a factor).
    /// </summary>
    public abstract class MoveSpeedEffect : BaseEffect, IPropertyModifierProperty
    {
        [StateTarget(StateTargetTypes.All, StateUpdateFrequency.MediumFrequency)]
        public GameInstanceState<float> speed = new GameInstanceState<float>();

        public virtual ICell<float> GetPropertyModifier(CharacterPropertyEnum property)
        {
            throw new NotImplementedException();
        }
    }
}
