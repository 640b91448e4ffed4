using GameCore.Net.Rest;

namespace GameCore.Data
{
    /// <summary>
    /// An item slot of a character (GameConfig.SlotPrice): the profile level that opens it and its
    /// gold price before that.
    /// </summary>
    public class SlotPrice
    {
        public readonly int unlockLevel;
        public readonly int goldPrice;

        public SlotPrice(GameConfig.Types.SlotPrice row)
        {
            unlockLevel = row.UnlockLevel;
            goldPrice = row.GoldPrice;
        }
    }
}
