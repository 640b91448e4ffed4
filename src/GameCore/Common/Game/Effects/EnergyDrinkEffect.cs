namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// A survivor's energy drink: it runs faster and leaves no footsteps.
    /// </summary>
    public class EnergyDrinkEffect : MoveSpeedEffect
    {
        public override EffectType effectType
        {
            get { return EffectType.EnergyDrinkEffect; }
        }
    }
}
