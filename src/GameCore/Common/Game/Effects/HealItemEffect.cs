using GameCore.Data;

namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// A survivor healing with a heal item: its medicine attribute rises by the item's heal bonus.
    /// </summary>
    public class HealItemEffect : BaseEffect, IAttributeBonusProperty
    {
        public override EffectType effectType
        {
            get { return EffectType.HealItemEffect; }
        }

        public Cell<int> healBonus = new Cell<int>();

        public ICell<int> GetAttributeBonus(CharacterAttributeEnum attribute)
        {
            return attribute == CharacterAttributeEnum.SurvivorMedicine ? healBonus : null;
        }

        public override void Dispose()
        {
            if (Disposed) return;
            healBonus.DisposeSafe(ref healBonus);
            base.Dispose();
        }
    }
}
