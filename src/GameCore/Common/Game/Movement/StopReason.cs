namespace GameCore.Common.Game.Movement
{
    /// <summary>
    /// Why a player's movement was stopped.
    /// </summary>
    public enum StopReason
    {
        Default,
        Input,
        Ability,
        AIAgentDestroyedAction
    }
}
