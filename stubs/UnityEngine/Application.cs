// Stand-in for the Unity engine's Application: level loading through EngineLoop.Scenes, a data folder on this machine.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        // The device's network: one (a local network) when the NETWORK setting is 1, else none; settable by the host.
        public static NetworkReachability internetReachability { get; set; } = DeviceNetwork();
        static NetworkReachability DeviceNetwork()
        {
            return Environment.GetEnvironmentVariable("NETWORK") == "1" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        }

        // UNITY_PERSISTENT_DATA_PATH, else ~/.local/share/unity-game; created on first use.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "unity-game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void LoadLevel(string name) { EngineLoop.RequestLoad(name); }
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        public static void Quit() { EngineLoop.Quit(); }

        internal static void Reset()
        {
            loadedLevelName = "";
            targetFrameRate = -1;
            internetReachability = DeviceNetwork();
        }
    }
}
