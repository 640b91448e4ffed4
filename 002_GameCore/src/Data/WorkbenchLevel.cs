using GameCore.Net.Rest;

namespace GameCore.Data
{
    /// <summary>
    /// A speed or weight level of a workbench (GameConfig.WorkbenchLevel): its value (percent of
    /// speed, or the weight it holds) and its silver price.
    /// </summary>
    public class WorkbenchLevel : IUpgradable
    {
        public readonly int value;
        public readonly int silverPrice;

        public WorkbenchLevel(GameConfig.Types.WorkbenchLevel row)
        {
            value = row.Value;
            silverPrice = row.SilverPrice;
        }

        public int Silver
        {
            get { return silverPrice; }
        }
    }
}
