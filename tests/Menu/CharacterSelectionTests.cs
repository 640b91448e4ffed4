using System.IO;
using System.Linq;
using Backend;
using Game.Tests.Player;
using GameCore.Data;
using GameCore.Net.Rest;
using GameCore.UI.CharacterSelection;
using Google.Protobuf;
using Xunit;

namespace Game.Tests.Menu
{
    /// <summary>
    /// The character screen: role, characters, their level, parameters and unlocking.
    /// </summary>
    public class CharacterSelectionTests
    {
        [Fact]
        public void PlayOpensTheRolesCharactersAndALockedOneIsUnlockedForGold()
        {
            using (var player = CharacterScreen.Boot())
            {
                var log = CharacterScreen.Logged(() =>
                {
                    player.Click("UIMainMenu/playSurvivorButton");
                    Assert.Equal("1", player.Label("UICharacterSelection/Frames/CharFrame_Character_shortName_1/labelLevel"));
                    Assert.Equal("1", player.Label("UICharacterSelection/RatingSurvivor/level"));
                    player.Click("UICharacterSelection/Tabs/Parameters/Button");
                    Assert.Equal("CharacterAttribute_SurvivorMedicine", player.Label("UICharacterSelection/Parametrs/Parametr_0/labelParametrName"));
                    Assert.Equal("1", player.Label("UICharacterSelection/Parametrs/Parametr_0/labelCurrentValue"));
                    Assert.Equal("500", player.Label("UICharacterSelection/Parametrs/levelUpBtn_buy/secondLabel"));

                    player.Click("UICharacterSelection/Frames/CharFrame_Character_shortName_2");
                    Assert.Equal(2, Profile.Inst.value.Characters.SelectedSurvivor.value.Id);
                    Assert.Equal("100", player.Label("UICharacterSelection/btnUnlockForGold/secondLabel"));
                    player.Click("UICharacterSelection/btnUnlockForGold");
                    var request = player.Request("/user/unlockCharacter");
                    Assert.Contains("\"id\": 2, \"forGold\": true", request);
                });
                CharacterScreen.NoExceptions(log);
            }
        }

        /// <summary>
        /// The backend's maniac has level 3: its third item slot is bought for gold from the slot's pop-up, and its
        /// next level, dearer than the silver, buys the missing silver for gold first.
        /// </summary>
        [Fact]
        public void TheManiacsThirdSlotIsBoughtForGoldAndItsLevelWithSilverBoughtForGold()
        {
            using (var player = CharacterScreen.Boot())
            {
                player.Click("UIMainMenu/playManiacButton");
                player.Click("UICharacterSelection/ItemAnchors/ItemAnchor_2/ItemElement(Clone)/Ico");
                player.Click("Popups/UIUnlockPopup(Clone)/BuySlotBtn");
                Assert.Contains("{ \"id\": 101 }", player.Request("/user/unlockCharacterSlot"));

                player.Click("UICharacterSelection/Tabs/Parameters/Button");
                player.Click("UICharacterSelection/Parametrs/levelUpBtn_buy");
                player.Click("Popups/UIDialog_NeedSilver(Clone)/btnMain");
                Assert.Contains("{ \"count\": 500 }", player.Request("/shop/exchangeSilver"));
                Assert.Contains("{ \"type\": \"CharacterLevelUpgradeType\", \"data\": 101 }", player.Request("/user/upgrade"));
            }
        }

        /// <summary>
        /// A locked character is unlocked with fragments once the player has its level and its fragments,
        /// and for the common gold price before that, if the gold is there; otherwise nothing is sent.
        /// </summary>
        [Fact]
        public void UnlockTakesFragmentsFromTheCharactersLevelOnAndGoldBelowIt()
        {
            using (var player = CharacterScreen.Boot())
            {
                const string Screen = "UICharacterSelection/";
                player.Click("UIMainMenu/playSurvivorButton");
                player.Click(Screen + "Frames/CharFrame_Character_shortName_2");
                Assert.False(global::Player.Program.Find(Screen + "btnUnlockCharacter").activeSelf);
                player.Find(Screen + "btnUnlockForGold");

                Sync(user => user.Balance.Gold = 50);
                player.Click(Screen + "btnUnlockForGold");
                player.Find("Popups/UIDialog_NeedGold(Clone)");
                Assert.Equal(0, Requests(player));

                Sync(user => { user.Level = 2; user.Balance.Fragments = 20; });
                Assert.False(global::Player.Program.Find(Screen + "btnUnlockForGold").activeSelf);
                player.Click(Screen + "Frames/CharFrame_Character_shortName_1");
                player.Click(Screen + "Frames/CharFrame_Character_shortName_2");
                player.Click(Screen + "btnUnlockCharacter");
                Assert.Equal(0, Requests(player));

                Sync(user => { user.Level = 2; user.Balance.Fragments = 30; });
                player.Click(Screen + "btnUnlockCharacter");
                Assert.Contains("\"id\": 2 }", player.Request("/user/unlockCharacter"));
            }
        }

        /// <summary>
        /// The skill tree shows the skills learned up to the character's skill level, each next one learnable
        /// from three character levels a skill on (the first of them with a plus), the others locked; a
        /// learnable skill opens with its price, a skill whose previous one is not learned is not bought.
        /// The tree has ten skills, so the config is given ten (the backend's data has three).
        /// </summary>
        [Fact]
        public void TheSkillTreeShowsLearnedLearnableAndLockedSkills()
        {
            using (var player = CharacterScreen.Boot())
            {
                var config = Data().Config;
                for (var level = 4; level <= 10; level++)
                    config.Characters[1].Skills[level] = new GameConfig.Types.Character.Types.CharacterSkill { Type = 2, Value = level, CharLevel = level, Id = 100 + level };
                for (var level = 3; level < 10; level++)
                    config.CharacterSkillLevels[level] = new GameConfig.Types.CharacterSkillLevel { SilverPrice = 1000 * level, UpgradeTime = level };
                Config.Inst.OnSync(config);
                Sync(user => user.Characters[1].Level = 3);
                var log = CharacterScreen.Logged(() =>
                {
                    player.Click("UIMainMenu/playSurvivorButton");
                    player.Click("UICharacterSelection/Tabs/Skills/Button");

                    const string Tree = "UICharacterSelection/UICharacterSelection_Skills/";
                    var skills = player.Find(Tree.TrimEnd('/')).GetComponent<UICharacterSelection_Skills>().listSkillIcons;
                    Assert.True(skills[0].isAvailable && !skills[0].studied && skills[0].plusIcon.gameObject.activeSelf);
                    Assert.All(skills.Skip(1), icon => Assert.False(icon.plusIcon.gameObject.activeSelf));
                    Assert.Equal("+10%", player.Label(Tree + "Icons/Skill_2/label"));

                    player.Click(Tree + "Icons/Skill_1");
                    player.Find(Tree + "Popup/skillUpBtn_buy");
                    Assert.Equal(300, player.Find(Tree + "Popup").GetComponent<UICharacterSelection_Popup>().pricePay);
                    Assert.Equal("300", player.Label(Tree + "Popup/skillUpBtn_buy/secondLabel"));
                    player.Click(Tree + "Icons/Skill_2");
                    player.Click(Tree + "Popup/skillUpBtn_buy");
                    lock (player.Backend.Log)
                        Assert.DoesNotContain(player.Backend.Log, line => line.StartsWith("[backend] POST /user/upgrade "));
                });
                CharacterScreen.NoExceptions(log);
            }
        }

        [Fact]
        public void TheItemsTabKeepsItsHeaderWhenTheCharactersLevelChanges()
        {
            using (var player = CharacterScreen.Boot())
            {
                player.Click("UIMainMenu/playSurvivorButton");
                player.Click("UICharacterSelection/Tabs/Parameters/Button");
                player.Click("UICharacterSelection/Tabs/Items/Button");
                Assert.Equal("CharcaterSelection_Tab_Stock", player.Label("UICharacterSelection/Header"));

                Sync(user => user.Characters[1].Level = 3);
                player.Tick(0.1f);
                Assert.Equal("CharcaterSelection_Tab_Stock", player.Label("UICharacterSelection/Header"));
            }
        }

        static StateMain Data()
        {
            var json = string.Join("\n", File.ReadAllLines(GameBackend.DefaultDataFile).SkipWhile(line => line.StartsWith("//")));
            return JsonParser.Default.Parse<StateMain>(json);
        }

        /// <summary>
        /// Syncs the profile with the starting user of the backend's data, changed, as an answer would.
        /// </summary>
        static void Sync(System.Action<StateUser> change)
        {
            var user = Data().User;
            user.Id = Profile.Inst.value.UserId.value;
            change(user);
            Profile.OnSync(new StateMain { User = user });
        }

        static int Requests(PlayerSession player)
        {
            player.Tick(0.3f);
            lock (player.Backend.Log)
                return player.Backend.Log.Count(line => line.StartsWith("[backend] POST /user/unlockCharacter "));
        }
    }
}
