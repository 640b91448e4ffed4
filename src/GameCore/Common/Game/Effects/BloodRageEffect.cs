namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// The maniac's blood rage, which grows while it stands on survivors' footsteps.
    /// </summary>
    public class BloodRageEffect : BaseEffect
    {
        public override EffectType effectType
        {
            get { return EffectType.BloodRageEffect; }
        }

        public readonly Cell<bool> ManiacOnAnyStep = new Cell<bool>();
    }
}
