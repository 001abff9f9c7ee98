using UnityEngine;

/// <summary>
/// The product's version and build number, kept as the asset "ProductSettings" in the game's
/// data; the values below stand when the asset is not there.
/// </summary>
public class ProductSettings : ScriptableObject
{
    const string ASSET_PATH = "ProductSettings";

    public string _ProductVersion = "1.0.0";
    public string _BuildNumber = "1";

    static ProductSettings mInstance;

    public static ProductSettings pInstance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = Resources.Load<ProductSettings>(ASSET_PATH);
                if (mInstance == null)
                    mInstance = ScriptableObject.CreateInstance<ProductSettings>();
            }
            return mInstance;
        }
    }

    public static string GetProductVersion()
    {
        return pInstance._ProductVersion;
    }
}
