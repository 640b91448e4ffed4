namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// On the last survivor still active.
    /// </summary>
    public class LonelinessEffect : BaseEffect
    {
        public override EffectType effectType
        {
            get { return EffectType.LonelinessEffect; }
        }
    }
}
