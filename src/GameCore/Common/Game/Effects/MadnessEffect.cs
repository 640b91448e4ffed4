/*
 * A BaseEffect whose only addition is reporting EffectType.MadnessEffect as its type.
 */
namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// The maniac's madness.
    /// </summary>
    public class MadnessEffect : BaseEffect
    {
        public override EffectType effectType
        {
            get { return EffectType.MadnessEffect; }
        }
    }
}
