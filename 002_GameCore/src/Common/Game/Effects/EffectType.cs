namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// What an effect is, as the match HUD shows it (UIMapEffectsIcons keys its icons, colours and
    /// texts by it).
    /// </summary>
    public enum EffectType
    {
        AdrenalineEffect,
        Assistance,
        AuraOfWisdom,
        BloodRageEffect,
        BloodThirst,
        Dead,
        EnergyDrinkEffect,
        Escaped,
        FearEffect,
        FlashlightEffect,
        FuryEffect,
        HealItemEffect,
        HealItemSmallEffect,
        HeartEffect,
        HolyWaterEffect,
        InvisibilityEffect,
        Locked,
        LonelinessEffect,
        MadnessEffect,
        ManiacSlowdown,
        MaskEffect,
        RepeairEffect,
        SlowEffect,
        StunnedEffect,
        UnlockEffect
    }
}
