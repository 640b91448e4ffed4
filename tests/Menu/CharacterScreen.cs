using System.Collections;
using System.IO;
using Game.Tests.Player;
using GameCore.Data;
using GameCore.UI.CharacterSelection;
using UnityEngine;
using Xunit;

namespace Game.Tests.Menu
{
    /// <summary>
    /// What the character screen's tests share: a boot with the screen's statics as a fresh start of the app
    /// has them, the log of a few steps, and a drag as the finger gives it.
    /// </summary>
    static class CharacterScreen
    {
        /// <summary>
        /// Boots the client with the statics of the screen's classes as a fresh start of the app has them.
        /// </summary>
        public static PlayerSession Boot()
        {
            return new PlayerSession(typeof(UICharacterSelection), typeof(UICharacterSelection_InventoryElement), typeof(UICharacterSelection_ItemAnchor));
        }

        /// <summary>
        /// Runs the steps and returns what they logged (the engine stand-in logs to the console).
        /// </summary>
        public static string Logged(System.Action steps)
        {
            var console = System.Console.Out;
            var log = new StringWriter();
            System.Console.SetOut(log);
            try
            {
                steps();
            }
            finally
            {
                System.Console.SetOut(console);
            }
            return log.ToString();
        }

        /// <summary>
        /// Fails with the logged exceptions, if there are any.
        /// </summary>
        public static void NoExceptions(string log)
        {
            var exceptions = System.Linq.Enumerable.Where(log.Split('\n'), line => line.StartsWith("[Exception]"));
            Assert.False(System.Linq.Enumerable.Any(exceptions), string.Join("\n", exceptions));
        }

        /// <summary>
        /// Drags the item of a cell or anchor onto another cell or anchor with a finger (the frames of the move
        /// run). No frame runs after the drop, so the answer to what it sends is not handled yet.
        /// </summary>
        public static void Drag(this PlayerSession player, string from, string to)
        {
            Assert.True(NGUIHost.Drag(player.Find(from + "/ItemElement(Clone)/Ico"), player.Find(to)), "nothing to drag at " + from);
        }
    }
}
