namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// The maniac's FacesOfDeath skill on a survivor: its death time changes by deathTimeDelta.
    /// </summary>
    public class FacesOfDeathEffect : BaseEffect
    {
        public override EffectType effectType
        {
            get { throw new System.NotImplementedException(); }
        }

        public readonly Cell<float> deathTimeDelta = new Cell<float>();
    }
}
