using System.Runtime.InteropServices;
using UnityEngine;

namespace SelneRa
{
    /// <summary>
    /// What the game runs on: the platform, the device model, the editor, the data path and the
    /// server the build talks to.
    /// </summary>
    public static class PlatformUtilities
    {
        public enum Platform
        {
            Editor,
            Android,
            iOS
        }

        /// <summary>
        /// The game server this build uses; this build is not a store release, so it is the
        /// development server.
        /// </summary>
        const string BUILD_SERVER_TYPE = "Development";

        public static Platform GetCurrentPlatform()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return Platform.Android;
                case RuntimePlatform.IPhonePlayer:
                    return Platform.iOS;
                default:
                    return Platform.Editor;
            }
        }

        public static bool IsEditor()
        {
            return Application.isEditor;
        }

        public static string GetPersistentDataPath()
        {
            return Application.persistentDataPath;
        }

        /// <summary>
        /// The device's model as the quality configuration names devices; here, the machine's
        /// operating system.
        /// </summary>
        public static string GetDeviceModel()
        {
            return RuntimeInformation.OSDescription;
        }

        public static string GetBuildServerType()
        {
            return BUILD_SERVER_TYPE;
        }
    }
}
