/*
 * Tests the profile pop-up through a PlayerSession, and PlayerNameValidator on its own. The
 * constructor makes sure a UII2Localize instance exists before any test builds a validator. The
 * session test opens the pop-up, types an invalid name and then a valid one, and checks the
 * backend log: only the valid name may produce a saveName request, and only once. The other two
 * tests pin the validator's rule order and the names it accepts.
 */
using Assets.Scripts.GameCore.Validation;
using Game.Tests.Player;
using GameCore.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests.Menu
{
    /// <summary>
    /// The profile pop-up (from the resources bar's level button): the player's id and level, and a rename that
    /// the name validator checks before /user/saveName.
    /// </summary>
    public class ProfileTests
    {
        /// <summary>
        /// The pop-up sits under Popups as an instantiated prefab, hence Unity's "(Clone)" suffix.
        /// </summary>
        const string Profile = "Popups/UIPlayerProfile(Clone)";

        public ProfileTests()
        {
            // The validator's messages are localized by the scene's localization object.
            if (UII2Localize.Inst == null)
                new GameObject("Localization").AddComponent<UII2Localize>();
        }

        [Fact]
        public void ProfileShowsThePlayerAndSendsOnlyAValidName()
        {
            using (var player = new PlayerSession())
            {
                player.Click("UIReferenceResources/levelButton");
                player.Tick(0.1f);
                // The id label ends with the player's id, 1.
                Assert.EndsWith(" 1", player.Label(Profile + "/labelPlayerID"));
                Assert.Equal("Profile_Level 1", player.Label(Profile + "/labelPlayerLevel"));
                Assert.Equal("Player", player.Find(Profile + "/inputField").GetComponent<UIInput>().value);

                // Too short: refused with the validator's message, nothing sent.
                player.Type(Profile + "/inputField", "A");
                player.Tick(0.3f);
                // The tooltip shows the validator's message key for a name that is too short.
                Assert.Equal("Setting_Error_Long", player.Label("Popups/Tooltip/bubble_sprite/bubble_text"));
                lock (player.Backend.Log)
                    Assert.DoesNotContain(player.Backend.Log, line => line.Contains("/user/saveName"));
                // A tap closes the message.
                player.Click(Profile + "/labelPlayerID");
                player.Tick(0.2f);
                // After the tap the tooltip object still exists but is inactive.
                Assert.False(global::Player.Program.Find("Popups/Tooltip").activeInHierarchy);

                player.Type(Profile + "/inputField", "Hero 7");
                Assert.Contains("\"name\": \"Hero 7\"", player.Request("/user/saveName"));
                // The field keeps the name that was sent.
                Assert.Equal("Hero 7", player.Find(Profile + "/inputField").GetComponent<UIInput>().value);

                player.Click(Profile + "/btnClose");
                player.Tick(1f);
                // Null here means the closed pop-up was destroyed, not just hidden.
                Assert.Null(global::Player.Program.Find(Profile));
                // Sent once: the field's losing focus sends it no second time.
                lock (player.Backend.Log)
                    Assert.Single(player.Backend.Log, line => line.Contains("/user/saveName"));
            }
        }

        /// <summary>
        /// Each name breaks at least one rule, and the expected message is the first broken rule's.
        /// "" gets the same too-short key as "A" above, and the 16-letter name is one longer than
        /// the 15 accepted below.
        /// </summary>
        [Theory]
        [InlineData(" ab", "Setting_Error_NameNotBeginWithSpace")]
        [InlineData("_ab", "Setting_Error_CharNotValid")]
        [InlineData("", "Setting_Error_Long")]
        [InlineData("ab ", "Setting_Error_noSpaceOnLastCharName")]
        [InlineData("ab!", "Setting_Error_noSpaceOnFirstCharName")]
        [InlineData("a b c", "Setting_Error_OneSpace")]
        [InlineData("abcdefghijklmnop", "Setting_Error_CharError")]
        public void NameValidatorRefusesWithTheFirstRuleBroken(string name, string message)
        {
            var validator = new PlayerNameValidator();
            // ErrorMessage reflects the last IsValid call on this validator.
            Assert.False(validator.IsValid(name));
            Assert.Equal(message, validator.ErrorMessage);
        }

        [Fact]
        public void NameValidatorTakesTwoToFifteenLettersAndDigitsWithOneInnerSpace()
        {
            var validator = new PlayerNameValidator();
            // These are the edges: 2 letters, one inner space, and 15 letters.
            Assert.True(validator.IsValid("ab"));
            Assert.True(validator.IsValid("Hero 7"));
            Assert.True(validator.IsValid("abcdefghijklmno"));
            // After a valid name, no message is left.
            Assert.Null(validator.ErrorMessage);
        }
    }
}
