namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// Makes its carrier invisible to the other side.
    /// </summary>
    public class InvisibilityEffect : BaseEffect
    {
        public override EffectType effectType
        {
            get { return EffectType.InvisibilityEffect; }
        }
    }
}
