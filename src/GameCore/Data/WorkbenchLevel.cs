using GameCore.Net.Rest;

namespace GameCore.Data
{
    /// <summary>
    /// A speed or weight level of a workbench (GameConfig.WorkbenchLevel): its value (percent of
    /// speed, or the weight it holds), its silver price and upgrade time in minutes.
    /// </summary>
    public class WorkbenchLevel : IUpgradable
    {
        public readonly int value;
        public readonly int upgradeTime;

        public WorkbenchLevel(GameConfig.Types.WorkbenchLevel row)
        {
            value = row.Value;
            Silver = row.SilverPrice;
            upgradeTime = row.UpgradeTime;
        }

        public int Silver { get; private set; }
    }
}
