namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// The maniac's fury.
    /// </summary>
    public class FuryEffect : BaseEffect
    {
        public override EffectType effectType
        {
            get { return EffectType.FuryEffect; }
        }
    }
}
