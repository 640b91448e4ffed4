using System;
using System.Collections;
using System.Reflection;
using System.Threading;
using GameCore.Common;
using GameCore.Common.Game;
using GameCore.Common.Game.Movement;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Multiplayer;
using GameCore.UI;
using GameCore.UI.CharacterSelection;
using GameCore.UI.Common;
using GameCore.UI.Map;
using GameCore.UI.Prefab;
using Game.Tests.Player;
using UnityEngine;
using Xunit;

namespace Game.Tests.MatchFlow
{
    /// <summary>
    /// The player's steps into and out of an offline match, as the match tests use them.
    /// </summary>
    internal static class MatchSteps
    {
        /// <summary>
        /// The classes on the match's way whose statics hold the objects of a boot (the engine starts each run
        /// with fresh statics; in this process they still hold the screens, frames, prefabs and level of an
        /// earlier boot, and cells with listeners of its destroyed objects).
        /// </summary>
        static readonly Type[] WithStatics =
        {
            typeof(UICharacterSelection), typeof(UICharacterSelection_InventoryElement), typeof(UICharacterSelection_ItemAnchor),
            typeof(UIReferenceResources), typeof(LevelController), typeof(UIMap), typeof(EmotionController),
            typeof(PrefabsLoader), typeof(PrefabCollection), typeof(ActionQueueController),
        };

        /// <summary>
        /// Boots the client with those statics as a fresh start has them, the prefab registries not yet made and
        /// the match screen's effect list not yet found (its table of effect names stays).
        /// </summary>
        public static PlayerSession Boot()
        {
            typeof(UIMapEffectsIcons).GetField("instValue", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            var prefabs = typeof(PrefabObject).GetField("prefabs", BindingFlags.Static | BindingFlags.NonPublic);
            ((IDictionary) prefabs.GetValue(null)).Clear();
            typeof(PrefabObject).GetField("isInited", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            typeof(PrefabCollection).GetField("_inited", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            return new PlayerSession(WithStatics);
        }

        /// <summary>
        /// After a test: the statics the match's views set for the model (the client's movement check and line of
        /// sight) are as before the match, and the action costs that the map objects read once from the backend's
        /// config are read again, so the model's own tests that follow run without the views, on their own config.
        /// </summary>
        public static void Leave()
        {
            PlayerMovement.movementValidator = null;
            LevelVisibility.Raycaster = null;
            foreach (var type in new[] { typeof(Generator), typeof(Gate), typeof(Cage), typeof(PlayerObject) })
            {
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                {
                    if (field.Name.EndsWith("CostGot") || field.Name == "costGot")
                        field.SetValue(null, false);
                }
            }
        }

        /// <summary>
        /// Survivor (or the role of the given menu button), start: the lobby fills with bots, the match is started at
        /// the backend and its map scene is played. The start's answer is waited for in short frames: the client
        /// gives it 4 s of frame time.
        /// </summary>
        public static void StartMatch(PlayerSession player, string playButton = "UIMainMenu/playSurvivorButton")
        {
            player.Click(playButton);
            player.Click("UICharacterSelection/btnStartGame");
            player.Request("/newbie/startMatch", 120f);
            Assert.True(PlayerLoop.RunUntil(() =>
            {
                if (StateMachine.State == StateMachine.GameState.Game && LevelController.me != null)
                    return true;
                Thread.Sleep(5);
                return false;
            }, 30f, 0.01f), "the match has not started: " + StateMachine.State);
        }

        /// <summary>
        /// The match screen's exit, confirmed in its dialog: the match ends for the player and the rewards show.
        /// </summary>
        public static void QuitMatch(PlayerSession player)
        {
            player.Click("UIMap/btnExit");
            player.Click("Popups/SimpleDialog(Clone)/ButtonNegative");
            player.Request("/newbie/result");
            Assert.True(PlayerSession.RunUntil(() => global::Player.Program.Find("UIRewards") != null && global::Player.Program.Find("UIRewards").activeInHierarchy, 30f),
                "the rewards have not shown");
        }
    }
}
