namespace GameCore.Common.Game.Items
{
    /// <summary>
    /// The cooldown group of an item: using an item puts every item of its group on cooldown
    /// (NoCooldown items have none).
    /// </summary>
    public enum ItemGroupTypes
    {
        NoCooldown,
        Maniac_Knife,
        Maniac_Spear,
        Maniac_Stone,
        Survivor_Grenade,
        Survivor_Stimulator,
        Survivor_Invisibility,
        Survivor_Compass,
        Survivor_HolyWater,
        Survivor_HealItem,
        Survivor_UnlockItem,
        Survivor_RepairItem
    }
}
