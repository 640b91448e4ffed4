/*
 * Checks the experience, gold and silver rewards that PlayerStats works out from recorded stats
 * when a match ends. MakePlayer syncs the match config and builds a player with a daily gold
 * limit. The survivor test adds stats by hand. The maniac test makes PlayerStats.Update count
 * hits, catches and kills from a survivor's state changes on a shared level.
 */
using System.Linq;
using GameCore.Common.Game;
using GameCore.Common.Game.Stats;
using GameCore.Data;
using Xunit;

namespace Game.Tests.Match
{
    /// <summary>
    /// The rewards a player's stats give at the end of a match.
    /// </summary>
    [Collection("Match")]
    public class PlayerStatsTests
    {
        static PlayerObject MakePlayer(int characterId, int actorNr, int goldLimit = 100)
        {
            Config.Inst.OnSync(MatchData.MakeConfig());
            return new PlayerObject { playerDataState = { value = new PlayerData { characterId = characterId, actorNr = actorNr, userId = actorNr, goldLimit = goldLimit } } };
        }

        [Fact]
        public void Rewards_GiveExperiencePerStatAndATenthInGold_WithinTheDailyGoldLimit()
        {
            // The gold limit of 12 is below the 15 gold that the repair stat alone earns, so
            // GetGoldReward is capped at 12.
            var survivor = MakePlayer(1, 1, goldLimit: 12);

            survivor.PlayerStats.AddStat(PlayerStat.SurvivorRepair, 1.5f);
            survivor.PlayerStats.AddStat(PlayerStat.SurvivorHeal, 1f);
            survivor.PlayerStats.EndGame(false);
            // This stat is added after EndGame, so it earns nothing.
            survivor.PlayerStats.AddStat(PlayerStat.SurvivorFree, 1f);

            var rewards = survivor.PlayerStats.ToDictionary(pair => pair.Key, pair => pair.Value);
            // The reward list holds seven stats, both the ones earned and the ones not.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, rewards.Keys.Select(stat => (int)stat).OrderBy(stat => stat));
            // 1.5 repairs give 150 exp (100 each) and a tenth of that, 15, in gold.
            Assert.Equal(150f, rewards[PlayerStat.SurvivorRepair].exp);
            Assert.Equal(15f, rewards[PlayerStat.SurvivorRepair].gold);
            Assert.Equal(50f, rewards[PlayerStat.SurvivorHeal].exp);
            Assert.Equal(0f, rewards[PlayerStat.SurvivorFree].exp);
            // The match was lost (EndGame(false)), so the win stat gives nothing.
            Assert.Equal(0f, rewards[PlayerStat.SurvivorWin].exp);
            Assert.Equal(12, survivor.PlayerStats.GetGoldReward());
            Assert.Equal(100, survivor.PlayerStats.GetSilverReward());
        }

        [Fact]
        public void Update_CountsTheManiacsHitsCatchesAndKillsFromTheSurvivorsStates()
        {
            var maniac = MakePlayer(101, 1);
            var survivor = MakePlayer(1, 2);
            var level = new Level();
            level.AddInstance(maniac);
            level.AddInstance(survivor);

            // Each state is held for one Update of 0.1 s. The test expects 3 hits, 2 catches and 1
            // kill from this order.
            foreach (var state in new[] { PlayerState.Wounded, PlayerState.Stunned, PlayerState.Locked, PlayerState.Wounded, PlayerState.Stunned, PlayerState.Locked, PlayerState.Dead })
            {
                survivor.state.value = state;
                maniac.PlayerStats.Update(0.1f);
            }
            maniac.PlayerStats.EndGame(true);

            Assert.Equal(3f, maniac.PlayerStats.GetAmount(PlayerStat.ManiacHit));
            Assert.Equal(2f, maniac.PlayerStats.GetAmount(PlayerStat.ManiacCatch));
            Assert.Equal(1f, maniac.PlayerStats.GetAmount(PlayerStat.ManiacKill));
            Assert.Equal(1f, maniac.PlayerStats.GetAmount(PlayerStat.ManiacWin));
            // Silver is 50 per hit and per catch, 100 for the kill and 250 for the win: 150 + 100
            // + 100 + 250 = 600.
            Assert.Equal(3 * 50 + 2 * 50 + 100 + 250, maniac.PlayerStats.GetSilverReward());
        }
    }
}
