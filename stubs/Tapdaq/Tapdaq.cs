// Stand-in for the Tapdaq ad network SDK (banners, videos, rewarded videos, interstitials, offerwalls): the ad
// network is not rebuilt. An ad asked for is loaded at the start of the next engine frame. Showing a loaded ad uses
// it up: it is shown at the start of the next frame and ends at the start of the frame after, a rewarded video as
// watched to its end; a banner stays on screen. Showing an ad that is not loaded answers that it failed to show. The
// network holds no rewards of its own. Nothing is drawn or played.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tapdaq
{
    public enum TDAdType
    {
        Banner,
        Video,
        RewardedVideo,
        Interstitial,
        Offerwall
    }

    /// <summary>What happens to a shown ad, in this order: Shown (or FailedToShow), Rewarded for a rewarded video
    /// watched to its end, then Closed.</summary>
    public enum TDAdEvent
    {
        Shown,
        FailedToShow,
        Rewarded,
        Closed
    }

    public static class TDAdManager
    {
        static readonly HashSet<TDAdType> sLoaded = new HashSet<TDAdType>();
        static string sAppId;

        /// <summary>Starts the SDK for an app: no ad is loaded yet.</summary>
        public static void Init(string appId, string clientKey)
        {
            sAppId = appId;
            sLoaded.Clear();
        }

        /// <summary>Asks for an ad of the type; it is loaded on the next frame.</summary>
        public static void LoadAd(TDAdType type)
        {
            if (sAppId == null)
            {
                Debug.Log("[Tapdaq stand-in] not initialised: no " + type + " loaded");
                return;
            }
            EngineLoop.AtFrameStart(() => sLoaded.Add(type));
        }

        public static bool IsReady(TDAdType type)
        {
            return sLoaded.Contains(type);
        }

        /// <summary>Shows the loaded ad of the type at a placement; onEvent hears what happens to it.</summary>
        public static void ShowAd(TDAdType type, string placement, Action<TDAdType, TDAdEvent> onEvent)
        {
            bool loaded = sLoaded.Remove(type);
            Debug.Log("[Tapdaq stand-in] " + type + " at " + placement + (loaded ? " shown" : " not loaded"));
            EngineLoop.AtFrameStart(() =>
            {
                onEvent(type, loaded ? TDAdEvent.Shown : TDAdEvent.FailedToShow);
                if (loaded && type != TDAdType.Banner)
                {
                    EngineLoop.AtFrameStart(() =>
                    {
                        if (type == TDAdType.RewardedVideo)
                        {
                            onEvent(type, TDAdEvent.Rewarded);
                        }
                        onEvent(type, TDAdEvent.Closed);
                    });
                }
            });
        }
    }
}
