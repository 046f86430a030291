// Stand-in for UnityEngine.Screen: the size and density of a device screen, 1920x1080 at 220 dpi unless the host sets them.
namespace UnityEngine
{
    public static class Screen
    {
        static Screen() { EngineHost.Resetting += () => { SetResolution(1920, 1080, true); dpi = 220f; }; }

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        /// <summary>Dots per inch; the host may set it (stand-in only).</summary>
        public static float dpi { get; set; } = 220f;

        // The host sets the size through this; there is no window to make full-screen.
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
