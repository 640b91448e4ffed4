using GameCore.Data;

namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// The maniac's FacesOfDeath skill on a survivor: its death time shortens by deathTimeDelta.
    /// </summary>
    public class FacesOfDeathEffect : BaseEffect, IPropertyBonusProperty
    {
        public override EffectType effectType
        {
            get { return EffectType.FacesOfDeath; }
        }

        public readonly Cell<float> deathTimeDelta = new Cell<float>();

        private ICell<float> _deathTimeBonus;

        public ICell<float> GetPropertyBonus(CharacterPropertyEnum property)
        {
            if (property != CharacterPropertyEnum.death_time) return null;
            return _deathTimeBonus ?? (_deathTimeBonus = deathTimeDelta.Map(delta => -delta));
        }
    }
}
