namespace GameCore.Data
{
    /// <summary>
    /// A common setting of the game; the value is the key in GameConfig.commonProps
    /// (read with Config.GetCommonProp).
    /// </summary>
    public enum CommonProp
    {
        GFD_gold = 1,
        Silver2Gold = 2,
        BuyWovForSilverGoldCoef = 3,
        SkipUpgradePrice = 4,
        ItemForSilver = 5,
        FreePurchase = 6,
        CooldownAfterAds = 7,
        AdsBoostTouchKoef = 8,
        AdsPerkLevelBoostReward = 9,
        RewardX2Percent = 10,
        RewardX2AdsValue = 11,
        DailyGoldRewardLimit = 12,
        ShowRateUsMinExpManiac = 13,
        StampDescription = 14,
        premiumGroup = 15,
        PremiumActivateMod = 16,
        itemsLevelForOffer1 = 17
    }
}
