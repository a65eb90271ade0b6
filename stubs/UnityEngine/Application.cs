// Stand-in for the Unity engine: Application (data folders, language, frame rate, URLs opened, quit asked) and SystemLanguage.
// The folders are real: under $STANDIN_DATA, or else <temp>/standin, created when asked for.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Chinese = 6,
        Czech = 7,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Polish = 27,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        ChineseSimplified = 40,
        ChineseTraditional = 41
    }

    public static class Application
    {
        private static string persistentPath;
        private static string streamingPath;

        /// <summary>URLs the game asked to open, in order.</summary>
        public static readonly List<string> openedUrls = new List<string>();

        /// <summary>True once the game asked to quit.</summary>
        public static bool quitRequested { get; private set; }

        public static SystemLanguage systemLanguage { get; set; }

        public static int targetFrameRate { get; set; }

        public static string persistentDataPath
        {
            get { return Directory.CreateDirectory(persistentPath).FullName; }
            set { persistentPath = value; }
        }

        public static string streamingAssetsPath
        {
            get { return Directory.CreateDirectory(streamingPath).FullName; }
            set { streamingPath = value; }
        }

        public static void OpenURL(string url)
        {
            openedUrls.Add(url);
        }

        public static void Quit()
        {
            quitRequested = true;
        }

        internal static void Reset()
        {
            string root = Environment.GetEnvironmentVariable("STANDIN_DATA");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Path.GetTempPath(), "standin");
            }
            persistentPath = Path.Combine(root, "persistent");
            streamingPath = Path.Combine(root, "StreamingAssets");
            openedUrls.Clear();
            quitRequested = false;
            systemLanguage = SystemLanguage.English;
            targetFrameRate = -1;
        }
    }
}
