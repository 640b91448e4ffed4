/*
 * Reuses MoveSpeedEffect's behaviour unchanged, only reporting EffectType.BloodThirst so code
 * switching on effect type can tell it apart.
 */
using GameCore.Data;
using GameCore.Tools;

namespace GameCore.Common.Game.Effects
{
    public class BloodThirstEffect : MoveSpeedEffect
    {
        public override EffectType effectType
        {
            get
            {
                return EffectType.BloodThirst;
            }
        }
    }
}
