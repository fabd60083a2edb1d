// Stand-in for UnityEngine.Application, Screen, Cursor and QualitySettings: they record what the game sets;
// Quit asks the core's frame loop to stop; persistentDataPath is $GAME_DATA_DIR or a temporary folder.
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        French = 14,
        German = 15,
        Japanese = 22,
        Korean = 23,
        Spanish = 34,
        Unknown = 42
    }

    public static class Application
    {
        private static string tempDataPath;

        public static bool isPlaying
        {
            // Always true here; in Unity it is false in the editor outside Play mode.
            get { return true; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static string lastOpenedUrl { get; private set; }

        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    if (tempDataPath == null)
                    {
                        tempDataPath = Path.Combine(Path.GetTempPath(), "game-data-" + Environment.ProcessId);
                    }
                    dir = tempDataPath;
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static void OpenURL(string url)
        {
            // Only records the URL; unlike Unity, nothing is opened.
            lastOpenedUrl = url;
        }

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }

        internal static void Reset()
        {
            targetFrameRate = -1;
            systemLanguage = SystemLanguage.English;
            lastOpenedUrl = null;
        }
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }

        public override string ToString()
        {
            return width + " x " + height;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;

        public static int height { get; private set; } = 1080;

        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        public static Resolution currentResolution
        {
            // Fixed at 1920 x 1080 here, whatever SetResolution was given; Unity reports the
            // display's actual mode.
            get { return new Resolution { width = 1920, height = 1080 }; }
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            // Applies at once here; Unity switches resolution only after the current frame ends.
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
        }

        internal static void Reset()
        {
            width = 1920;
            height = 1080;
            fullScreenMode = FullScreenMode.FullScreenWindow;
        }
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2
    }

    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        public static CursorLockMode lockState { get; set; }

        public static Texture2D texture { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            // Hotspot and cursor mode are ignored here, unlike Unity, which uses them to place and
            // draw the cursor.
            Cursor.texture = texture;
        }

        internal static void Reset()
        {
            visible = true;
            lockState = CursorLockMode.None;
            texture = null;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;

        internal static void Reset()
        {
            vSyncCount = 1;
        }
    }
}
