using UnityEngine;

namespace SelneRa
{
/// <summary>
/// The Tapdaq ad provider. The ad network is not part of this build, so no ad is ever fetched or
/// loaded: every show request answers AdFailedToLoad to its handler at once, and no reward is
/// ever handed out.
/// </summary>
public class CGTapdaq : iAds
{
    private string mAppId;
    private string mClientKey;
    private bool mIsInitialized;

    public CGTapdaq()
    {
    }

    public void Init(string inAppId, string inKey)
    {
        mAppId = inAppId;
        mClientKey = inKey;
        mIsInitialized = true;
    }

    public bool IsAdLoaded(AdType inType)
    {
        return false;
    }

    public bool IsAdAvailable(AdType inType)
    {
        return IsAdLoaded(inType);
    }

    public void FetchAds()
    {
        if (!mIsInitialized)
        {
            Debug.Log("CGTapdaq::FetchAds not initialized");
            return;
        }
        Debug.Log("CGTapdaq::FetchAds no ad network for app " + mAppId + ", nothing loaded");
    }

    public void ShowBannerAd(object inObject, AdStateHandler inBannerStateHandler)
    {
        NotLoaded(AdType.Banner, inBannerStateHandler);
    }

    public void ShowVideoAd(AdStateHandler inVideoAdStateHandler)
    {
        NotLoaded(AdType.Video, inVideoAdStateHandler);
    }

    public void ShowInterstitialAd(object inObject, AdStateHandler inInsterstatialStateHandler)
    {
        NotLoaded(AdType.Interstitial, inInsterstatialStateHandler);
    }

    public void ShowPlacementAd(string placementId, AdStateHandler inBannerStateHandler)
    {
        NotLoaded(AdType.Interstitial, inBannerStateHandler);
    }

    public void ShowRewardVideo(string inCurrencyName, AdStateHandler inRewardAdStateHandler, RewardHanlder inRewardHandler, bool inShowNativeRewardMsg)
    {
        NotLoaded(AdType.RewardVideo, inRewardAdStateHandler);
    }

    public void ShowOfferwall(string inCurrencyName, AdStateHandler inOfferwallStateHandler, RewardHanlder inRewardHandler)
    {
        NotLoaded(AdType.Offerwall, inOfferwallStateHandler);
    }

    public void HideBannerAd()
    {
    }

    public void DestroyBanner()
    {
    }

    public void DestroyInterstitial()
    {
    }

    /// <summary>
    /// Answers a show request for an ad that is not loaded.
    /// </summary>
    void NotLoaded(AdType inType, AdStateHandler inHandler)
    {
        Debug.Log("CGTapdaq: no " + inType + " ad loaded");
        if (inHandler != null)
        {
            inHandler(this, AdState.AdFailedToLoad);
        }
    }
}
}
