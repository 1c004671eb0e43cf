// Stand-in for the Unity engine: the running player (levels, platform, paths, log callback).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        LinuxPlayer = 13
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static LogCallback logCallback;
        private static string streamingAssets;

        public static int loadedLevel
        {
            get
            {
                return Player.LoadedLevel;
            }
        }

        public static string loadedLevelName
        {
            get
            {
                return Player.LoadedLevelName;
            }
        }

        /// <summary>
        /// Reports the host's operating system, with any host other than Windows or macOS giving
        /// LinuxPlayer; Unity reports the platform the player was built for.
        /// </summary>
        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsWindows())
                {
                    return RuntimePlatform.WindowsPlayer;
                }
                if (OperatingSystem.IsMacOS())
                {
                    return RuntimePlatform.OSXPlayer;
                }
                return RuntimePlatform.LinuxPlayer;
            }
        }

        public static string streamingAssetsPath
        {
            get
            {
                if (streamingAssets == null)
                {
                    streamingAssets = FindStreamingAssets(AppContext.BaseDirectory) ?? FindStreamingAssets(Directory.GetCurrentDirectory()) ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
                }
                return streamingAssets;
            }
        }

        private static string FindStreamingAssets(string start)
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "001_part")))
                {
                    return Path.Combine(dir.FullName, "001_part", "StreamingAssets");
                }
            }
            return null;
        }

        public static void LoadLevel(int index)
        {
            Player.RequestLevel(index);
        }

        public static void LoadLevel(string name)
        {
            Player.RequestLevel(name);
        }

        /// <summary>
        /// Only logs the URL, unlike Unity, which opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }

        public static void RegisterLogCallback(LogCallback handler)
        {
            logCallback = handler;
        }
    }
}
