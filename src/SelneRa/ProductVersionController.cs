using System;
using UnityEngine;

namespace SelneRa
{
    /// <summary>
    /// Reads the latest version of the game on each platform (the text file "product_config.json",
    /// a JSON array of VersionUpdateInfo) and tells whether it is newer than this build.
    /// </summary>
    public static class ProductVersionController
    {
        public const string CONFIG_PATH = "product_config.json";
        const string UPDATE_CHECKED_KEY = "AppUpdateChecked";

        static bool mIsLoading;
        static bool mIsLoaded;
        static Action mOnReady;

        /// <summary>
        /// Loads the version list once; inOnReady is called when it is there (at once when it
        /// already is). A missing or unreadable list means no newer version.
        /// </summary>
        public static void Init(Action inOnReady = null)
        {
            if (mIsLoaded)
            {
                if (inOnReady != null)
                    inOnReady();
                return;
            }

            if (inOnReady != null)
                mOnReady += inOnReady;

            if (!mIsLoading)
            {
                mIsLoading = true;
                ResourceManager.Load(CONFIG_PATH, OnConfigLoaded, ResourceManager.ResourceType.Text);
            }
        }

        static void OnConfigLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
        {
            if (inEvent == ResourceEvent.COMPLETE && inObject is string)
            {
                try
                {
                    VersionUpdateInfo[] versions = ((string)inObject).FromJson<VersionUpdateInfo[]>();
                    if (versions != null)
                        ProductConfig.PlatformVersions = versions;
                }
                catch (Exception e)
                {
                    CGDebug.LogException(e, CGDebug.Priority.High);
                }
            }

            mIsLoading = false;
            mIsLoaded = true;

            Action onReady = mOnReady;
            mOnReady = null;
            if (onReady != null)
                onReady();
        }

        /// <summary>
        /// True, with outInfo set, when this platform has a newer version than this build. A
        /// version that the player already chose to update to from the inbox is not reported
        /// again unless inIncludeChecked.
        /// </summary>
        public static bool IsNewVersionAvailable(ref VersionUpdateInfo outInfo, bool inIncludeChecked = false)
        {
            PlatformUtilities.Platform platform = PlatformUtilities.GetCurrentPlatform();
            VersionUpdateInfo info = Array.Find(ProductConfig.PlatformVersions, e => e != null && e.PlatformName == platform);
            if (info == null || string.IsNullOrEmpty(info.Version))
                return false;

            if (CompareVersions(info.Version, ProductSettings.GetProductVersion()) <= 0)
                return false;

            if (!inIncludeChecked && PlayerPrefs.GetString(UPDATE_CHECKED_KEY, string.Empty) == info.Version)
                return false;

            outInfo = info;
            return true;
        }

        /// <summary>
        /// Compares dotted versions number by number ("1.10.0" is newer than "1.9.2").
        /// </summary>
        static int CompareVersions(string inA, string inB)
        {
            string[] a = inA.Split('.');
            string[] b = (inB ?? string.Empty).Split('.');
            int count = Math.Max(a.Length, b.Length);
            for (int i = 0; i < count; i++)
            {
                int x = 0, y = 0;
                if (i < a.Length) int.TryParse(a[i], out x);
                if (i < b.Length) int.TryParse(b[i], out y);
                if (x != y)
                    return x < y ? -1 : 1;
            }
            return 0;
        }
    }
}
