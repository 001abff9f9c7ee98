using System;
using Tapdaq;
using UnityEngine;

namespace SelneRa
{
/// <summary>
/// The Tapdaq ad provider: asks the ad network for each kind of ad at Init and again after each
/// one it shows, and tells a show request's handler how the ad went: AdFailedToLoad when none is
/// loaded, AdLoaded when a banner is up, AdCloseFinish when a video, interstitial or offerwall is
/// closed (a rewarded video only when watched to its end, else AdCloseAborted). The network's
/// own rewards are not used: the game grants its rewards on AdCloseFinish.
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
        TDAdManager.Init(mAppId, mClientKey);
        mIsInitialized = true;
        FetchAds();
    }

    public bool IsAdLoaded(AdType inType)
    {
        return mIsInitialized && TDAdManager.IsReady(ToTapdaq(inType));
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
        foreach (AdType type in Enum.GetValues(typeof(AdType)))
        {
            if (!IsAdLoaded(type))
            {
                TDAdManager.LoadAd(ToTapdaq(type));
            }
        }
    }

    public void ShowBannerAd(object inObject, AdStateHandler inBannerStateHandler)
    {
        Show(AdType.Banner, "banner", inBannerStateHandler);
    }

    public void ShowVideoAd(AdStateHandler inVideoAdStateHandler)
    {
        Show(AdType.Video, "video", inVideoAdStateHandler);
    }

    public void ShowInterstitialAd(object inObject, AdStateHandler inInsterstatialStateHandler)
    {
        Show(AdType.Interstitial, "interstitial", inInsterstatialStateHandler);
    }

    public void ShowPlacementAd(string placementId, AdStateHandler inBannerStateHandler)
    {
        Show(AdType.Interstitial, placementId, inBannerStateHandler);
    }

    public void ShowRewardVideo(string inCurrencyName, AdStateHandler inRewardAdStateHandler, RewardHanlder inRewardHandler, bool inShowNativeRewardMsg)
    {
        Show(AdType.RewardVideo, "reward", inRewardAdStateHandler);
    }

    public void ShowOfferwall(string inCurrencyName, AdStateHandler inOfferwallStateHandler, RewardHanlder inRewardHandler)
    {
        Show(AdType.Offerwall, "offerwall", inOfferwallStateHandler);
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
    /// Shows the loaded ad of the type and reports its outcome to the handler; once it has closed
    /// the next one is asked for.
    /// </summary>
    void Show(AdType inType, string inPlacement, AdStateHandler inHandler)
    {
        bool watched = false;
        TDAdManager.ShowAd(ToTapdaq(inType), inPlacement, (TDAdType type, TDAdEvent adEvent) =>
        {
            AdState? state = null;
            if (adEvent == TDAdEvent.FailedToShow)
            {
                Debug.Log("CGTapdaq: no " + inType + " ad loaded");
                state = AdState.AdFailedToLoad;
            }
            else if (adEvent == TDAdEvent.Shown && inType == AdType.Banner)
            {
                state = AdState.AdLoaded;
            }
            else if (adEvent == TDAdEvent.Rewarded)
            {
                watched = true;
            }
            else if (adEvent == TDAdEvent.Closed)
            {
                state = inType != AdType.RewardVideo || watched ? AdState.AdCloseFinish : AdState.AdCloseAborted;
                TDAdManager.LoadAd(type);
            }

            if (state.HasValue && inHandler != null)
            {
                inHandler(this, state.Value);
            }
        });
    }

    static TDAdType ToTapdaq(AdType inType)
    {
        switch (inType)
        {
            case AdType.Banner: return TDAdType.Banner;
            case AdType.Video: return TDAdType.Video;
            case AdType.RewardVideo: return TDAdType.RewardedVideo;
            case AdType.Offerwall: return TDAdType.Offerwall;
            default: return TDAdType.Interstitial;
        }
    }
}
}
