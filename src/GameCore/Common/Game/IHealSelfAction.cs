namespace GameCore.Common.Game
{
    /// <summary>
    /// Healing oneself while wounded (HealSelf), allowed through IAllowProperty.
    /// </summary>
    public interface IHealSelfAction
    {
    }
}
