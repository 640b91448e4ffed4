using System;
using System.Collections.Generic;
using System.Linq;
using GameCore.Common;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Stats;
using GameCore.Data;
using GameCore.UI.Common;
using GameCore.UI.Rewards;
using Game.Tests.Player;
using GameSimulation.Core;
using UnityEngine;
using Xunit;

namespace Game.Tests.MatchFlow
{
    /// <summary>
    /// The rewards after a match: the end message's experience, gold and silver and the title of how the match
    /// ended; the double reward for an ad is offered only when there is something to double; picking the rewards
    /// up goes back to character selection.
    /// </summary>
    public class RewardsTests : IDisposable
    {
        public void Dispose()
        {
            MatchSteps.Leave();
        }

        [Fact]
        public void LeftMatch_ShowsItsRewards_AndPickingThemUpGoesBackToCharacterSelection()
        {
            using (var player = MatchSteps.Boot())
            {
                MatchSteps.StartMatch(player);
                MatchSteps.QuitMatch(player);
                var end = LevelController.gameResult;
                player.Tick(3f);

                Assert.Equal("Rewards_message_labelTitle_youLeft", player.Label("UIRewards/labelTitle"));
                Assert.Equal(end.Stats.Values.Sum(s => s.Exp).ToString(), player.Label("UIRewards/rewardTV"));
                Assert.Equal(end.Silver.ToString(), player.Label("UIRewards/rewardSilverTV"));
                Assert.Equal(0, end.Silver);
                var ads = global::Player.Program.Find("UIRewards/btnWatchADS");
                Assert.True(ads == null || !ads.activeInHierarchy, "the double reward is offered for nothing");
                Assert.False(GameCore.UI.Map.UIMap.inst.gameObject.activeSelf);
                // The premium tile of a player without premium opens the premium pop-up with its lots.
                player.Click("UIRewards/grid/RewardElement(Clone)");
                player.Tick(0.5f);
                // Day and week for gold, month for the store's price (one the store stand-in leaves at 0).
                Assert.Equal("50", player.Label("Popups/UIPremiumPopup(Clone)/Premium(Clone)/_btnDayPremium/firstLabel"));
                Assert.Equal("200", player.Label("Popups/UIPremiumPopup(Clone)/Premium(Clone)/_btnWeekPremium/firstLabel"));
                Assert.StartsWith("0 ", player.Label("Popups/UIPremiumPopup(Clone)/Premium(Clone)/_btnMonthPremium/firstLabel"));

                player.Click("UIRewards/btnClose");
                Assert.False(player.Find("UICharacterSelection") == null);
                Assert.Equal(StateMachine.GameState.CharacterSelection, StateMachine.State);
            }
        }

        /// <summary>
        /// The newbie's match runs on the engine's clock to its own end while the player repairs generators: the
        /// maniac bot wounds, stuns and cages the survivors until none is left. The end message gives the experience
        /// and gold of the repair, silver half the experience; the result reaches the backend; the rewards show the
        /// repair's tile, the rating tile and the premium tile; survivors who lost get no rate-us prompt; the ad's
        /// double reward asks the backend and doubles the experience and silver shown.
        /// </summary>
        [Fact]
        public void MatchPlayedToItsEnd_ShowsTheRewardsOfEachStat_AndDoublesThemForAnAd()
        {
            using (var player = MatchSteps.Boot())
            {
                MatchSteps.StartMatch(player);
                var me = LevelController.me;
                var states = new List<PlayerState>();
                me.state.ListenUpdates(states.Add);

                // The player repairs generators, as its ability button has it do (the ability on a target),
                // until the match ends by itself.
                var repair = me.PlayerAbilities.GetAbility<Repair>();
                var step = 0;
                Assert.True(PlayerLoop.RunUntil(() =>
                {
                    if (++step % 10 == 0) RepairNearestGenerator(me, repair);
                    return LevelController.gameResult != null;
                }, 900f, 0.1f), "the match has not ended");

                var end = LevelController.gameResult;
                Assert.True(end.Reason == (int) EndGameReason.Dead || end.Reason == (int) EndGameReason.Escaped, "reason " + end.Reason);
                Assert.Equal(end.Reason == (int) EndGameReason.Escaped, end.Win);
                if (!end.Win)
                {
                    Assert.Equal(PlayerState.Dead, states.Last());
                    Assert.Subset(new HashSet<PlayerState>(states), new HashSet<PlayerState> { PlayerState.Wounded, PlayerState.Stunned, PlayerState.Locked });
                }
                Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, end.Stats.Keys.OrderBy(k => k));
                var repaired = end.Stats[(int) PlayerStat.SurvivorRepair];
                Assert.True(repaired.Exp > 0 && repaired.Gold > 0, "no reward for the repair");
                var exp = end.Stats.Values.Sum(s => s.Exp);
                Assert.Equal(exp / 2, end.Silver);
                var result = player.Request("/newbie/result");
                Assert.Contains("\"gold\": " + end.Gold + ", \"silver\": " + end.Silver, result);
                Assert.Contains("\"3\": " + repaired.Exp, result);

                Assert.True(PlayerSession.RunUntil(() => global::Player.Program.Find("UIRewards") != null && global::Player.Program.Find("UIRewards").activeInHierarchy, 30f),
                    "the rewards have not shown");
                player.Tick(3f);
                Assert.Equal(end.Win ? "Rewards_message_labelTitle_youSaved" : "Rewards_message_labelTitle_youDead", player.Label("UIRewards/labelTitle"));
                Assert.Equal(exp.ToString(), player.Label("UIRewards/rewardTV"));
                Assert.Equal(end.Gold.ToString(), player.Label("UIRewards/rewardGoldTV"));
                Assert.Equal(end.Silver.ToString(), player.Label("UIRewards/rewardSilverTV"));
                var tiles = player.Find("UIRewards").GetComponentsInChildren<UIRewards_Element>().Where(e => e.gameObject.activeSelf).ToList();
                Assert.Equal(3, tiles.Count);
                Assert.Equal(new[] { repaired.Exp.ToString(), "PlayerStat_SurvivorRepair" }, new[] { tiles[0].labelValue.text, tiles[0].thisDescription });
                Assert.Equal(new[] { "1", "Rewards_message_survivorNoBonus" }, new[] { tiles[1].rankValue.text, tiles[1].thisDescription });
                Assert.Equal("+0%", tiles[2].labelValue.text);
                // Only a survivor who escaped after being injured is asked to rate the game.
                if (!end.Win || !UIRewards.instance.GotInjured)
                    Assert.Null(global::Player.Program.Find("Popups/UIRateUs(Clone)"));

                Assert.True(Profile.Inst.value.DoubleRewardAvailable.value);
                player.Click("UIRewards/btnWatchADS");
                player.Request("/user/getBonusReward");
                Assert.True(PlayerSession.RunUntil(() => player.Label("UIRewards/rewardTV") == (exp * 2).ToString(), 5f), "the experience has not doubled");
                Assert.Equal((end.Silver * 2).ToString(), player.Label("UIRewards/rewardSilverTV"));
            }
        }

        /// <summary>
        /// The maniac's match: from its item slot the player throws its spears at the survivors in reach until its hits
        /// earn more experience than the config's limit for the rate-us prompt, and leaves. The rewards show the hits
        /// and the maniac's rating tile with its stars; the prompt waits for the rewards to be picked up.
        /// </summary>
        [Fact]
        public void ManiacWhoseHitsEarnedMoreThanTheLimit_IsAskedToRateTheGameAfterTheRewards()
        {
            using (var player = MatchSteps.Boot())
            {
                MatchSteps.StartMatch(player, "UIMainMenu/playManiacButton");
                var me = LevelController.me;
                Assert.Equal(Role.Maniac, me.playerData.role);
                var limit = Config.Inst.GetCommonProp(CommonProp.ShowRateUsMinExpManiac);
                var spear = player.Find("UIMap/Items/Slot0/ObjectItemButton(Clone)/button");
                Assert.True(PlayerLoop.RunUntil(() =>
                {
                    NGUIHost.Click(spear);
                    return me.PlayerStats.Sum(stat => stat.Value.exp) > limit;
                }, 900f, 0.1f), "the spears have not hit enough survivors");

                MatchSteps.QuitMatch(player);
                var hits = LevelController.gameResult.Stats[(int) PlayerStat.ManiacHit].Exp;
                Assert.True(hits > limit);
                player.Tick(3f);
                Assert.Equal("Rewards_message_youGotOut", player.Label("UIRewards/labelTitle"));
                var tiles = player.Find("UIRewards").GetComponentsInChildren<UIRewards_Element>().Where(e => e.gameObject.activeSelf).ToList();
                Assert.Equal(new[] { hits.ToString(), "PlayerStat_ManiacHit" }, new[] { tiles[0].labelValue.text, tiles[0].thisDescription });
                Assert.Equal("1", tiles[1].rankValue.text);
                Assert.Equal(3, tiles[1].GetComponentInChildren<UIRatingStars>().ratingStats.Count);
                Assert.Null(global::Player.Program.Find("Popups/UIRateUs(Clone)"));

                player.Click("UIRewards/btnClose");
                player.Find("Popups/UIRateUs(Clone)");
            }
        }

        /// <summary>
        /// While the player may act and is neither repairing nor on its way, it walks to the nearest generator not
        /// yet repaired to repair it.
        /// </summary>
        static void RepairNearestGenerator(PlayerObject me, Repair repair)
        {
            if (me.startTimer.value > 0 || !me.CheckState(PlayerState.Normal, PlayerState.Adrenaline, PlayerState.Wounded)) return;
            if (me.PlayerAbilities.CurrentAbility.value == repair || me.PlayerMovement.followingPath) return;
            var generator = LevelController.level.generators.Where(g => !g.repaired.value).OrderBy(g => g.Distance(me)).FirstOrDefault();
            if (generator != null) me.PlayerMovement.Input(repair, generator);
        }
    }
}
