using System;
using System.Linq;
using GameCore.Common;
using Game.Tests.Player;
using UnityEngine;
using Xunit;

namespace Game.Tests.MatchJobs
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

                Assert.Equal("Rewards_message_labelTitle_youLeft", Label(player, "UIRewards/labelTitle"));
                Assert.Equal(end.Stats.Values.Sum(s => s.Exp).ToString(), Label(player, "UIRewards/rewardTV"));
                Assert.Equal(end.Silver.ToString(), Label(player, "UIRewards/rewardSilverTV"));
                Assert.Equal(0, end.Silver);
                var ads = global::Player.Program.Find("UIRewards/btnWatchADS");
                Assert.True(ads == null || !ads.activeInHierarchy, "the double reward is offered for nothing");
                Assert.False(GameCore.UI.Map.UIMap.inst.gameObject.activeSelf);

                player.Click("UIRewards/btnClose");
                Assert.False(player.Find("UICharacterSelection") == null);
                Assert.Equal(StateMachine.GameState.CharacterSelection, StateMachine.State);
            }
        }

        static string Label(PlayerSession player, string path)
        {
            return player.Find(path).GetComponent<UILabel>().text;
        }
    }
}
