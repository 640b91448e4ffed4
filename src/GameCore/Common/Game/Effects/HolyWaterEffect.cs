namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// The maniac hit by holy water.
    /// </summary>
    public class HolyWaterEffect : BaseEffect
    {
        public override EffectType effectType
        {
            get { return EffectType.HolyWaterEffect; }
        }
    }
}
