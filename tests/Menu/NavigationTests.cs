using Assets.Scripts.GameCore.UI.PopupManager;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using Game.Tests.Player;
using GameCore.Common;
using GameCore.UI;
using GameCore.UI.CharacterSelection;
using GameCore.UI.MainMenu;
using UnityEngine;
using Xunit;
using GameState = GameCore.Common.StateMachine.GameState;

namespace Game.Tests.Menu
{
    /// <summary>
    /// The main menu's buttons, the screens' back, the pop-ups and the device's back key.
    /// </summary>
    public class NavigationTests
    {
        /// <summary>
        /// Boots with the statics of the main menu and of the character screen as a fresh start has them.
        /// </summary>
        static PlayerSession Boot()
        {
            return new PlayerSession(typeof(UIMainMenu), typeof(UICharacterSelection), typeof(UICharacterSelection_InventoryElement), typeof(UICharacterSelection_ItemAnchor));
        }

        static bool Shown(string path)
        {
            var go = global::Player.Program.Find(path);
            return go != null && go.activeInHierarchy;
        }

        /// <summary>
        /// The button opens the screen of the state in place of the menu; the screen's back button returns to it.
        /// </summary>
        static void OpensAndGoesBack(PlayerSession player, string button, string screen, GameState state, string back)
        {
            player.Click(button);
            Assert.Equal(state, StateMachine.State);
            Assert.True(Shown(screen) && !Shown("UIMainMenu"));
            player.Click(screen + "/" + back);
            Assert.Equal(GameState.MainMenu, StateMachine.State);
            Assert.True(Shown("UIMainMenu") && !Shown(screen));
        }

        [Fact]
        public void MenuButtonsOpenScreensAndPopupsAndBackReturns()
        {
            using (var player = Boot())
            {
                // The hidden button opens the log list on the sixth tap in a row; its back hides it.
                for (var i = 0; i < 6; i++)
                {
                    Assert.False(Shown("UILogList"));
                    player.Click("UIMainMenu/secretBtn");
                    player.Tick(0.1f);
                }
                Assert.Contains("[Purchase]", player.Label("UILogList/labelForLogs"));
                player.Click("UILogList/btnBack");
                Assert.False(Shown("UILogList"));
                Assert.True(Shown("UIMainMenu"));
                // A locked button's lock tells why it is locked.
                player.Click("UIMainMenu/questsButton/Lock");
                Assert.Equal("MainMenu_PlayWithFriends_Quest", player.Label("Popups/Tooltip/bubble_sprite/bubble_text"));

                OpensAndGoesBack(player, "UIMainMenu/playManiacButton", "UICharacterSelection", GameState.CharacterSelection, "btnBack");
                OpensAndGoesBack(player, "UIMainMenu/workshopManiacButton", "UIWorkShop", GameState.Workhouse, "btnClouseMan");
                // The shop (from the gold counter) goes back to the screen it came from.
                OpensAndGoesBack(player, "UIReferenceResources/goldButton", "UIShop", GameState.Shop, "btnBack");
                // Pop-ups close with their exit buttons.
                player.Click("UIMainMenu/settingsButton");
                player.Find("Popups/SettingsAndroid(Clone)");
                player.Click("Popups/SettingsAndroid(Clone)/btnClose");
                player.Tick(0.3f);
                Assert.False(Shown("Popups/SettingsAndroid(Clone)"));

                player.Click("UIMainMenu/helpButton");
                player.Find("Popups/UIHelp(Clone)");
                player.Click("Popups/UIHelp(Clone)/closeBtn");
                player.Tick(0.3f);
                Assert.False(Shown("Popups/UIHelp(Clone)"));

                player.Click("UIMainMenu/exitButton");
                player.Find("Popups/SimpleDialog(Clone)");
                player.Click("Popups/SimpleDialog(Clone)/ButtonPositive");
                player.Tick(0.3f);
                Assert.False(Shown("Popups/SimpleDialog(Clone)"));
                Assert.True(Shown("UIMainMenu"));
            }
        }

        [Fact]
        public void BackKeyClosesTheTopPopupThenDoesTheScreensBack()
        {
            using (var player = Boot())
            {
                // The device's back key: PopupManager's top pop-up first, then the state machine's back.
                player.Click("UIMainMenu/helpButton");
                player.Find("Popups/UIHelp(Clone)");
                StateMachine.BackButtonAction();
                StateMachine.BackButtonAction();
                player.Tick(0.3f);
                // The quit dialog (High) hides the help (Normal); a second one is not queued.
                Assert.True(Shown("Popups/SimpleDialog(Clone)") && !Shown("Popups/UIHelp(Clone)"));
                Assert.Equal(1, Count("Popups", "SimpleDialog(Clone)"));
                Assert.True(PopupManager.Instance.CloseNonPriorityPopupDialog());
                player.Tick(0.3f);
                Assert.True(Shown("Popups/UIHelp(Clone)") && !Shown("Popups/SimpleDialog(Clone)"));

                // An error dialog outranks the help and the back key leaves it open.
                PopupManager.Instance.InitializeErrorDialog(PopupType.Error);
                player.Tick(0.3f);
                Assert.True(Shown("Popups/ErrorDialog(Clone)") && !Shown("Popups/UIHelp(Clone)"));
                Assert.False(PopupManager.Instance.CloseNonPriorityPopupDialog());
                player.Click("Popups/ErrorDialog(Clone)/ButtonExit");
                player.Tick(0.3f);
                Assert.True(PopupManager.Instance.CloseNonPriorityPopupDialog());
                player.Tick(0.3f);
                Assert.Equal(0, Count("Popups", "UIHelp(Clone)"));

                // The key itself (BackButtonAction): a pop-up closes first; then a screen's state goes back to the
                // main menu.
                StateMachine.State = GameState.Workhouse;
                Assert.False(Shown("UIMainMenu"));
                PopupManager.Instance.InitializeDialog<UIHelp>(PopupType.Unique, PriorityOfPopupDialog.Normal);
                player.Tick(0.3f);
                Assert.True(Shown("Popups/UIHelp(Clone)"));
                Input.PressKey(KeyCode.Escape);
                player.Tick(0.3f);
                Assert.False(Shown("Popups/UIHelp(Clone)"));
                Assert.Equal(GameState.Workhouse, StateMachine.State);
                Input.PressKey(KeyCode.Escape);
                player.Tick(0.3f);
                Assert.Equal(GameState.MainMenu, StateMachine.State);
                Assert.True(Shown("UIMainMenu"));
            }
        }

        static int Count(string parent, string name)
        {
            var count = 0;
            foreach (Transform child in global::Player.Program.Find(parent).transform)
            {
                if (child.name == name)
                    count++;
            }
            return count;
        }

        [Fact]
        public void StateHistoryKeepsEachStateOnceAndFindsTheLastOfAFilter()
        {
            // The main menu starts the history over; coming back to a state cuts what followed it.
            StateHistory.UpdateState(GameState.MainMenu);
            StateHistory.UpdateState(GameState.CharacterSelection);
            StateHistory.UpdateState(GameState.Shop);
            StateHistory.UpdateState(GameState.Workhouse);
            StateHistory.UpdateState(GameState.Shop);
            Assert.Equal(GameState.CharacterSelection, StateHistory.GetLastState());
            Assert.Equal(GameState.CharacterSelection, StateHistory.GetLastState(GameState.Workhouse, GameState.CharacterSelection));
            Assert.Equal(GameState.Shop, StateHistory.GetLastState(GameState.Shop, GameState.CharacterSelection));

            // A filter that matches nothing falls back to the main menu.
            StateHistory.UpdateState(GameState.MainMenu);
            StateHistory.UpdateState(GameState.Workhouse);
            Assert.Equal(GameState.MainMenu, StateHistory.GetLastState(GameState.Lobby));
            Assert.Equal(GameState.MainMenu, StateHistory.GetLastState());
        }
    }
}
