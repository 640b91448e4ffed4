/*
 * Checks that Config takes its data from a GameConfig message through OnSync. The tests cover the
 * reward for reaching a profile level, common props including a key that was never set, and a null
 * sync that must leave already-loaded data in place. Each test builds the same fixture with
 * MakeConfig.
 */
using Google.Protobuf;
using GameCore.Data;
using GameCore.Net.Rest;
using Xunit;

namespace Game.Tests.Data
{
    public class ConfigTests
    {
        /// <summary>
        /// Fixture: SkipUpgradePrice is 25, items 7 and 8 unlock at levels 3 and 4, character 2
        /// (Survivor) unlocks at 3 and character 101 (Maniac) at 1, and level 3 pays 10 gold and
        /// 200 silver.
        /// </summary>
        static GameConfig MakeConfig()
        {
            var message = new GameConfig();
            message.CommonProps.Add((int) CommonProp.SkipUpgradePrice, 25);
            message.Items.Add(7, new GameConfig.Types.Item { Name = "Grenade", UnlockLevel = 3 });
            message.Items.Add(8, new GameConfig.Types.Item { Name = "ToolBox", UnlockLevel = 4 });
            message.Characters.Add(2, new GameConfig.Types.Character { Role = GameConfig.Types.CharacterRole.Survivor, UnlockLevel = 3 });
            message.Characters.Add(101, new GameConfig.Types.Character { Role = GameConfig.Types.CharacterRole.Maniac, UnlockLevel = 1 });
            message.Levels.Add(3, new GameConfig.Types.Level { Exp = 500, Reward = new GameConfig.Types.CurrencyReward { Gold = 10, Silver = 200 } });
            return message;
        }

        [Fact]
        public void ProfileLevelUpReward_GivesWhatUnlocksAtTheLevelAndItsCurrency()
        {
            var config = new Config();
            // Serialising the message and parsing it back makes Config read data that has gone
            // through the protobuf wire format.
            config.OnSync(GameConfig.Parser.ParseFrom(MakeConfig().ToByteArray()));

            // At level 3 only item 7 and character 2 match; item 8 (level 4) and character 101
            // (level 1) are left out, as the exact arrays below require.
            var reward = config.GetRewardForProfileLevelUp(3);

            Assert.Equal(new[] { 2 }, reward.OpenedCharacters);
            Assert.Equal(new[] { 7 }, reward.OpenedItems);
            Assert.Equal(10, reward.CurrencyReward.gold);
            Assert.Equal(200, reward.CurrencyReward.silver);
        }

        [Fact]
        public void GetCommonProp_ReadsTheMessageAndIsZeroForAnAbsentKey()
        {
            var config = new Config();
            config.OnSync(MakeConfig());

            Assert.True(config.loaded);
            Assert.Equal(25, config.GetCommonProp(CommonProp.SkipUpgradePrice));
            // Silver2Gold is never added to CommonProps, so this expects 0 rather than an
            // exception.
            Assert.Equal(0, config.GetCommonProp(CommonProp.Silver2Gold));
        }

        [Fact]
        public void OnSync_WithoutAMessage_KeepsTheConfig()
        {
            var config = new Config();
            config.OnSync(MakeConfig());

            // A null message must be ignored; the earlier data, including role Maniac for
            // character 101, is still expected afterwards.
            config.OnSync(null);

            Assert.Equal(Role.Maniac, config.Characters[101].role);
        }
    }
}
