namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// The broken heart the maniac's BrokenHeart item starts.
    /// </summary>
    public class BrokenHeartEffect : BaseBrokenHeartEffect
    {
    }
}
