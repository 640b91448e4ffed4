namespace GameCore.Data.Quests
{
    /// <summary>
    /// The events that advance a quest; the names are the quest types of the quest data.
    /// </summary>
    public enum QuestEventType
    {
        get_level,
        get_rank,
        upgrade_skill,
        skill_points,
        repair_generator,
        heal_survivor,
        free_survivor,
        escape_level,
        help_escape_level,
        kill_survivor
    }
}
