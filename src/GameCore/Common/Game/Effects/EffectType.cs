namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// What an effect is, as the match HUD shows it (UIMapEffectsIcons keys its icons, colours and
    /// texts by it; the kinds it has no row for are not shown).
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
        FacesOfDeath,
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
        ShowManiac,
        ShowSurvivor,
        SlowEffect,
        StunnedEffect,
        UnlockEffect,
        Wounded
    }
}
