// Stand-in for the Unity engine (input): Input on a host without keyboard, mouse or touch screen:
// no finger touches and no key is pressed but the one the host presses for a frame (PressKey, the device's
// back key, which Unity reports as Escape); a tap the host gives (Tap) is the left button going down and up
// within a frame; the pointer's screen position is where the host's last drag (NGUIHost.Drag) had its finger.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly Touch[] NoTouches = new Touch[0];
        private static readonly HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>();
        private static readonly Queue<Action> s_Taps = new Queue<Action>();
        private static Action s_Tap;

        public static bool touchSupported { get { return false; } }
        public static bool multiTouchEnabled { get; set; }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return NoTouches; } }
        public static Vector3 mousePosition { get; internal set; }
        public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
        public static Vector3 acceleration { get { return Vector3.zero; } }
        public static bool anyKey { get { return false; } }
        public static bool anyKeyDown { get { return false; } }
        public static string inputString { get { return ""; } }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }

        /// <summary>The host presses a key: it is down, and held, for the next frame only.</summary>
        public static void PressKey(KeyCode key)
        {
            s_Pressed.Add(key);
        }

        /// <summary>
        /// The host's finger taps, one tap a frame from the next on: in its frame the left button goes down and
        /// up, and deliver (the UI's events of the tap) runs at the frame's input, after the pending Starts.
        /// </summary>
        public static void Tap(Action deliver)
        {
            s_Taps.Enqueue(deliver);
        }

        internal static void BeginFrame()
        {
            s_Tap = s_Taps.Count > 0 ? s_Taps.Dequeue() : null;
        }

        /// <summary>Delivers the frame's tap, as NGUI's UICamera does in its Update.</summary>
        internal static void DeliverTap()
        {
            if (s_Tap != null)
                s_Tap();
        }

        internal static void EndFrame()
        {
            s_Pressed.Clear();
            s_Tap = null;
        }

        internal static void Clear()
        {
            EndFrame();
            s_Taps.Clear();
        }

        public static bool GetKey(KeyCode key) { return s_Pressed.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Pressed.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetKey(string name) { return false; }
        public static bool GetKeyDown(string name) { return false; }
        public static bool GetKeyUp(string name) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_Tap != null; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_Tap != null; }
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return 0f; }
    }
}
