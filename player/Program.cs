// The start of the client: does the Unity player's part. It starts the backend stand-in in this process, loads the
// first scene, runs the player loop in real time until the loader ends, then reads commands in place of a touch
// screen (see README.md, "Start"):
//   tick <seconds> | show | click <path> | type <path> <text> | move <x> <y> | drag <from path> <to path> | back
//   | pause <seconds> | quit
// With no input it prints "show" once. Each run is a new device (the backend stand-in keeps its users in memory).
// "--developer" starts a developer build (ActionManager.isReleaseVersion off), as a release build otherwise; "--bots"
// sets the matchmaking server to fill a group that waited in vain with bots (Lobby.AllowBots).
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Assets.Scripts.GameCore.UI.PopupManager.PopupDialogs;
using Backend;
using Galvaro.Tools;
using GameCore.UI.Common;
using GameCore.UI.Map;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Program
    {
        const float Step = 1f / 30f;

        public static int Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            var device = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
            Application.SetPersistentDataPath(device);
            using (var backend = GameBackend.Start())
            {
                Scenes.Register(backend.Url, Array.IndexOf(args, "--developer") < 0);
                GameSimulation.Core.Lobby.Lobby.AllowBots = Array.IndexOf(args, "--bots") >= 0;
                // The match server (the Photon stand-in's plugins) calls the same backend.
                GameSimulation.Core.PluginGameHost.BackendUrl = backend.Url;
                SceneManager.LoadScene(0);
                if (!Run(Scenes.LoaderDone, 120f))
                    Console.WriteLine("> the loader has not ended");

                var commands = 0;
                string line;
                while (!PlayerLoop.QuitRequested && (line = Console.ReadLine()) != null)
                {
                    if (line.Trim().Length == 0)
                        continue;
                    commands++;
                    if (!Command(line.Trim()))
                        break;
                }
                if (commands == 0)
                    Show();
                Application.Quit();
            }
            Directory.Delete(device, true);
            return 0;
        }

        static bool Command(string line)
        {
            Console.WriteLine("> " + line);
            var parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            switch (parts[0])
            {
                case "tick":
                    float seconds;
                    if (parts.Length > 1 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                        Run(() => false, seconds);
                    else
                        Console.WriteLine("usage: tick <seconds>");
                    break;
                case "show":
                    Show();
                    break;
                case "click":
                    if (parts.Length < 2 || !NGUIHost.Click(Find(parts[1])))
                        Console.WriteLine("no active object to click at that path");
                    // The tap's frame, and one in which what it opened starts.
                    Run(() => false, 2 * Step);
                    break;
                case "type":
                    if (parts.Length < 2 || !NGUIHost.Type(Find(parts[1]), parts.Length > 2 ? parts[2] : ""))
                        Console.WriteLine("no active input at that path");
                    Run(() => false, Step);
                    break;
                case "move":
                    float x, y;
                    if (parts.Length > 2 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                        && float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                    {
                        if (!Move(x, y))
                            Console.WriteLine("no joystick on the screen");
                        Run(() => false, Step);
                    }
                    else
                        Console.WriteLine("usage: move <x> <y>");
                    break;
                case "drag":
                    if (parts.Length < 3 || !NGUIHost.Drag(Find(parts[1]), Find(parts[2])))
                        Console.WriteLine("usage: drag <from path> <to path> (both active, the first touchable)");
                    Run(() => false, Step);
                    break;
                case "back":
                    Input.PressKey(KeyCode.Escape);
                    Run(() => false, Step);
                    break;
                case "pause":
                    if (parts.Length > 1 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    {
                        // The app in the background: no frames run, the servers' clocks go on.
                        PlayerLoop.Pause(true);
                        Thread.Sleep((int) (seconds * 1000f));
                        PlayerLoop.Pause(false);
                        Run(() => false, Step);
                    }
                    else
                        Console.WriteLine("usage: pause <seconds>");
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("commands: tick <seconds>, show, click <path>, type <path> <text>, move <x> <y>, drag <from path> <to path>, back, pause <seconds>, quit");
                    break;
            }
            return true;
        }

        /// <summary>
        /// A finger on the match screen's joystick, in place of the touch: pressed and dragged to (x, y) of its radius
        /// (x to the right, y up, as the drag's screen delta), held until the next move; "move 0 0" lifts it.
        /// </summary>
        public static bool Move(float x, float y)
        {
            var stick = UnityEngine.Object.FindObjectOfType<UIJoyStick>();
            if (stick == null || !stick.gameObject.activeInHierarchy)
                return false;
            stick.SendMessage("OnPress", false);
            if (x != 0f || y != 0f)
            {
                stick.SendMessage("OnPress", true);
                stick.SendMessage("OnDrag", new Vector2(x, y) * stick.radius);
            }
            return true;
        }

        /// <summary>
        /// Runs whole frames of a step each in real time until the condition holds or the seconds (rounded up to
        /// frames) have passed; true if it held.
        /// </summary>
        static bool Run(Func<bool> until, float seconds)
        {
            var clock = Stopwatch.StartNew();
            var frames = (int) Math.Ceiling(seconds / Step - 0.001f);
            for (var frame = 1; !until(); frame++)
            {
                if (frame > frames || PlayerLoop.QuitRequested)
                    return false;
                PlayerLoop.Tick(Step);
                var ahead = frame * Step * 1000f - clock.ElapsedMilliseconds;
                if (ahead > 0)
                    Thread.Sleep((int) ahead);
            }
            return true;
        }

        /// <summary>
        /// The object at a path as "show" prints it (from the UI camera), or null; nothing is made on the way.
        /// Copies of one prefab share a name: "name" is the first active one, "name#2" the third.
        /// </summary>
        public static GameObject Find(string path)
        {
            var t = Scenes.UICamera;
            foreach (var step in path.Split('/'))
            {
                var mark = step.LastIndexOf('#');
                int copy;
                if (mark < 0 || !int.TryParse(step.Substring(mark + 1), out copy))
                {
                    mark = step.Length;
                    copy = 0;
                }
                var name = step.Substring(0, mark);
                Transform next = null;
                if (t != null)
                {
                    foreach (Transform child in t)
                    {
                        if (child.name == name && (next == null || !next.gameObject.activeInHierarchy))
                            next = child;
                        if (next != null && next.gameObject.activeInHierarchy && copy-- > 0)
                            next = null;
                    }
                }
                t = next;
            }
            return t != null ? t.gameObject : null;
        }

        /// <summary>
        /// A child's step in a path: its name, with "#n" for the n-th active copy after the first.
        /// </summary>
        static string PathStep(Transform child)
        {
            var copy = 0;
            foreach (Transform sibling in child.parent)
            {
                if (sibling == child)
                    break;
                if (sibling.name == child.name && sibling.gameObject.activeInHierarchy)
                    copy++;
            }
            return copy == 0 ? child.name : child.name + "#" + copy;
        }

        /// <summary>
        /// Prints each active screen and pop-up under the UI root with its active labels, inputs and buttons.
        /// </summary>
        static void Show()
        {
            var camera = Scenes.UICamera;
            if (camera == null)
            {
                Console.WriteLine("(no UI yet)");
                return;
            }
            foreach (Transform child in camera)
                ShowScreens(child, "");
        }

        static void ShowScreens(Transform t, string path)
        {
            if (!t.gameObject.activeInHierarchy)
                return;
            path += t.name;
            if (IsScreen(t))
            {
                Console.WriteLine("[" + path + "]");
                ShowWidgets(t, path);
                return;
            }
            foreach (Transform child in t)
                ShowScreens(child, path + "/");
        }

        static void ShowWidgets(Transform t, string path)
        {
            foreach (Transform child in t)
            {
                if (!child.gameObject.activeInHierarchy)
                    continue;
                var childPath = path + "/" + PathStep(child);
                if (IsScreen(child))
                {
                    ShowScreens(child, path + "/");
                    continue;
                }
                foreach (var c in child.GetComponents<MonoBehaviour>())
                {
                    if (!c.enabled)
                        continue;
                    if (c is UILabel)
                        Console.WriteLine("  label  " + childPath + ": " + ((UILabel) c).text);
                    else if (c is UIInput)
                        Console.WriteLine("  input  " + childPath + ": " + ((UIInput) c).value);
                    else if (c is UIButton || c is GalvaroSimpleButton)
                        Console.WriteLine("  button " + childPath);
                }
                ShowWidgets(child, childPath);
            }
        }

        static bool IsScreen(Transform t)
        {
            foreach (var c in t.GetComponents<MonoBehaviour>())
            {
                if (c is IUIRootNode || c is IUIPopUpWindow || c is IPopupDialogInfo)
                    return true;
            }
            return t.parent == Scenes.PopupParent;
        }
    }
}
