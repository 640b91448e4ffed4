using Game.Tests.Player;
using GameCore.Common;
using GameCore.Common.AudioSystem;
using GameCore.Data;
using Xunit;

namespace Game.Tests.Menu
{
    /// <summary>
    /// The settings pop-up (main menu's settings button): language, sound, the admin toggles, sign-in to
    /// Google Play (refused on this host) and the account reset (after which the backend refuses the old account).
    /// </summary>
    public class SettingsTests
    {
        const string Settings = "Popups/SettingsAndroid(Clone)";

        [Fact]
        public void SettingsChangeLanguageSoundAndTogglesSignInIsRefusedAndResetIsSent()
        {
            using (var player = new PlayerSession())
            {
                try
                {
                    // A device that chose English before; the list's first button (the path's) is Russian.
                    ActionManager.Language = "en";
                    player.Click("UIMainMenu/settingsButton");
                    Assert.Equal("English", player.Label(Settings + "/languageCurrentLabel"));
                    player.Click(Settings + "/bntOpenLanguageList");
                    Assert.Equal("Russian", player.Label(Settings + "/backgound/grid/bntPref(Clone)/languageField"));
                    player.Click(Settings + "/backgound/grid/bntPref(Clone)/btn");
                    Assert.Equal("Russian", player.Label(Settings + "/languageCurrentLabel"));
                    Assert.Equal("ru", ActionManager.Language);
                    // The choice closes the list.
                    Assert.False(global::Player.Program.Find(Settings + "/backgound/grid/bntPref(Clone)/btn").activeInHierarchy);

                    player.Find(Settings + "/sliderMusicBackground").GetComponent<UISlider>().value = 0.25f;
                    Assert.Equal(0.25f, AudioManager.BackgroundVolume, 3);

                    // A release build hides the admin toggles and the gold cheat; a developer build shows them and takes them as
                    // toggled.
                    Assert.False(global::Player.Program.Find(Settings + "/btnOffline").activeInHierarchy);
                    Assert.False(global::Player.Program.Find("UIReferenceResources/btnAddGold").activeSelf);
                    player.Click(Settings + "/btnClose");
                    player.Tick(0.3f);
                    ActionManager.Instance.isReleaseVersion = false;
                    // So is the frame-rate meter, which counts the frames (here 20 a second).
                    var meter = global::Player.Program.Find("UIReferenceResources/FPSMeter");
                    Assert.False(meter.activeSelf);
                    meter.SetActive(true);
                    player.Tick(1f);
                    Assert.Equal("FPS: 20.00", player.Label("UIReferenceResources/FPSMeter"));
                    player.Click("UIMainMenu/settingsButton");
                    player.Click(Settings + "/btnBotsOn");
                    Assert.Equal(" ", player.Label(Settings + "/btnBotsOn/Child0"));
                    player.Click(Settings + "/btnOffline");
                    Assert.Equal(" ", player.Label(Settings + "/btnOffline/Child0"));
                    Assert.False(SettingsController.instance.isOffline);
                    Assert.False(SettingsController.instance.isBotsOn);
                    // A release build keeps the bots on and plays offline while the player is a newbie, whatever
                    // the toggles stored.
                    ActionManager.Instance.isReleaseVersion = true;
                    Assert.True(SettingsController.instance.isBotsOn);
                    Assert.Equal(Profile.Inst.value.IsNewbie.value, SettingsController.instance.isOffline);

                    player.Click(Settings + "/btnLogin");
                    player.Tick(0.5f);
                    Assert.False(StateMachine.Instance.ConnectedSN.value);
                    Assert.Equal("Settings_BintToSocial_ButtonLabel", player.Label(Settings + "/btnLogin"));

                    player.Click(Settings + "/btnReset");
                    player.Request("/auth/reset");

                    player.Click(Settings + "/btnClose");
                    player.Tick(0.3f);
                    Assert.Null(global::Player.Program.Find(Settings));

                    // The reset drops the account's token: the next call is refused and the rename says so.
                    player.Click("UIReferenceResources/levelButton");
                    player.Type("Popups/UIPlayerProfile(Clone)/inputField", "Hero");
                    Assert.Contains("error 400", player.Request("/user/saveName"));
                    player.Tick(0.5f);
                    Assert.Equal("Setting_Error_WithSave", player.Label("Popups/Tooltip/bubble_sprite/bubble_text"));
                }
                finally
                {
                    ActionManager.Language = "ru";
                }
            }
        }
    }
}
