// Stand-in for the Unity engine: Screen (size and resolutions), Resolution, FullScreenMode, and Cursor.
// They keep the values set by the game, the launcher or a test.
namespace UnityEngine
{
    public enum FullScreenMode
    {
        ExclusiveFullScreen,
        FullScreenWindow,
        MaximizedWindow,
        Windowed
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        public static int width { get; private set; }

        public static int height { get; private set; }

        public static FullScreenMode fullScreenMode { get; set; }

        /// <summary>The resolutions the display offers.</summary>
        public static Resolution[] resolutions { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            // The size changes at once; Unity applies a resolution switch only when the current
            // frame ends.
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
        }

        internal static void Reset()
        {
            width = 1920;
            height = 1080;
            fullScreenMode = FullScreenMode.FullScreenWindow;
            resolutions = new[]
            {
                new Resolution { width = 1280, height = 720 },
                new Resolution { width = 1920, height = 1080 }
            };
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public enum CursorMode
    {
        Auto,
        ForceSoftware
    }

    public static class Cursor
    {
        public static bool visible { get; set; }

        public static CursorLockMode lockState { get; set; }

        /// <summary>The texture and hot spot last set.</summary>
        public static Texture2D texture { get; private set; }

        public static Vector2 hotspot { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            // cursorMode is ignored; Unity uses it to choose a hardware or software cursor.
            Cursor.texture = texture;
            Cursor.hotspot = hotspot;
        }

        internal static void Reset()
        {
            visible = true;
            lockState = CursorLockMode.None;
            texture = null;
            hotspot = Vector2.zero;
        }
    }
}
