// Stand-in for Fabric Crashlytics (crash reporting SDK): not rebuilt. Nothing is sent anywhere; the user and
// keys set for crash reports are printed and dropped.
using UnityEngine;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void SetKeyValue(string key, string value)
        {
            Debug.Log("[Crashlytics stand-in] key " + key + " = " + value);
        }

        public static void SetUserIdentifier(string identifier)
        {
            Debug.Log("[Crashlytics stand-in] user identifier " + identifier);
        }

        public static void SetUserName(string name)
        {
            Debug.Log("[Crashlytics stand-in] user name " + name);
        }
    }
}
