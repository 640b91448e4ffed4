/*
 * Tags a move-speed effect as the Assistance type; all speed behaviour comes unchanged from
 * MoveSpeedEffect.
 */
using GameCore.Data;
using GameCore.Tools;

namespace GameCore.Common.Game.Effects
{
    public class AssistanceEffect : MoveSpeedEffect
    {
        public override EffectType effectType 
        {
            get
            {
                return EffectType.Assistance;
            }
        }

    }
}
