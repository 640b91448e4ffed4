/*
 * Move-speed effect that takes its speed modifier from the carrier's adrenaline_speed property
 * instead of holding a value of its own.
 */
using GameCore.Data;

namespace GameCore.Common.Game.Effects
{
    public class AdrenalineEffect : MoveSpeedEffect
    {
        public override EffectType effectType { get { return EffectType.AdrenalineEffect; } }

        public override ICell<float> GetPropertyModifier(CharacterPropertyEnum property)
        {
            switch (property)
            {
                case CharacterPropertyEnum.speed:
                    return carrier.GetProperty(CharacterPropertyEnum.adrenaline_speed);
                default:
                    // Any property other than speed gets null, so no modifier is supplied for it.
                    return null;
            }
        }
    }
}
