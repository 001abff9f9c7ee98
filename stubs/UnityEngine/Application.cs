// Stand-in for UnityEngine.Application (Unity engine): the player's facts. persistentDataPath comes from the
// environment variable UNITY_PERSISTENT_DATA_PATH, else a folder under the system temp folder. OpenURL
// and Quit print what was asked; nothing is opened and the process goes on.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        public static event Action quitting;

        public static string persistentDataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                string path = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "unity-standin-persistent") : env;
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string temporaryCachePath
        {
            get
            {
                string path = Path.Combine(Path.GetTempPath(), "unity-standin-cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        /// <summary>
        /// Fixed at LinuxPlayer on every host; Unity reports the platform actually running, so code
        /// branching on platform always takes the Linux path here.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool isFocused { get { return true; } }
        /// <summary>
        /// Fixed; Unity returns the version set in the Player Settings.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static string unityVersion { get { return "stand-in"; } }
        /// <summary>
        /// Always a local network here; Unity reports the device's current connection, NotReachable
        /// included.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit() { Quit(0); }

        public static void Quit(int exitCode)
        {
            Debug.Log("Application.Quit(" + exitCode + ")");
            EngineLoop.BroadcastAll("OnApplicationQuit", null);
            if (quitting != null) quitting();
            PlayerPrefs.Save();
        }
    }
}
