using System;
using GameCore.Data;
using GameCore.Net.Rest;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests.Menu
{
    /// <summary>
    /// A blank scene on the player loop and a config of its own, for the rules of the upgrades and the
    /// workbenches (their timers run on the profile's server clock, which the player loop moves).
    /// </summary>
    class MenuRules : IDisposable
    {
        public MenuRules()
        {
            PlayerLoop.Reset();
            SceneManager.RegisterScene("MenuRules", () => { });
            SceneManager.LoadScene("MenuRules");
            var config = new GameConfig();
            config.CommonProps.Add((int) CommonProp.SkipUpgradePrice, 10);
            config.CommonProps.Add((int) CommonProp.BuyWovForSilverGoldCoef, 100);
            config.Items.Add(3, new GameConfig.Types.Item { Name = "ToolBox", CreationTime = 8, Weight = 2 });
            config.SpeedLevels.Add(1, new GameConfig.Types.WorkbenchLevel { Value = 100 });
            config.SpeedLevels.Add(2, new GameConfig.Types.WorkbenchLevel { Value = 125 });
            config.WeightLevels.Add(1, new GameConfig.Types.WorkbenchLevel { Value = 6 });
            Config.Inst.OnSync(config);
        }

        public void Dispose()
        {
            PlayerLoop.Reset();
        }
    }
}
