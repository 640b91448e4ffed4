using Game.Tests.Player;
using GameCore.RateUs;
using Xunit;

namespace Game.Tests.Menu
{
    /// <summary>
    /// Rate us (opened from the settings here): few stars lead to the feedback pop-up, many to the store page.
    /// </summary>
    public class RateUsTests
    {
        const string RateUs = "Popups/UIRateUs(Clone)";
        const string Feedback = "Popups/UIFeedback(Clone)";

        static bool Shown(string path)
        {
            var go = global::Player.Program.Find(path);
            return go != null && go.activeInHierarchy;
        }

        static void OpenRateUs(PlayerSession player)
        {
            // The settings' rate-us buttons are admin widgets: a developer build.
            GameCore.Common.ActionManager.Instance.isReleaseVersion = false;
            player.Click("UIMainMenu/settingsButton");
            player.Click("Popups/SettingsAndroid(Clone)/btnOpenRateUs");
            player.Tick(0.3f);
            player.Find(RateUs);
        }

        [Fact]
        public void FewStarsAskForFeedbackAndManyOpenTheStorePage()
        {
            using (var player = new PlayerSession())
            {
                OpenRateUs(player);
                // No star: a hint, and the prompt stays.
                player.Click(RateUs + "/_sendBtn");
                Assert.Equal("RateUs_tooltip", TooltipManager.instance.bubble_text.text);
                Assert.False(RateUsController.RateUsShown);
                player.Click(RateUs + "/star2/Button");
                player.Click(RateUs + "/_sendBtn");
                player.Tick(0.3f);
                Assert.True(RateUsController.RateUsShown);
                Assert.False(Shown(RateUs));

                // Feedback is sent only with some text.
                player.Click(Feedback + "/_submitBtn");
                Assert.Equal("Feedback_tooltip_tooltip", TooltipManager.instance.bubble_text.text);
                player.Type(Feedback + "/_inputField", "Too dark");
                player.Click(Feedback + "/_submitBtn");
                player.Tick(0.3f);
                Assert.False(Shown(Feedback));

                // The admin reset asks again; five stars open the store page.
                player.Click("UIMainMenu/settingsButton");
                player.Click("Popups/SettingsAndroid(Clone)/btnResetRateUs");
                Assert.False(RateUsController.RateUsShown);
                player.Click("Popups/SettingsAndroid(Clone)/btnOpenRateUs");
                player.Tick(0.3f);
                player.Click(RateUs + "/star5/Button");
                var printed = CharacterScreen.Logged(() => player.Click(RateUs + "/_sendBtn"));
                Assert.Contains("[OpenURL] market://details?id=", printed);
                Assert.True(RateUsController.RateUsShown);

                // The prompt after a match is not shown again once answered.
                player.Tick(0.3f);
                RateUsController.ShowRateUs();
                player.Tick(0.3f);
                Assert.False(Shown(RateUs));
            }
        }
    }
}
