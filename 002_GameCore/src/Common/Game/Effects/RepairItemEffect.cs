namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// A survivor repairing with a repair item.
    /// </summary>
    public class RepairItemEffect : BaseEffect
    {
        public override EffectType effectType
        {
            get { return EffectType.RepeairEffect; }
        }
    }
}
