/*
 * Holds the JSON-deserialized variants of one asset bundle and static helpers that look up a
 * bundle id in the catalog held by GSConfiguration to get its remote path, variant-qualified name
 * or hash for the Android "sd" variant. When the catalog lacks the id, the path and name helpers
 * fall back to the id itself, and the hash helper falls back to a lazily loaded shipped version
 * list. Any exception is logged and the same fallback returned.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

[System.Serializable]
public class AssetBundleConfig
{
    public const string PLATFORM_NAME = "Android";

    [JsonProperty]
    public string _id { get; private set; }

    [JsonProperty]
    public Dictionary<string, BundleVariant> variants { get; private set; }

    public BundleVariant GetVariant(string platformId, string variantName)
    {
        // Tries the exact key first, e.g. "Android" and "sd" give "Android-sd", then the bare
        // platform key "Android".
        string key = BundleVariant.GetVariantKey(platformId, variantName);
        if (variants.ContainsKey(key))
            return variants[key];

        if (variants.ContainsKey(platformId))
            return variants[platformId];

        // The static helpers dereference this result directly, so a miss throws there and ends in
        // their catch blocks.
        SelneRa.CGDebug.LogException("Invalid Variant [" + platformId + "][" + variantName + "] for bundleId [" + _id + "]", SelneRa.CGDebug.Priority.High);
        return null;
    }

    /// <summary>
    /// Static and writable, so changing it changes the variant every helper requests.
    /// </summary>
    public static string VARIANT_QUALITY = "sd";

    public static string GetAssetRemotePath(string bundleId)
    {
        try
        {
            if (BRADADEX.WebService.GSConfiguration.mCatalog.assetBundles.ContainsKey(bundleId))
                return BRADADEX.WebService.GSConfiguration.mCatalog.assetBundles[bundleId].GetVariant(PLATFORM_NAME, VARIANT_QUALITY).remotePath;

            return bundleId;
        }
        catch
        {
            SelneRa.CGDebug.LogException("GetAssetRemotePath::Could not find asset bundle for bundle id : " + bundleId, SelneRa.CGDebug.Priority.High);

            return bundleId;
        }
    }

    public static string GetAssetVariant(string bundleId)
    {
        try
        {
            if (BRADADEX.WebService.GSConfiguration.mCatalog.assetBundles.ContainsKey(bundleId))
            {
                string variant = BRADADEX.WebService.GSConfiguration.mCatalog.assetBundles[bundleId].GetVariant(PLATFORM_NAME, VARIANT_QUALITY).variantName;
                // For example, bundle "ui" with variant "sd" yields "ui.sd"; an empty variant
                // leaves just "ui".
                if (!string.IsNullOrEmpty(variant))
                    return bundleId + "." + variant;
            }

            return bundleId;
        }
        catch
        {
            SelneRa.CGDebug.LogException("GetAssetVariant::Could not find asset bundle for bundle id : " + bundleId, SelneRa.CGDebug.Priority.High);
            
            return bundleId;
        }
    }

    /// <summary>
    /// Loaded once, on the first catalog miss in GetAssetHash, then reused.
    /// </summary>
    private static Dictionary<string, string> mShippedAsset;

    public static string GetAssetHash(string bundleId)
    {

        try
        {
            if (BRADADEX.WebService.GSConfiguration.mCatalog.assetBundles.ContainsKey(bundleId))
                return BRADADEX.WebService.GSConfiguration.mCatalog.assetBundles[bundleId].GetVariant(PLATFORM_NAME, VARIANT_QUALITY).hash;
            else if (mShippedAsset == null)
                mShippedAsset = SelneRa.ResourceManager.GetDefaultVersionList();

            // Null when neither the catalog nor the shipped list knows the id.
            return mShippedAsset.ContainsKey(bundleId) ? mShippedAsset[bundleId] : null;
                
        }
        catch
        {
            SelneRa.CGDebug.LogException("GetAssetHash::Could not find asset bundle for bundle id : " + bundleId, SelneRa.CGDebug.Priority.High);
            
            return null;
        }
    }

    [System.Serializable]
    public class BundleVariant
    {
        /// <summary>
        /// Parameterless constructor for Json.NET, which fills the private setters through their
        /// JsonProperty attributes.
        /// </summary>
        [JsonConstructor]
        public BundleVariant()
        {
        }

        public BundleVariant(string platformId, string variantName, string remotePath, long fileSize, string hash)
        {
            this.platformId = platformId;
            this.variantName = variantName;
            this.remotePath = remotePath;
            this.fileSize = fileSize;
            this.hash = hash;
        }

        /// <summary>
        /// Computed from the two fields and not serialized, so it always matches the keys
        /// GetVariant builds.
        /// </summary>
        [JsonIgnore]
        public string key { get { return GetVariantKey(platformId, variantName); } }

        [JsonProperty]
        public string platformId { get; private set; }

        [JsonProperty]
        public string variantName { get; private set; }

        [JsonProperty]
        public string remotePath { get; private set; }

        [JsonProperty]
        public long fileSize { get; private set; }

        [JsonProperty]
        public string hash { get; private set; }

        /// <summary>
        /// Nullable, so a value absent from the JSON stays distinct from false.
        /// </summary>
        [JsonProperty]
        public bool? canBackgroundDownload { get; set; }

        public static string GetVariantKey(string platformId, string variantName)
        {
            // A null or empty variant name gives the bare platform id, the same key GetVariant
            // uses as its fallback.
            return platformId + (string.IsNullOrEmpty(variantName) ? string.Empty : "-" + variantName);
        }
    }
}
