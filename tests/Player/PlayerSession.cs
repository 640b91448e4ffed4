using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Backend;
using GameCore.Data;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Player
{
    /// <summary>
    /// The client as the player starts it (the scenes of player/, the backend stand-in in this process), booted to
    /// the main menu, with the player's commands: click, type and tick by object path.
    /// </summary>
    public class PlayerSession : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
        public readonly GameBackend Backend = GameBackend.Start();

        /// <summary>
        /// Boots the client. The engine starts each run with fresh statics; in this process they still hold what
        /// an earlier boot left (lists of destroyed objects, listeners of them), so the statics of the given
        /// classes and the profile's cell get the values a fresh start gives them: lists emptied, cells with their
        /// first value and no listeners, other references null.
        /// </summary>
        public PlayerSession(params Type[] freshStatics)
        {
            PlayerLoop.Reset();
            // A profile that an earlier test synced in this process ends, as the app's quit ends it.
            (Profile.Inst.value as Profile)?.Dispose();
            foreach (var type in freshStatics)
            {
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var value = field.GetValue(null);
                    if (field.IsLiteral || value == null || field.FieldType.IsValueType)
                        continue;
                    if (value is IList[])
                        foreach (var list in (IList[]) value) list.Clear();
                    else if (value is IList)
                        ((IList) value).Clear();
                    else if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(Cell<>))
                        Fresh(value);
                    else if (!field.IsInitOnly)
                        field.SetValue(null, null);
                }
            }
            Fresh(typeof(Profile).GetField("_inst", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));
            // A new start has no config yet: it takes the backend's (match tests sync their own into this process).
            Config.Inst.loaded = false;
            Application.SetPersistentDataPath(_dir);
            Scenes.Register(Backend.Url, true);
            GameSimulation.Core.PluginGameHost.BackendUrl = Backend.Url;
            SceneManager.LoadScene(Scenes.First);
            Assert.True(RunUntil(Scenes.LoaderDone, 120f), "the loader has not ended");
        }

        /// <summary>
        /// Gives a cell its first value (the default) and drops its listeners.
        /// </summary>
        static void Fresh(object cell)
        {
            var type = cell.GetType();
            type.GetField("update", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(cell, null);
            var stored = type.GetField("Value", BindingFlags.Instance | BindingFlags.NonPublic);
            stored.SetValue(cell, stored.FieldType.IsValueType ? Activator.CreateInstance(stored.FieldType) : null);
        }

        public void Dispose()
        {
            PlayerLoop.Reset();
            Backend.Stop();
            Application.SetPersistentDataPath(null);
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Runs frames until the condition holds; the REST calls are real HTTP, so each frame waits a little.
        /// </summary>
        public static bool RunUntil(Func<bool> until, float seconds)
        {
            return PlayerLoop.RunUntil(() =>
            {
                if (until())
                    return true;
                Thread.Sleep(2);
                return false;
            }, seconds, 0.05f);
        }

        public void Tick(float seconds)
        {
            RunUntil(() => false, seconds);
        }

        public GameObject Find(string path)
        {
            var go = global::Player.Program.Find(path);
            Assert.True(go != null && go.activeInHierarchy, "no active object at " + path);
            return go;
        }

        /// <summary>
        /// The text of the label at the path.
        /// </summary>
        public string Label(string path)
        {
            return Find(path).GetComponent<UILabel>().text;
        }

        /// <summary>
        /// Taps the object at the path: the tap's frame, and a frame in which what it opened starts.
        /// </summary>
        public void Click(string path)
        {
            Assert.True(NGUIHost.Click(Find(path)), "nothing to click at " + path);
            Tick(0.1f);
        }

        public void Type(string path, string text)
        {
            Assert.True(NGUIHost.Type(Find(path), text), "no input at " + path);
            Tick(0.05f);
        }

        /// <summary>
        /// Waits for the backend's log line of a request to the path (that holds the text, if given), and returns it.
        /// </summary>
        public string Request(string path, float seconds = 10f, string with = "")
        {
            string line = null;
            RunUntil(() =>
            {
                lock (Backend.Log)
                    line = Backend.Log.LastOrDefault(l => l.StartsWith("[backend] POST " + path + " ") && l.Contains(with));
                return line != null;
            }, seconds);
            Assert.True(line != null, "no request to " + path);
            return line;
        }
    }
}
