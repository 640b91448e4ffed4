namespace GameCore.Multiplayer
{
    /// <summary>
    /// What a match event tells (GameEventInfo.type).
    /// </summary>
    public enum GameEventType
    {
        UseAbility,
        EndAbility,
        AbilityStartFailed,
        HitResult,
        DoorBroken,
        Explosion,
        Scream,
        Teleport,
        Emotion
    }
}
