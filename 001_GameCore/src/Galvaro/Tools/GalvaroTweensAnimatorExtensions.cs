namespace Galvaro.Tools
{
    /// <summary>
    /// The GalvaroTweensAnimator helpers for one tween, called on the tween itself.
    /// </summary>
    public static class GalvaroTweensAnimatorExtensions
    {
        public static void PlayFormStart(this UITweener tweensAnimation)
        {
            GalvaroTweensAnimator.PlayFormStart(tweensAnimation);
        }

        public static void PlayFormEnd(this UITweener tweensAnimation)
        {
            GalvaroTweensAnimator.PlayFormEnd(tweensAnimation);
        }

        public static void SetNull(this UITweener tweensAnimation)
        {
            GalvaroTweensAnimator.SetNull(tweensAnimation);
        }
    }
}
