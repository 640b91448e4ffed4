// Stand-in for the Unity engine (input): Input on a host without keyboard, mouse or touch screen:
// nothing is ever pressed and no finger touches; the pointer's screen position is where the host's
// last drag (NGUIHost.Drag) had its finger.
using System;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly Touch[] NoTouches = new Touch[0];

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

        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetKey(string name) { return false; }
        public static bool GetKeyDown(string name) { return false; }
        public static bool GetKeyUp(string name) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetButtonUp(string buttonName) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
        public static float GetAxisRaw(string axisName) { return 0f; }
    }
}
