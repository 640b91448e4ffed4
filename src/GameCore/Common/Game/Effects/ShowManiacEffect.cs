namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// Shows a survivor where the maniac is (the compass).
    /// </summary>
    public class ShowManiacEffect : BaseEffect
    {
        public override EffectType effectType
        {
            get { return EffectType.ShowManiac; }
        }
    }
}
