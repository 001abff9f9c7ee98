/*
 * Implements iAds with no working ad calls: the request, hide and destroy methods are empty, and
 * IsAdLoaded and IsAdAvailable report false. Of the SDK-style callbacks, only the interstitial and
 * rewarded-video close handlers act. They pass AdCloseFinish through AdEventCallback to
 * mAdStateHandler, which this file reads and clears but does not assign.
 */
using SelneRa;
using UnityEngine;

namespace SelneRa
{
public class CGAppodeal : iAds
{
    /// <summary>
    /// One-shot listener for the current ad. AdEventCallback clears it after each use.
    /// </summary>
    private AdStateHandler mAdStateHandler;

    public CGAppodeal()
    {
    }

    public void Init(string inAppId, string inKey)
    {
    }

    public bool IsAdLoaded(AdType inType)
    {        
        return false;
    }

    public void FetchAds()
    {
    }

    public void ShowBannerAd(object inObject, AdStateHandler inBannerStateHandler)
    {
    }

    public void ShowVideoAd(AdStateHandler inVideoAdStateHandler)
    {
    }

    public void ShowInterstitialAd(object inObject, AdStateHandler inInsterstatialStateHandler)
    {
    }

    public void ShowPlacementAd(string placementId, AdStateHandler inPlacementAdHandler)
    {
    }

    public void ShowRewardVideo(string inCurrencyName, AdStateHandler inRewardAdStateHandler, RewardHanlder inRewardHandler, bool inShowNativeRewardMsg)
    {
    }

    public void ShowOfferwall(string inCurrencyName, AdStateHandler inOfferwallStateHandler, RewardHanlder inRewardHandler)
    {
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
    /// The handler gets a null sender. It is cleared afterwards, so a second close event does not
    /// reach the same listener.
    /// </summary>
    void AdEventCallback(AdState inState)
    {
        if (mAdStateHandler != null)
        {
            mAdStateHandler(null, inState);
        }

        mAdStateHandler = null;
    }

    public bool IsAdAvailable(AdType inType)
    {
        return false;
    }
    #region Banner callback handlers

    public void onBannerLoaded()
    {
    }

    public void onBannerFailedToLoad()
    {
    }

    public void onBannerShown()
    {
    }

    public void onBannerClicked()
    {
    }

    #endregion

    #region Interstitial callback handlers

    public void onInterstitialLoaded()
    {
    }

    public void onInterstitialFailedToLoad()
    {
    }

    public void onInterstitialShown()
    {
    }

    public void onInterstitialClosed()
    {
        // An interstitial close reports AdCloseFinish, as a rewarded-video close does.
        AdEventCallback(AdState.AdCloseFinish);
    }

    public void onInterstitialClicked()
    {
    }

    #endregion

    #region Skippable Video callback handlers

    public void onSkippableVideoLoaded()
    {
    }

    public void onSkippableVideoFailedToLoad()
    {
    }

    public void onSkippableVideoShown()
    {
    }

    public void onSkippableVideoClosed()
    {
    }

    public void onSkippableVideoFinished()
    {
    }

    #endregion

    #region NonSkippable Video callback handlers

    public void onNonSkippableVideoLoaded()
    {
    }

    public void onNonSkippableVideoFailedToLoad()
    {
    }

    public void onNonSkippableVideoShown()
    {
    }

    public void onNonSkippableVideoClosed()
    {
    }

    public void onNonSkippableVideoFinished()
    {
    }

    #endregion

    #region Reward Video callback handlers

    public void onRewardedVideoLoaded()
    {
    }

    public void onRewardedVideoFailedToLoad()
    {
    }

    public void onRewardedVideoShown()
    {
    }

    public void onRewardedVideoClosed()
    {
        AdEventCallback(AdState.AdCloseFinish);
    }

    public void onRewardedVideoFinished(int amount, string name)
    {
    }

    #endregion
}
}
