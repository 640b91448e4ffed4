namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// An effect that keeps its carrier from acting (stunned, locked, dead).
    /// </summary>
    public abstract class StunEffect : BaseEffect
    {
        public override EffectType effectType
        {
            get { return EffectType.StunnedEffect; }
        }
    }
}
