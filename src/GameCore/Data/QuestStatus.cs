namespace GameCore.Data
{
    /// <summary>
    /// The state of a quest as the server sends it (StateQuest.Status).
    /// </summary>
    public enum QuestStatus
    {
        Active,
        Completed,
        Rewarded
    }
}
