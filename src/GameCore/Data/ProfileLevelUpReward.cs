using System.Collections.Generic;

namespace GameCore.Data
{
    /// <summary>
    /// What reaching a profile level gives (Config.GetRewardForProfileLevelUp): the ids of the
    /// characters and items it unlocks and its currency reward.
    /// </summary>
    public class ProfileLevelUpReward
    {
        public List<int> OpenedCharacters;
        public List<int> OpenedItems;
        public CurrencyReward CurrencyReward;
    }
}
