using System;

namespace SelneRa
{
    /// <summary>
    /// The latest version of the game on one platform and where to get it.
    /// </summary>
    [Serializable]
    public class VersionUpdateInfo
    {
        public PlatformUtilities.Platform PlatformName;
        public string Version;
        public string UpdateURL;
    }
}
