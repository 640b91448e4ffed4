/*
 * Tags a move-speed effect as the SlowEffect type; all speed behaviour comes from MoveSpeedEffect.
 */
using GameCore.Data;
using GameCore.Tools;

namespace GameCore.Common.Game.Effects
{
    public class SlowEffect : MoveSpeedEffect
    {
        public override EffectType effectType
        {
            get
            {
                return EffectType.SlowEffect;
            }
        }
    }
}
