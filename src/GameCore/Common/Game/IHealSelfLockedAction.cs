namespace GameCore.Common.Game
{
    /// <summary>
    /// Healing oneself while locked in a cage (HealSelfLocked), allowed through IAllowProperty.
    /// </summary>
    public interface IHealSelfLockedAction
    {
    }
}
