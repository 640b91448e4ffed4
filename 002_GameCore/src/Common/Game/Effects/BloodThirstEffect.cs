using GameCore.Data;
using GameCore.Data.Logic;
using GameCore.Tools;
using GameCore.Tools.Network;
using GameCore.Data.Modifiers;

namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// Inherits all speed handling from MoveSpeedEffect and only reports BloodThirst as its type.
    /// </summary>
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
