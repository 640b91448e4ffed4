namespace GameCore.Data
{
    /// <summary>
    /// A character property; the value is the key of the property in GameConfig.characterProperties
    /// and in a character's basicProperties. The actions come first: their rows carry the cost of
    /// the action (PlayerObject, Cage, Gate and Generator read the rows 1, 2, 5, 6 and 7).
    /// </summary>
    public enum CharacterPropertyEnum
    {
        speed = 0,
        free = 1,
        open_gate = 2,
        unlock = 3,
        break_door = 4,
        repair = 5,
        heal = 6,
        heal_self = 7,
        adrenaline_speed,
        explosion_chance,
        grenade_duration,
        death_time,
        scream_fear_chance,
        scream_pain_chance,
        vision_distance,
        TrailInterval,
        TrailWounedInterval,
        ReducedTrailInterval,
        StealthIfNotTrail,
        HealHealthAmount,
        GenHealthResist,
        CriticalGen,
        CriticalDoor,
        StunReductionCritical,
        DeathIntervalBonus,
        RepressionTime,
        RepressionCooldown,
        RepressionRangeMultiplier,
        AttackCooldown,
        HideCooldown,
        Survivor_fear_scream_out,
        Survivor_fear_scream_far,
        Survivor_fear_scream_mid,
        Survivor_fear_scream_close,
        Survivor_fear_action_speed_far,
        Survivor_fear_action_speed_mid,
        Survivor_fear_action_speed_close,
        Maniac_fear_scream_out,
        Maniac_fear_scream_far,
        Maniac_fear_scream_mid,
        Maniac_fear_scream_close,
        Maniac_fear_action_speed_far,
        Maniac_fear_action_speed_mid,
        Maniac_fear_action_speed_close
    }
}
