/*
 * Supplies an integer heal bonus, synced to all state targets, as the attribute bonus for
 * SurvivorMedicine alone, and frees that cell on disposal.
 */
using System.Linq;
using GameCore.Data;
using GameCore.Tools;

namespace GameCore.Common.Game.Effects
{
    public class HealItemSmallEffect : BaseEffect, IAttributeBonusProperty
    {
        public override EffectType effectType
        {
            get
            {
                return EffectType.HealItemSmallEffect;
            }
        }

		[StateTarget(StateTargetTypes.All, StateUpdateFrequency.HighFrequency)]
        public Cell<int> healBonus = new Cell<int>();

        public ICell<int> GetAttributeBonus(CharacterAttributeEnum attribute)
        {
            switch (attribute)
            {
                case CharacterAttributeEnum.SurvivorMedicine:
                    // Returns the same cell instance, so later updates to healBonus are visible
                    // through the returned reference.
                    return healBonus;
            }
            // Every other attribute gets null, so callers must handle a missing bonus.
            return null;
        }

        public override void Dispose()
        {
            if (Disposed) return;
            healBonus.DisposeSafe(ref healBonus);
            base.Dispose();
        }
    }
}
