/*
 * Opens the Android store details page for the package name held in _AndroidPackageName.
 */
using UnityEngine;

public class StoreRedirector
{
    const string _IosGameId = "YOUR_IOS_APP_ID";
    const string _AndroidPackageName = "YOUR_ANDROID_PACKAGE_NAME";

    public static void RedirectUserToRespectedStore()
    {
        Application.OpenURL("market://details?id=" + _AndroidPackageName);
    }
}
