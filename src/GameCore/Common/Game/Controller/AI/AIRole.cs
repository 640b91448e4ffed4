namespace GameCore.Common.Game.Controller.AI
{
    /// <summary>
    /// How a bot plays: the maniac attacks; a survivor bot heals (Doctor), repairs (Engineer),
    /// sneaks (Rogue) or frees (Savior); SURV and FAKE are the bots of an offline match. The AI
    /// config weighs each action per role, by these names.
    /// </summary>
    public enum AIRole
    {
        Attacker,
        Doctor,
        Engineer,
        Rogue,
        Savior,
        SURV,
        FAKE
    }
}
