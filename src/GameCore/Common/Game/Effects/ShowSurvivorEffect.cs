namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// Shows the maniac where the survivors are.
    /// </summary>
    public class ShowSurvivorEffect : BaseEffect
    {
        public override EffectType effectType
        {
            get { return EffectType.ShowSurvivor; }
        }
    }
}
