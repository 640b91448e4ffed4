using System;
using System.Linq;
using System.Threading;
using Game.Tests.Player;
using GameCore.Common;
using GameCore.Common.Game.Abilities;
using GameCore.Data;
using GameCore.Multiplayer;
using GameCore.Net.Rest;
using GameCore.Tools;
using GameCore.UI.Lobby;
using GameCore.UI.Map;
using GameSimulation.Core;
using UnityEngine;
using Xunit;
using Lobby = GameSimulation.Core.Lobby.Lobby;

namespace Game.Tests.MatchFlow
{
    /// <summary>
    /// The online match as the player plays it: the lobby screen connects the client (MultiplayerCarrier,
    /// PhotonMultiplayer) to the Photon stand-in, whose MatchmakingPlugin groups the player with bots and whose
    /// GameCorePlugin runs the match. The server's clock moves with the client's frames (50 ms a frame).
    /// </summary>
    [Collection("Match")]
    public class OnlineMatchTests : IDisposable
    {
        const int FrameMilliseconds = 50;

        public OnlineMatchTests()
        {
            PhotonServer.ClockByHost = true;
            Lobby.AllowBots = true;
        }

        public void Dispose()
        {
            // The app has ended: the rooms let the player's place go (their PlayerTtl) and, empty, close (their
            // EmptyRoomTtl), the lobby's threads and the match with them.
            PhotonServer.RunTimers(61000);
            Lobby.AllowBots = false;
            PhotonServer.ClockByHost = false;
        }

        /// <summary>
        /// Runs client frames, the server's timers running the frame's time after each. The lobby matches on
        /// threads of its own, a pass a second of real time: while in the lobby each frame waits a little.
        /// </summary>
        static bool Run(Func<bool> until, float seconds)
        {
            return PlayerSession.RunUntil(() =>
            {
                PhotonServer.RunTimers(FrameMilliseconds);
                if (PhotonNetwork.inRoom && PhotonNetwork.room.Name == "Lobby")
                    Thread.Sleep(10);
                return until();
            }, seconds);
        }

        /// <summary>
        /// What the character selection's start button does (the lobby screen), until the match has started in
        /// the client: the lobby's seats filled with the player and bots, the match room joined, the level made.
        /// </summary>
        static void StartOnlineMatch(PlayerSession player)
        {
            // The backend's user is a newbie, whom a release build sends offline: a developer build with the
            // settings' offline switch off plays online.
            ActionManager.Instance.isReleaseVersion = false;
            PlayerPrefs.SetInt("isOffline", 0);
            // The result of a match an earlier session of this process played.
            LevelController.gameResult = null;
            UILobby.instance.InitScreen();
            player.Request("/game/reserveSlot");

            Assert.True(Run(() => MultiplayerCarrier.instance.total == 5, 60), "seats filled: " + MultiplayerCarrier.instance.total);
            Assert.True(Run(() => GameObject.Find("/Map") != null && LevelController.instance.inited, 30), "the match has not started");
            Assert.Equal(PhotonMultiplayer.roomId, PhotonNetwork.room.Name);
        }

        [Fact]
        public void ThePlayer_GoesThroughTheLobbyWithBots_IntoAMatchThatGameCorePluginRunsToItsEnd_RejoiningItAfterAPause()
        {
            using (var player = MatchSteps.Boot())
            {
                StartOnlineMatch(player);
                var level = LevelController.level;
                Assert.Equal(5, level.players.Count);
                var me = LevelController.me;
                Assert.Equal(Profile.Inst.value.UserId.value, me.playerData.userId);
                // The match server had the user of the client's token from the backend: the player's name, the
                // character's level and its slots' items, each with the count the user has; it started the match there.
                player.Request("/server/getUserInfo", with: RestClient.Inst.AuthToken);
                var character = Profile.Inst.value.Characters.Get(me.playerData.characterId);
                Assert.Equal(Profile.Inst.value.UserName.value, me.playerData.username);
                Assert.Equal(character.Level.value, me.playerData.level);
                var own = character.Inventory.GetAll().First().Object.value;
                Assert.True(Run(() => me.PlayerItems.slots[0].value != null, 5), "no item in the first slot");
                var item = me.PlayerItems.slots[0].value;
                Assert.Equal(own.Id, item.item.id);
                Assert.Equal(own.Count.value, item.count.value);
                player.Request("/server/startMatch");
                var bot = level.players.Single(p => p.playerData.role == Role.Maniac);
                var botView = LevelController.instance.characters[bot];
                var from = bot.position.value;

                // The server's updates move the maniac bot in the client's level, and its view follows, frame by frame
                // (the server's match moves no view of the client's).
                var drift = 0f;
                Assert.True(Run(() =>
                {
                    var at = bot.PlayerMovement.localPosition.value.HeightRaycast();
                    drift = Math.Max(drift, new Vector2(botView.transform.position.x - at.x, botView.transform.position.z - at.z).magnitude);
                    return bot.position.value.Distance(from) > 3;
                }, 60), "the bot has not moved");
                Assert.True(drift <= 0.1f, "the bot's view is " + drift + " from its model");

                // The first slot's item used: the match server tells the backend.
                Assert.True(Run(() => me.startTimer.value <= 0, 60), "the start countdown has not ended");
                player.Click("UIMap/Items/Slot0/ObjectItemButton(Clone)/button");
                Assert.True(Run(() => item.count.value == own.Count.value - 1, 5), "the item has not been used");
                player.Request("/server/useItem", with: "\"userId\": \"" + me.playerData.userId + "\"");

                // A survivor bot's Repair, Heal or Free starts on the client when the server's does, and ends there
                // when the server's ends (a progress ability waits for that end on a client).
                BaseAbility ability = null;
                PlayerObject survivorBot = null;
                Assert.True(Run(() => (survivorBot = level.survivors.FirstOrDefault(p => p != LevelController.me && (ability = p.PlayerAbilities.CurrentAbility.value) is BaseProgressAbility)) != null, 120), "no bot's ability started");
                Assert.True(Run(() => survivorBot.PlayerAbilities.CurrentAbility.value == null, 60), "the bot's " + ability.ability.name + " has not ended");
                Assert.False(ability.IsRunning);
                Assert.Equal(PlayerActivity.Idle, survivorBot.activity.value);

                // The app goes to the background for 3 s: its connection drops, the match goes on without it. Back, it
                // rejoins its place in the room and asks for the whole state (ForceUpdate); the first update takes
                // the blocker off.
                var actorNr = PhotonNetwork.player.ID;
                PlayerLoop.Pause(true);
                Assert.False(PhotonNetwork.inRoom);
                PhotonServer.RunTimers(3000);
                PlayerLoop.Pause(false);
                Assert.True(MultiplayerCarrier.instance.badConnection.value);
                Assert.True(UIMap.inst.blockerUI.activeSelf);
                Assert.True(Run(() => !MultiplayerCarrier.instance.badConnection.value && !UIMap.inst.blockerUI.activeSelf, 5));
                Assert.Equal(PhotonMultiplayer.roomId, PhotonNetwork.room.Name);
                Assert.Equal(actorNr, PhotonNetwork.player.ID);
                Assert.Same(me, LevelController.me);
                from = bot.position.value;
                Assert.True(Run(() => bot.position.value.Distance(from) > 1, 20), "no state after the rejoin");
                Assert.Null(LevelController.gameResult);

                // An emotion (its button's second tap) goes to the server, which shows it to every player: a bubble
                // on the match screen with its term, over the player.
                player.Click("UIMap/btnOpenEmotions");
                player.Click("UIMap/Emotion1");
                player.Click("UIMap/Emotion1");
                Assert.True(Run(() => UnityEngine.Object.FindObjectsOfType<EmotionBubble>().Any(bubble => bubble.gameObject.activeInHierarchy && bubble.label.text == "Emotion_1"
                    && bubble.label.transform.IsChildOf(UIMap.inst.transform)), 5), "no emotion shown on the match screen");

                // The maniac bot cages a survivor: the server's lock reaches the client, which links the cage and the
                // survivor (the cage's Free is offered to the others).
                PlayerObject caged = null;
                Assert.True(Run(() => (caged = level.survivors.FirstOrDefault(s => s.state.value == PlayerState.Locked)) != null, 600), "no survivor caged");
                var cage = caged.LockedInCage.value;
                Assert.NotNull(cage);
                Assert.Same(caged, cage.LockedPlayer.value);

                // The match runs to its end: nobody repairs, so the maniac bot cages the survivors until the last
                // dies; the server sends the end message, which ends the match in the client.
                Assert.True(Run(() => LevelController.gameResult != null, 900), "no end message: " + string.Join(", ", level.survivors.Select(s => s.state.value)));
                var end = LevelController.gameResult;
                Assert.False(end.Win);
                Assert.Equal((int) EndGameReason.Dead, end.Reason);
                Assert.Equal(PlayerState.Dead, me.state.value);
                Assert.True(end.Time > 0);
                Assert.Equal(7, end.Stats.Count);
                player.Request("/server/result", with: "\"userId\": \"" + me.playerData.userId + "\"");
                player.Request("/user/info");
                Assert.True(Run(() => StateMachine.State == StateMachine.GameState.PortalBattle, 5));
                Assert.False(PhotonNetwork.inRoom);
                Assert.Equal(string.Empty, PhotonMultiplayer.roomId);
            }
        }

        [Fact]
        public void WithoutBots_ThePlayerAloneInTheLobbyIsSentOffline()
        {
            Lobby.AllowBots = false;
            using (var player = MatchSteps.Boot())
            {
                ActionManager.Instance.isReleaseVersion = false;
                PlayerPrefs.SetInt("isOffline", 0);
                UILobby.instance.InitScreen();
                player.Request("/game/reserveSlot");
                Assert.True(Run(() => MultiplayerCarrier.instance.total == 1, 30));
                // A release build answers the lobby's message by going offline.
                ActionManager.Instance.isReleaseVersion = true;

                Assert.True(Run(() => MultiplayerCarrier.instance.GetComponent<OfflineMultiplayer>() != null, 60), "still online");
                Assert.True(Config.IsOfflineSimulation);
                Assert.Null(MultiplayerCarrier.instance.GetComponent<PhotonMultiplayer>());
                Assert.False(PhotonNetwork.connected);
            }
        }

        /// <summary>
        /// The maniac, its lobby's seats filled, goes offline (the lobby's fallback): the offline match seats the
        /// player and the bots each under an actor number of its own, and the match screen's exit ends it for the
        /// player.
        /// </summary>
        [Fact]
        public void TheManiac_SentOfflineFromAFullLobby_PlaysAndLeavesTheOfflineMatch()
        {
            using (var player = MatchSteps.Boot())
            {
                ActionManager.Instance.isReleaseVersion = false;
                PlayerPrefs.SetInt("isOffline", 0);
                LevelController.gameResult = null;
                player.Click("UIMainMenu/playManiacButton");
                UILobby.instance.InitScreen();
                player.Request("/game/reserveSlot");
                Assert.True(Run(() => MultiplayerCarrier.instance.total == 5, 60), "seats filled: " + MultiplayerCarrier.instance.total);

                MultiplayerCarrier.instance.SwitchToOffline();
                player.Request("/newbie/startMatch", 120f);
                Assert.True(Run(() => StateMachine.State == StateMachine.GameState.Game && LevelController.me != null, 30), "the match has not started");
                Assert.Equal(5, LevelController.level.players.Select(p => p.playerData.actorNr).Distinct().Count());
                MatchSteps.QuitMatch(player);
                Assert.Equal((int) EndGameReason.PlayerLeft, LevelController.gameResult.Reason);
            }
        }
    }
}
