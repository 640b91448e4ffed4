using GameCore.Data;

namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// Puts a survivor in the Wounded state until healed.
    /// </summary>
    public class WoundedEffect : BaseEffect, IStateProperty
    {
        public override EffectType effectType
        {
            get { return EffectType.Wounded; }
        }

        public ICell<PlayerState> State
        {
            get { return StaticCell<PlayerState>.Intern(PlayerState.Wounded); }
        }
    }
}
