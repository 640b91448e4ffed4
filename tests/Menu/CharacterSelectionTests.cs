using System.IO;
using System.Linq;
using Backend;
using Game.Tests.Player;
using GameCore.Data;
using GameCore.Net.Rest;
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

                    player.Click("UICharacterSelection/Frames/CharFrame_Character_shortName_2");
                    Assert.Equal(2, Profile.Inst.value.Characters.SelectedSurvivor.value.Id);
                    player.Click("UICharacterSelection/btnUnlockForGold");
                    var request = player.Request("/user/unlockCharacter");
                    Assert.Contains("\"id\": 2, \"forGold\": true", request);
                });
                CharacterScreen.NoExceptions(log);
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
        /// Syncs the profile with the starting user of the backend's data, changed, as an answer would.
        /// </summary>
        static void Sync(System.Action<StateUser> change)
        {
            var json = string.Join("\n", File.ReadAllLines(GameBackend.DefaultDataFile).SkipWhile(line => line.StartsWith("//")));
            var user = JsonParser.Default.Parse<StateMain>(json).User;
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
