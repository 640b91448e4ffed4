using GameCore.Data;

namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// The maniac disguised as a survivor (charaId is the character it looks like).
    /// </summary>
    public class AncientMaskEffect : BaseEffect
    {
        public override EffectType effectType
        {
            get { return EffectType.MaskEffect; }
        }

        [StateTarget(StateTargetTypes.All, StateUpdateFrequency.MinFrequency)]
        public GameInstanceState<int> charaId = new GameInstanceState<int>();
    }
}
