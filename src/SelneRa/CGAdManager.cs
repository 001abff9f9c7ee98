/*
 * Routes ad requests from gameplay code to ad providers, which are kept in a dictionary keyed by
 * the AdsProvider name. Init must run first. It creates the single static instance and registers
 * one provider, but only if the internet is up at that moment. Each static Show call then goes
 * through CanShow, which needs a connection, an instance and a registered key; when any of these
 * is missing, the caller's handler gets AdFailedToLoad. Switches, caps and reward values come from
 * CommonData keys, and placement and reward requests also send a VideoStarted analytics event.
 */
using SelneRa;
using SelneRa.Gameplay;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BRADADEX.WebService;

namespace SelneRa
{
public class CGAdManager
{
    /// <summary>
    /// Set only by Init; the static methods test it for null or rely on CanShow to do so before
    /// they index mAdsManager.
    /// </summary>
    private static CGAdManager Instance;

    /// <summary>
    /// Keyed by AdsProvider.ToString(), so the enum name is the lookup key everywhere below; a
    /// second registration under the same key is dropped.
    /// </summary>
    private Dictionary<string, iAds> mAdsManager = new Dictionary<string, iAds>();

    public const string AdsCountInSessionKey = "AdsCountInSession";
    public const string AdsCountInDayKey = "AdsCountInDay";
    public const string LastInterstialTimeStampKey = "LastInterstialsTime";

    public CGAdManager()
    {
    }

    public static int pAdsWatchedInSession;
    public static int pAdsWatchedInDay;
    public static bool pIsReady;
    public static RewardHanlder OnRewardingFromOfferwall;

    /// <summary>
    /// Calling Init again replaces the instance, and the providers registered on the old one go
    /// with it.
    /// </summary>
    public static void Init()
    {
		Instance = new CGAdManager();
		Instance.InitializeAdsProvider();
    }

    private void InitializeAdsProvider()
    {
        // With no connection at start-up nothing is registered, so every CanShow fails on the
        // missing key until Init runs again while online.
        if (ConnectivityMonitor.pIsInternetAvailable)
        {
            iAds adManager = new CGTapdaq();
            if (adManager != null)
            {
                adManager.Init("YOUR_TAPDAQ_APP_ID", "YOUR_TAPDAQ_CLIENT_KEY");
                RegisterManager(AdsProvider.Tapdaq, adManager);
            }
        }
    }

    public static void FindInterstitialsTriggerRules()
    {
        if (Instance == null)
        {
            return;
        }
    }

    /// <summary>
    /// Keeps the first manager given for a key; an equal key later leaves the dictionary unchanged.
    /// </summary>
    private void RegisterManager(AdsProvider inKey, iAds inAdManager)
    {
        string adsKey = inKey.ToString();

        if (mAdsManager.ContainsKey(adsKey))
        {
        }
        else
        {
            mAdsManager.Add(adsKey, inAdManager);
        }
    }

    /// <summary>
    /// Does nothing in the editor; elsewhere asks each registered, non-null provider to fetch. No
    /// connectivity check is made here.
    /// </summary>
    public static void FetchAds()
    {
        if (Application.isEditor)
        {
            return;
        }

        if (Instance != null && Instance.mAdsManager != null)
        {
            foreach (string strAdProviderKey in Instance.mAdsManager.Keys)
            {
                if (Instance.mAdsManager[strAdProviderKey] != null)
                {
                    Instance.mAdsManager[strAdProviderKey].FetchAds();
                }
            }
        }
    }

    /// <summary>
    /// On failure the handler is called with a null sender and AdFailedToLoad, so callers always
    /// hear back unless they pass no handler.
    /// </summary>
    public static void ShowBannerAd(AdsProvider inAdProvider, AdStateHandler inBannerAdStateHandler, object inObject = null)
    {
        string adProviderKey;

        if (CanShow(inAdProvider, out adProviderKey))
        {
            Instance.mAdsManager[adProviderKey].ShowBannerAd(inObject, inBannerAdStateHandler);
        }
        else
        {
            if (inBannerAdStateHandler != null)
            {
                inBannerAdStateHandler.Invoke(null, AdState.AdFailedToLoad);
            }
        }
    }

    public static void ShowInterstitialAd(AdsProvider inAdProvider, AdStateHandler inInterstitialAdStateHandler, object inObject = null)
    {
        string adProviderKey = string.Empty;
        if (CanShow(inAdProvider, out adProviderKey))
        {
            Instance.mAdsManager[adProviderKey].ShowInterstitialAd(inObject, inInterstitialAdStateHandler);
        }
        else
        {
            if (inInterstitialAdStateHandler != null)
            {
                inInterstitialAdStateHandler.Invoke(null, AdState.AdFailedToLoad);
            }
        }
    }

    /// <summary>
    /// The provider's video call takes only the handler, so inObject is not passed on.
    /// </summary>
    public static void ShowVideoAd(AdsProvider inAdProvider, AdStateHandler inVideoAdStateHandler, object inObject = null)
    {
        string adProviderKey;

        if (CanShow(inAdProvider, out adProviderKey))
        {
            Instance.mAdsManager[adProviderKey].ShowVideoAd(inVideoAdStateHandler);
        }
        else
        {
            if (inVideoAdStateHandler != null)
            {
                inVideoAdStateHandler.Invoke(null, AdState.AdFailedToLoad);
            }
        }
    }

    /// <summary>
    /// Checks run in this order: the player's _ShowAds flag, then CanShow, then the interstitial
    /// switch and caps, then the placement id; only after all pass does the provider show the ad.
    /// </summary>
    public static void ShowPlacementAd(AdsProvider inAdProvider, AdStateHandler inPlacementAdStateHandler, AdsPlacementType inPlacementType)
    {
        // With ads off for this player, the loading cursor is hidden and the method returns before
        // any handler call or analytics event.
        if (!UserData.pPlayer._ShowAds)
        {
            UiLoadingCursor.Show(false);
            return;
        }
        
        string adProviderKey;

        if (CanShow(inAdProvider, out adProviderKey))
        {
            // The caps use <=, so with max_interstitials_per_session set to 3 a count of 3 still
            // passes and only 4 gives ReachedMaxLimit; the interstitial_status switch is off by
            // default.
            if (CanShowInterstitals() && pAdsWatchedInSession <= GetMaxInterstialsAdPerSession() && pAdsWatchedInDay <= GetMaxInterstialsAdPerDay())
            {
                string placementId = Instance.GetPlacementId(inPlacementType);

                if (string.IsNullOrEmpty(placementId))
                {
                    inPlacementAdStateHandler(null, AdState.NotEnabled);
                }
                else
                {
                    Instance.mAdsManager[adProviderKey].ShowPlacementAd(placementId, inPlacementAdStateHandler);
                }
            }
            else
            {
                inPlacementAdStateHandler(null, AdState.ReachedMaxLimit);
            }
        }
        else
        {
            if (inPlacementAdStateHandler != null)
            {
                inPlacementAdStateHandler.Invoke(null, AdState.AdFailedToLoad);
                UiLoadingCursor.Show(false);
            }
        }

        // Sent on every path past the _ShowAds check, whether the ad was shown, refused for limits
        // or failed in CanShow.
        Dictionary<string, object> videoStartedData = new Dictionary<string, object>();
        videoStartedData.Add(CGAnalyticEventsData.pInstance.VideoStarted, CGAnalyticEventsData.pInstance.VideoStarted);
        CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.ViewAction, videoStartedData);
    }

    /// <summary>
    /// Always fails in the editor; inRewardType is not read here.
    /// </summary>
    public static void ShowRewardAd(VideoRewardTypes inRewardType, AdsProvider inAdProvider, AdStateHandler inRewardAdStateHandler, RewardHanlder inRewardHandler, bool inShowNativeRewardMsg)
    {
        string adProviderKey;

        if (!Application.isEditor && CanShow(inAdProvider, out adProviderKey))
        {
            // A fetch is requested just before the show, and a coroutine hides the loading cursor
            // three seconds later whatever the ad does.
            Instance.mAdsManager[adProviderKey].FetchAds();
            Singleton<CoroutineManager>.Instance.StartCGCoroutine(Instance.HideLoadingCursor());
            // Passes an empty currency name to the provider.
            Instance.mAdsManager[adProviderKey].ShowRewardVideo("", inRewardAdStateHandler, inRewardHandler, inShowNativeRewardMsg);
        }
        else
        {
            if (inRewardAdStateHandler != null)
            {
                inRewardAdStateHandler.Invoke(null, AdState.AdFailedToLoad);
            }
        }

        Dictionary<string, object> videoStartedData = new Dictionary<string, object>();
        videoStartedData.Add(CGAnalyticEventsData.pInstance.VideoStarted, CGAnalyticEventsData.pInstance.VideoStarted);
        CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.ViewAction, videoStartedData);
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so a zero time scale keeps the cursor up.
    /// </summary>
    IEnumerator HideLoadingCursor()
    {
        yield return new WaitForSeconds(3);
        UiLoadingCursor.Show(false);
    }

    public static void ShowOfferwall(string inCurrencyName, AdsProvider inAdProvider, AdStateHandler inOfferwallStateHandler, RewardHanlder inRewardHandler)
    {
        string adProviderKey;

        if (CanShow(inAdProvider, out adProviderKey))
        {
            Instance.mAdsManager[adProviderKey].ShowOfferwall(inCurrencyName, inOfferwallStateHandler, inRewardHandler);
        }
        else
        {
            if (inOfferwallStateHandler != null)
            {
                inOfferwallStateHandler.Invoke(null, AdState.AdFailedToLoad);
            }
        }
    }

    /// <summary>
    /// HideBannedAd, DestroyBannerAd and DestroyInterstatialAd skip the connectivity check and do
    /// nothing silently without an instance or a registered provider.
    /// </summary>
    public static void HideBannedAd(AdsProvider inAdProvider)
    {
        string adProviderKey = inAdProvider.ToString();

        if (Instance != null && Instance.mAdsManager.ContainsKey(adProviderKey))
        {
            Instance.mAdsManager[adProviderKey].HideBannerAd();
        }
    }

    public static void DestroyBannerAd(AdsProvider inAdProvider)
    {
        string adProviderKey = inAdProvider.ToString();

        if (Instance != null && Instance.mAdsManager.ContainsKey(adProviderKey))
        {
            Instance.mAdsManager[adProviderKey].DestroyBanner();
        }
    }

    public static void DestroyInterstatialAd(AdsProvider inAdProvider)
    {
        string adProviderKey = inAdProvider.ToString();

        if (Instance != null && Instance.mAdsManager.ContainsKey(adProviderKey))
        {
            Instance.mAdsManager[adProviderKey].DestroyInterstitial();
        }
    }

    /// <summary>
    /// Reports false in the editor and for any provider that is not registered.
    /// </summary>
    public static bool IsAdLoaded(AdsProvider inAdProvider, AdType inType)
    {
        if (Application.isEditor)
            return false;

        string adProviderKey = inAdProvider.ToString();

        if (Instance != null && Instance.mAdsManager.ContainsKey(adProviderKey))
        {
            return Instance.mAdsManager[adProviderKey].IsAdLoaded(inType);
        }

        return false;
    }

    public static string pVideoRewardsText = "thanks_for_watching";

    public static AdsProvider GetOfferwallProvider()
    {
        return AdsProvider.Tapdaq;
    }

    /// <summary>
    /// The offerwall of a placement is on when the "offerwall_" + placement switch is (off by
    /// default).
    /// </summary>
    public static bool IsOfferwallEnabled(string placement)
    {
        bool can = CommonData.GetBool("offerwall_" + placement, false);
        return can;
    }

    /// <summary>
    /// On true, key holds the provider name and is safe to index with. It stays empty when offline
    /// or when there is no instance, but is already set when the provider is missing. Callers only
    /// use it on true.
    /// </summary>
    static bool CanShow(AdsProvider inAdProviderKey, out string key)
    {
        key = string.Empty;

        if (ConnectivityMonitor.pIsInternetAvailable)
        {
            if (Instance == null)
            {
                Debug.Log("Ads manager instance is not found ");
            }
            else
            {
                key = inAdProviderKey.ToString();
                if (!Instance.mAdsManager.ContainsKey(key))
                {
                    Debug.Log(inAdProviderKey + "Ad provider is not added, please check the key");
                }
                else
                {
                    return true;
                }
            }
        }
        else
        {
            Debug.Log("No internet connection");
        }

        return false;
    }

    /// <summary>
    /// Off by default, which blocks every placement ad until the switch is set.
    /// </summary>
    static bool CanShowInterstitals()
    {
        bool can = CommonData.GetBool("interstitial_status", false);
        return can;
    }

    // WIN
    public static bool CanShowAdsOnWin()
    {
        bool can = CommonData.GetBool("show_ads_on_win", false);
        return can;
    }

    // LOSE
    public static bool CanShowAdsOnLose()
    {
        bool can = CommonData.GetBool("show_ads_on_lose", false);
        return can;
    }

    public static int GetMinPvPMatchesToShowInterstitials()
    {
        int can = CommonData.GetInt("pvp_matches_to_show_interstitials");
        return can;
    }

    public static int GetMinWinPvPMatchesToShowInterstitials()
    {
        int can = CommonData.GetInt("win_pvp_matches_to_show_interstitials");
        return can;
    }

    public static int GetMinLosePvPMatchesToShowInterstitials()
    {
        int can = CommonData.GetInt("lose_pvp_matches_to_show_interstitials");
        return can;
    }

    /// <summary>
    /// Matches on the placement id; an enabled match is returned immediately. A disabled or missing
    /// placement gives an empty id, which ShowPlacementAd reports as not enabled.
    /// </summary>
    private string GetPlacementId(AdsPlacementType inPlacementType)
    {
        string placementId = string.Empty;

        if(GSConfiguration.mCatalog.adPlacements != null)
        {
            foreach (System.Collections.Generic.KeyValuePair<string, AdPlacement> entry in GSConfiguration.mCatalog.adPlacements)
            {
                // Compares the entry's _id with the enum name, not the dictionary key. A disabled
                // entry is skipped and the search goes on, so an enabled entry with the same id
                // later in the catalog still matches.
                if (entry.Value._id == inPlacementType.ToString())
                {
                    if (entry.Value.isEnabled)
                    {
                        return entry.Value._id;
                    }
                }
            }
        }
        return placementId;
    }

    /// <summary>
    /// Cash uses video_reward_sc_per_day; every other type falls through to
    /// video_reward_hc_per_day.
    /// </summary>
    public static int GetMaxRewardsAdsPerDay(VideoRewardTypes inType)
    {
        int maxRewardSCAdsPerDay = CommonData.GetInt("video_reward_sc_per_day");

        int maxRewardHCAdsPerDay = CommonData.GetInt("video_reward_hc_per_day");

        if (inType == VideoRewardTypes.Cash)
        {
            return maxRewardSCAdsPerDay;
        }

        return maxRewardHCAdsPerDay;
    }

    /// <summary>
    /// What a rewarded video of the type grants: "video_reward_" + the type in lower case, e.g.
    /// video_reward_coins (0 when not configured).
    /// </summary>
    public static int GetRewardValueForType(VideoRewardTypes inRewardType)
    {
        int reward = CommonData.GetInt("video_reward_" + inRewardType.ToString().ToLower());
        return reward;
    }

    public static int GetMaxInterstialsAdPerSession()
    {
        int max = CommonData.GetInt("max_interstitials_per_session");
        return max;
    }

    public static int GetMaxInterstialsAdPerDay()
    {
        int max = CommonData.GetInt("max_interstitials_per_day");
        return max;
    }

    public static bool IsRewardsEnabled(VideoRewardTypes inRewardType)
    {
        return false;
    }

    public static int GetInterstitialsFrequency()
    {
        int frequency = CommonData.GetInt("frequency");

        return frequency;
    }

    /// <summary>
    /// Unlike IsAdLoaded, this runs in the editor too. It scans the keys for the provider name and
    /// asks that provider.
    /// </summary>
    public static bool IsAdsAvailable(AdsProvider inAdsProvider, AdType inType)
    {
        if (Instance != null && Instance.mAdsManager != null)
        {
            foreach (string key in Instance.mAdsManager.Keys)
            {
                if (key == inAdsProvider.ToString())
                {
                    return Instance.mAdsManager[key].IsAdAvailable(inType);
                }
            }
        }

        return false;
    }
}
}
