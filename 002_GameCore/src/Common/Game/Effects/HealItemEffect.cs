namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// A survivor healing with a heal item.
    /// </summary>
    public class HealItemEffect : BaseEffect
    {
        public override EffectType effectType
        {
            get { return EffectType.HealItemEffect; }
        }
    }
}
