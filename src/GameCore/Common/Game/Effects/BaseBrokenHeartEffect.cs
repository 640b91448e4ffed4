namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// The maniac's broken heart (started with Dracula's cloak).
    /// </summary>
    public class BaseBrokenHeartEffect : BaseEffect
    {
        public override EffectType effectType
        {
            get { return EffectType.HeartEffect; }
        }
    }
}
