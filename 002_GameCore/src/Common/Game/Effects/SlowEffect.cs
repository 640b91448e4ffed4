using GameCore.Data;
using GameCore.Data.Logic;
using GameCore.Tools;
using GameCore.Tools.Network;
using GameCore.Data.Modifiers;

namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// Speed change comes entirely from MoveSpeedEffect; this class only tags it as Slow.
    /// </summary>
    public class SlowEffect : MoveSpeedEffect
    {
        public override EffectType effectType
        {
            get
            {
                return EffectType.Slow;
            }
        }
    }
}
