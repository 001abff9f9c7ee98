/*
 * Puts a country flag on the attached UITexture, taking it straight from UserData when the flag
 * folder is already loaded, otherwise loading it asynchronously and assigning it in the
 * OnFlagLoaded callback.
 */
using UnityEngine;
using System;
using SelneRa;

/// <summary>
/// Loads the flag texture as asset
/// </summary>
[RequireComponent(typeof(UITexture))]
public class UIFlagTexture2D : MonoBehaviour 
{
    [SerializeField]
    private UITexture flagTexture;

    private const string bundlePath = "countryflags/";
	
	public void SetFlagTexture(string countryCode)
    {
        if (ResourceManager.IsAssetLoaded(bundlePath))
        {
            flagTexture.mainTexture = UserData.GetCountryFlag(countryCode);
        }
        else
        {
            // The asset path is the folder plus the code, so "US" loads "countryflags/US".
            ResourceManager.Load(bundlePath + countryCode, OnFlagLoaded);
        }
    }

    public void SetLocalPlayerFlag()
    {
        SetFlagTexture(UserData.pPlayer.countryCode);
    }

   void Awake()
    {
        if (flagTexture == null)
        {
            flagTexture = GetComponent<UITexture>();
        }
    }

    private void OnFlagLoaded(ResourceEvent inEvent, string inPath, System.Object inObject, System.Object inUserData)
    {
        if (inEvent == ResourceEvent.COMPLETE)
        {
            flagTexture.mainTexture = (Texture) inObject;
        }

        // Runs on every event, not only COMPLETE, so the path is released after a failed load too.
        ResourceManager.Unload(inPath, false, false);
    }
}
