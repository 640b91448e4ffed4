using GameCore.Data;

namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// A survivor repairing with a repair item: its repairs run faster by repairSpeed (a factor
    /// added to 1).
    /// </summary>
    public class RepairItemEffect : BaseEffect, IPropertyModifierProperty
    {
        public override EffectType effectType
        {
            get { return EffectType.RepeairEffect; }
        }

        [StateTarget(StateTargetTypes.All, StateUpdateFrequency.MediumFrequency)]
        public GameInstanceState<float> repairSpeed = new GameInstanceState<float>();

        public ICell<float> GetPropertyModifier(CharacterPropertyEnum property)
        {
            return property == CharacterPropertyEnum.repair ? repairSpeed : null;
        }
    }
}
