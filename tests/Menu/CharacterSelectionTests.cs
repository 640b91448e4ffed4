using GameCore.Data;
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
    }
}
