namespace SelneRa
{
    /// <summary>
    /// The latest version of the game on each platform, filled by ProductVersionController.Init.
    /// </summary>
    public static class ProductConfig
    {
        public static VersionUpdateInfo[] PlatformVersions = new VersionUpdateInfo[0];
    }
}
