/*
 * Effects that each expose one fixed PlayerState through IStateProperty, built by the static
 * cell's Intern on each read; three extend StunEffect, while the escaped one derives from
 * BaseEffect directly.
 */
using GameCore.Data;

namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// With no effectType override here, this effect reports whatever type StunEffect supplies,
    /// unlike the locked and dead variants.
    /// </summary>
    public class StunnedEffect : StunEffect, IStateProperty
    {
        public ICell<PlayerState> State
        {
            get { return StaticCell<PlayerState>.Intern(PlayerState.Stunned); }
        }
    }

    public class LockedEffect : StunEffect, IStateProperty
    {
        public ICell<PlayerState> State
        {
            get { return StaticCell<PlayerState>.Intern(PlayerState.Locked); }
        }

        public override EffectType effectType { get { return EffectType.Locked; } }
    }

    public class DeadEffect : StunEffect, IStateProperty
    {
        public ICell<PlayerState> State
        {
            get { return StaticCell<PlayerState>.Intern(PlayerState.Dead); }
        }

        public override EffectType effectType { get { return EffectType.Dead; } }
    }

    /// <summary>
    /// Derived from BaseEffect rather than StunEffect, so this state comes without anything
    /// StunEffect adds.
    /// </summary>
    public class EscapedEffect : BaseEffect, IStateProperty
    {
        public ICell<PlayerState> State
        {
            get { return StaticCell<PlayerState>.Intern(PlayerState.Escaped); }
        }

        public override EffectType effectType
        {
            get
            {
                return EffectType.Escaped;
            }
        }
    }
}
