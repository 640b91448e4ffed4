using GameCore.Net.Rest;

namespace GameCore.Data
{
    /// <summary>
    /// The gold price of a workbench slot (GameConfig.WorkbenchSlot).
    /// </summary>
    public class WorkbenchSlot
    {
        public readonly int goldPrice;

        public WorkbenchSlot(GameConfig.Types.WorkbenchSlot row)
        {
            goldPrice = row.GoldPrice;
        }
    }
}
