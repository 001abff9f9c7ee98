using SelneRa;

/// <summary>
/// Typed reads of the server configuration's "common" data, as GameDataConfig; without a
/// default, a missing key reads 0 or false.
/// </summary>
public static class CommonData
{
    public static int GetInt(string inKey, int inDefault = 0)
    {
        return GameDataConfig.GetInt(inKey, inDefault);
    }

    public static float GetFloat(string inKey, float inDefault = 0f)
    {
        return GameDataConfig.GetFloat(inKey, inDefault);
    }

    public static bool GetBool(string inKey, bool inDefault = false)
    {
        return GameDataConfig.GetBool(inKey, inDefault);
    }

    public static string GetString(string inKey, string inDefault = null)
    {
        return GameDataConfig.GetString(inKey, inDefault);
    }

    public static int[] GetIntArray(string inKey, int[] inDefault)
    {
        return GameDataConfig.GetIntArray(inKey, inDefault);
    }
}
