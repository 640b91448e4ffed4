using System.Linq;
using Assets.Scripts.GameCore.UI.PopupManager;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs.DTO;
using Game.Tests.Player;
using GameCore.Common;
using GameCore.Data;
using GameCore.Data.ProfileModel;
using GameCore.Net.Rest;
using GameCore.UI.Common;
using UnityEngine;
using Xunit;

namespace Game.Tests.Menu
{
    /// <summary>
    /// Timed upgrades: starting a workbench upgrade, an item research, a character's level and skill, and
    /// speeding them up with gold or an ad, the research of another one meanwhile; then the rules they rest on.
    /// </summary>
    public class UpgradesTests
    {
        const string Bench = "UIWorkShop/parentWorkbench/Slot_1/";
        const string Skills = "UICharacterSelection/UICharacterSelection_Skills/";

        [Fact]
        public void UpgradesStartAndSpeedUpWithGoldOrAnAd()
        {
            using (var player = MenuData.Start())
            {
                // The item research of the backend's data done (the server's answer), the free workbench's speed:
                // started from its upgrade pop-up; while it runs (the server's answer), the workbench shows it and its
                // pop-up speeds it up for gold; done, the pop-up closes.
                Running(UpgradeGroup.WorkshopUpgradeGroup, UpgradeType.DefaultUpgradeType, 0);
                player.Click("UIMainMenu/workshopSurvivorButton");
                Assert.Contains("{ \"type\": \"WorkbenchSpeedUpgradeType\", \"data\": 2 }",
                    Press(player, Bench + "machineUpgrade", "Popups/UIWorkShop_UpgradeMachine(Clone)/speedUpgrade/btnUpgrade"));
                // (The stand-in answered with its data's research again: first the server's answer without it.)
                Running(UpgradeGroup.WorkshopUpgradeGroup, UpgradeType.DefaultUpgradeType, 0);
                Running(UpgradeGroup.WorkshopUpgradeGroup, UpgradeType.WorkbenchSpeedUpgradeType, 2);
                player.Tick(0.1f);
                player.Find(Bench + "upgrade");
                Assert.Equal("TimeUnit_minutes TimeUnit_seconds", player.Find(Bench + "time").GetComponent<UILabel>().text);
                Assert.Contains("{ \"operation\": \"SpeedUp\", \"type\": \"WorkbenchSpeedUpgradeType\", \"data\": 2 }",
                    Press(player, Bench + "btnIcon", "Popups/UISpeedMachineUp(Clone)/btnSkipTime"));
                Running(UpgradeGroup.WorkshopUpgradeGroup, UpgradeType.DefaultUpgradeType, 0);
                player.Tick(0.5f);
                Assert.Null(global::Player.Program.Find("Popups/UISpeedMachineUp(Clone)"));
                // Running again, the same pop-up speeds it up for an ad.
                Running(UpgradeGroup.WorkshopUpgradeGroup, UpgradeType.WorkbenchSpeedUpgradeType, 2);
                player.Tick(0.1f);
                Assert.Contains("{ \"operation\": \"SpeedUpAds\", \"type\": \"WorkbenchSpeedUpgradeType\", \"data\": 2 }",
                    Press(player, Bench + "btnIcon", "Popups/UISpeedMachineUp(Clone)/btnWatchADS"));
                Running(UpgradeGroup.WorkshopUpgradeGroup, UpgradeType.DefaultUpgradeType, 0);
                player.Tick(0.5f);

                // An item's research: started from its info pop-up; while it runs, the item opens the research's
                // own pop-up, which speeds it up for an ad.
                Assert.Contains("{ \"type\": \"ItemLevelUpgradeType\", \"data\": 1 }",
                    Press(player, "UIWorkShop/parentRecipe/Item_0/btnOpenInfo", "Popups/UIWorkShop_ItemInfo(Clone)/btnUpgrade"));
                Running(UpgradeGroup.WorkshopUpgradeGroup, UpgradeType.ItemLevelUpgradeType, 1);
                Assert.Contains("{ \"operation\": \"SpeedUpAds\", \"type\": \"ItemLevelUpgradeType\", \"data\": 1 }",
                    Press(player, "UIWorkShop/parentRecipe/Item_0/btnOpenInfo", "Popups/UISpeedItemUp(Clone)/btnWatchADS"));

                // A workbench upgrade asked for meanwhile shows beside the running research (opened as the workbench's
                // upgrade pop-up opens it, here over the research's pop-up) and is finished at once for gold.
                PopupManager.Instance.InitializeDialog<UIOtherProgressResearch>(PopupType.Unique, PriorityOfPopupDialog.High, null, new OtherProgressResearchDTO
                {
                    NextUpgrade = Upgrade.Create(UpgradeType.WorkbenchWeightUpgradeType, 1, 600, 500),
                    UpgradeGroup = UpgradeGroup.WorkshopUpgradeGroup
                });
                player.Tick(0.5f);
                player.Click("Popups/UIOtherProgressResearch(Clone)/nextResearch/btnForceResearch");
                Assert.Contains("{ \"operation\": \"ForceComplete\", \"type\": \"WorkbenchWeightUpgradeType\", \"data\": 1 }", LastUpgrade(player));

                // A character's level, from the character screen's parameters tab, sped up for gold from its pop-up.
                Running(UpgradeGroup.WorkshopUpgradeGroup, UpgradeType.DefaultUpgradeType, 0);
                player.Click("UIWorkShop/btnClouseSur");
                player.Click("UIMainMenu/playSurvivorButton");
                Assert.Contains("{ \"type\": \"CharacterLevelUpgradeType\", \"data\": 1 }",
                    Press(player, "UICharacterSelection/Tabs/Parameters/Button", "UICharacterSelection/Parametrs/levelUpBtn_buy"));
                Running(UpgradeGroup.CharacterUpgradeGroup, UpgradeType.CharacterLevelUpgradeType, 1);
                Assert.Contains("{ \"operation\": \"SpeedUp\", \"type\": \"CharacterLevelUpgradeType\", \"data\": 1 }",
                    Press(player, "UICharacterSelection/Parametrs/levelUpBtn_timer", "Popups/UISpeedLevelUp(Clone)/btnSkipTime"));

                // Its next skill, from the skill tree, sped up from the skill's pop-up (which closes first).
                Running(UpgradeGroup.CharacterUpgradeGroup, UpgradeType.DefaultUpgradeType, 0);
                player.Click("UICharacterSelection/Tabs/Skills/Button");
                Assert.Contains("{ \"type\": \"CharacterSkillUpgradeType\", \"data\": 1 }",
                    Press(player, Skills + "Icons/Skill_1", Skills + "Popup/skillUpBtn_buy"));
                Running(UpgradeGroup.CharacterUpgradeGroup, UpgradeType.CharacterSkillUpgradeType, 1);
                Assert.Contains("{ \"operation\": \"SpeedUp\", \"type\": \"CharacterSkillUpgradeType\", \"data\": 1 }",
                    Press(player, Skills + "Popup/skillUpBtn_timer", "Popups/UISpeedSkillUp(Clone)/btnSkipTime"));
            }
        }

        [Fact]
        public void TheStartingResearchShowsItsTimerAndIsSpedUpForGold()
        {
            using (var player = MenuData.Start())
            {
                // The backend's data has the bandages in research for hours.
                player.Click("UIMainMenu/workshopSurvivorButton");
                Assert.Equal("TimeUnit_hour TimeUnit_minutes", player.Label("UIWorkShop/parentRecipe/Item_0/timer"));
                Assert.Contains("{ \"operation\": \"SpeedUp\", \"type\": \"ItemLevelUpgradeType\", \"data\": 1 }",
                    Press(player, "UIWorkShop/parentRecipe/Item_0/btnOpenInfo", "Popups/UISpeedItemUp(Clone)/btnSkipTime"));
            }
        }

        [Fact]
        public void SkipPrice_IsTheHourlyPriceOfTheTimeLeftAndAtLeastOne_AForcedUpgradeAddsItsStartPriceInGold()
        {
            using (new MenuRules())
            {
                TimerInstance.Inst.SetServerTime(1000);

                // 10 gold an hour: a quarter of an hour costs 2.5, so 3; a minute costs 1.
                Assert.Equal(3, new Upgrade(2, State(UpgradeType.ItemLevelUpgradeType, 1, 900)).SkipPrice.value);
                Assert.Equal(1, new Upgrade(2, State(UpgradeType.ItemLevelUpgradeType, 1, 60)).SkipPrice.value);
                // 250 silver at 100 silver a gold starts at 3 gold.
                Assert.Equal(3 + 3, Upgrade.Create(UpgradeType.WorkbenchSpeedUpgradeType, 1, 900, 250).SkipPrice.value);
            }
        }

        [Fact]
        public void TimeLeft_RunsOnFromTheSync_AndAnActiveUpgradeOutOfTimeIsReady()
        {
            using (new MenuRules())
            {
                TimerInstance.Inst.SetServerTime(1000);
                var synced = new Upgrade(2, State(UpgradeType.ItemLevelUpgradeType, 1, 2));
                var forced = Upgrade.Create(UpgradeType.ItemLevelUpgradeType, 1, 2, 0);
                var none = new Upgrade(2, State(UpgradeType.DefaultUpgradeType, 0, 0));
                Assert.False(synced.IsReady.value);

                PlayerLoop.RunUntil(() => false, 2.5f, 0.1f);

                Assert.Equal(0, synced.TimeLeft.value);
                Assert.True(synced.IsReady.value);
                Assert.Equal(2, forced.TimeLeft.value);
                Assert.False(none.IsReady.value);
            }
        }

        [Fact]
        public void AnUpgradeThatRunsOut_IsCompletedOnTheServer()
        {
            using (var player = MenuData.Start())
            {
                MenuData.Answer(user => user.Upgrades[(int) UpgradeGroup.CharacterUpgradeGroup] = State(UpgradeType.CharacterSkillUpgradeType, 1, 1));
                player.Tick(1.5f);

                Assert.Contains("{ \"operation\": \"Complete\", \"type\": \"CharacterSkillUpgradeType\", \"data\": 1 }", player.Request("/user/upgrade"));
            }
        }

        [Fact]
        public void UpgradesAskedForInARowAreAllSentOneAfterAnother()
        {
            using (var player = MenuData.Start())
            {
                UpgradesController.Inst.StartUpgrade(UpgradeType.WorkbenchSpeedUpgradeType, 2);
                UpgradesController.Inst.StartUpgrade(UpgradeType.ItemLevelUpgradeType, 1);
                UpgradesController.Inst.StartUpgrade(UpgradeType.CharacterLevelUpgradeType, 1);
                System.Func<int> sent = () =>
                {
                    lock (player.Backend.Log)
                        return player.Backend.Log.Count(line => line.StartsWith("[backend] POST /user/upgrade "));
                };
                for (var settled = 0; settled < 10 && sent() < 3; settled++)
                    MenuData.Settle(player);

                Assert.Equal(3, sent());
            }
        }

        static StateUpgrade State(UpgradeType type, int data, int timeLeft)
        {
            return new StateUpgrade { Type = type, Data = data, TimeLeft = timeLeft };
        }

        /// <summary>
        /// The answer of a server with this upgrade running for ten minutes in the group (type 0: none).
        /// </summary>
        static void Running(UpgradeGroup group, UpgradeType type, int data)
        {
            MenuData.Answer(user => user.Upgrades[(int) group] = State(type, data, type == UpgradeType.DefaultUpgradeType ? 0 : 600));
        }

        /// <summary>
        /// Taps the opener (a button, or one that opens a pop-up), then the button it shows; returns the upgrade
        /// request sent.
        /// </summary>
        static string Press(PlayerSession player, string opener, string button)
        {
            player.Click(opener);
            player.Tick(0.5f);
            player.Click(button);
            player.Tick(1f);
            return LastUpgrade(player);
        }

        static string LastUpgrade(PlayerSession player)
        {
            MenuData.Settle(player);
            return player.Request("/user/upgrade");
        }
    }
}
