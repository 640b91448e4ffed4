// Stand-in for the Unity engine: Screen, a landscape phone screen of 1280x720 that keeps what is set.
namespace UnityEngine
{
    public static class Screen
    {
        private static int s_Width = 1280;
        private static int s_Height = 720;

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static float dpi { get { return 320f; } }
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;

        /// <summary>
        /// The safe area is always the whole screen here, while on devices with a notch or rounded
        /// corners Unity returns a smaller rectangle.
        /// </summary>
        public static Rect safeArea { get { return new Rect(0f, 0f, s_Width, s_Height); } }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width;
            s_Height = height;
            fullScreen = fullscreen;
        }
    }
}
