using System;
using System.Collections.Generic;
using SelneRa;
using UnityEngine;

/// <summary>
/// The game's ad rules on top of CGAdManager.
/// Rewarded videos: each reward type has a daily limit (CGAdManager.GetMaxRewardsAdsPerDay; a
/// limit the configuration leaves at 0 is no limit). A request past the limit answers
/// ReachedMaxLimit without asking for an ad; otherwise the provider is asked, and only a video
/// watched to the end (AdCloseFinish) counts towards the day's limit. The handler hears every
/// state; the caller grants the reward on AdCloseFinish.
/// Interstitials: asked for at placements, shown on every n-th request of a placement, never to
/// players who turned ads off, and after multiplayer matches only as the PvP rules allow.
/// OnInterstitialsClosed is raised once for every request, with AdFailedToLoad when no ad was
/// shown, so a caller waiting for it always goes on.
/// </summary>
public static class RenbevikAdManager
{
	public static event Action<AdState> OnInterstitialsClosed;

	/// <summary>
	/// Multiplayer matches ended, won and lost in this session.
	/// </summary>
	public static int MultiplayerMatchEndCount;
	public static int MultiplayerMatchWinCount;
	public static int MultiplayerMatchLoseCount;

	/// <summary>
	/// Visits of the league board after a multiplayer match, in this session.
	/// </summary>
	public static int LBVisitCount;

	private static Dictionary<AdsPlacementType, int> mInterstitialRequests = new Dictionary<AdsPlacementType, int>();

	private const string AdWatchedTimeKey = "adwatchedtime";
	private const string AdWatchedCountKey = "adwatchedcount";

	public static bool HasPlayedPvPMatch
	{
		get { return MultiplayerMatchEndCount > 0; }
	}

	#region Rewarded videos

	public static void ShowRewardAds(VideoRewardTypes inRewardType, AdStateHandler inAdStateHandler, string inPlacement)
	{
		string prefix = GetLimitKeyPrefix(inRewardType);
		if (HasReachedAdLimit(inRewardType, prefix + AdWatchedTimeKey, prefix + AdWatchedCountKey))
		{
			Debug.Log("RenbevikAdManager: daily limit of " + inRewardType + " videos reached (" + inPlacement + ")");
			if (inAdStateHandler != null)
			{
				inAdStateHandler(null, AdState.ReachedMaxLimit);
			}
			return;
		}

		CGAdManager.ShowRewardAd(inRewardType, AdsProvider.Tapdaq, (object inSender, AdState inState) =>
		{
			if (inState == AdState.AdCloseFinish)
			{
				RecordRewardAdWatched(inRewardType);
			}
			else if (inState == AdState.AdFailedToLoad)
			{
				Debug.Log("RenbevikAdManager: no " + inRewardType + " video to show (" + inPlacement + ")");
			}

			if (inAdStateHandler != null)
			{
				inAdStateHandler(inSender, inState);
			}
		}, OnVideoReward, false);
	}

	/// <summary>
	/// True when the videos recorded today under inCountKey (inTimeKey holding the day of the
	/// first one) have reached the daily limit of inRewardType.
	/// </summary>
	public static bool HasReachedAdLimit(VideoRewardTypes inRewardType, string inTimeKey, string inCountKey)
	{
		int max = CGAdManager.GetMaxRewardsAdsPerDay(inRewardType);
		if (max <= 0)
		{
			return false;
		}
		return GetWatchedToday(inTimeKey, inCountKey) >= max;
	}

	/// <summary>
	/// The videos recorded on the current day; 0 when the stored day is an earlier one.
	/// </summary>
	static int GetWatchedToday(string inTimeKey, string inCountKey)
	{
		if (UserData.pInstance == null)
		{
			return 0;
		}

		string lastTime = UserData.GetString(inTimeKey, string.Empty);
		DateTime time;
		if (string.IsNullOrEmpty(lastTime) || !DateTime.TryParse(lastTime, out time))
		{
			return 0;
		}

		if (ServerTime.pCurrentTime.Date.Subtract(time.Date).Days > 0)
		{
			return 0;
		}

		return UserData.GetInt(inCountKey, 0);
	}

	static void RecordRewardAdWatched(VideoRewardTypes inRewardType)
	{
		if (UserData.pInstance == null)
		{
			return;
		}

		string prefix = GetLimitKeyPrefix(inRewardType);
		int watched = GetWatchedToday(prefix + AdWatchedTimeKey, prefix + AdWatchedCountKey);
		if (watched == 0)
		{
			UserData.AddData(prefix + AdWatchedTimeKey, ServerTime.pCurrentTime.ToString());
		}
		UserData.AddData(prefix + AdWatchedCountKey, watched + 1);
		UserData.Save();
	}

	/// <summary>
	/// Doubled match rewards are paid in cash, so they count against the cash videos.
	/// </summary>
	static string GetLimitKeyPrefix(VideoRewardTypes inRewardType)
	{
		if (inRewardType == VideoRewardTypes.Cash || inRewardType == VideoRewardTypes.DoubleReward)
		{
			return "cash";
		}
		return inRewardType.ToString().ToLower();
	}

	/// <summary>
	/// The provider's own reward message; the game grants its rewards itself on AdCloseFinish.
	/// </summary>
	static void OnVideoReward(string inCurrencyId, int inRewardAmount)
	{
		Debug.Log("RenbevikAdManager: provider reward " + inRewardAmount + " " + inCurrencyId);
	}

	#endregion

	#region Interstitials

	/// <summary>
	/// Asks for an interstitial at inPlacement, shown on every inFrequency-th request of that
	/// placement (0: the configured frequency).
	/// </summary>
	public static void ShowInterstitials(AdsPlacementType inPlacement, int inFrequency = 0)
	{
		int requests;
		mInterstitialRequests.TryGetValue(inPlacement, out requests);
		requests++;
		mInterstitialRequests[inPlacement] = requests;

		int frequency = inFrequency > 0 ? inFrequency : CGAdManager.GetInterstitialsFrequency();
		if (frequency <= 0)
		{
			frequency = 1;
		}

		if (UserData.pPlayer == null || !UserData.pPlayer._ShowAds || requests % frequency != 0 || !PassesPvPRules(inPlacement))
		{
			RaiseInterstitialsClosed(AdState.AdFailedToLoad);
			return;
		}

		CGAdManager.ShowPlacementAd(AdsProvider.Tapdaq, OnInterstitialState, inPlacement);
	}

	/// <summary>
	/// After a multiplayer match an interstitial needs the configured number of matches played,
	/// and of matches won or lost where ads on a win or on a loss are allowed.
	/// </summary>
	static bool PassesPvPRules(AdsPlacementType inPlacement)
	{
		if (inPlacement != AdsPlacementType.MultiplayerMatchEnd && inPlacement != AdsPlacementType.MultiplayerExit)
		{
			return true;
		}

		if (MultiplayerMatchEndCount < CGAdManager.GetMinPvPMatchesToShowInterstitials())
		{
			return false;
		}

		bool onWin = CGAdManager.CanShowAdsOnWin() && MultiplayerMatchWinCount >= CGAdManager.GetMinWinPvPMatchesToShowInterstitials();
		bool onLose = CGAdManager.CanShowAdsOnLose() && MultiplayerMatchLoseCount >= CGAdManager.GetMinLosePvPMatchesToShowInterstitials();
		return onWin || onLose;
	}

	static void OnInterstitialState(object inSender, AdState inState)
	{
		if (inState == AdState.AdLoaded)
		{
			return;
		}

		if (inState == AdState.AdCloseFinish)
		{
			RecordInterstitialWatched();
		}

		RaiseInterstitialsClosed(inState);
	}

	/// <summary>
	/// Counts the interstitial in the session's and the day's counts, kept where the home screen
	/// reads them back at start.
	/// </summary>
	static void RecordInterstitialWatched()
	{
		string lastTime = PlayerPrefs.GetString(CGAdManager.LastInterstialTimeStampKey, string.Empty);
		DateTime time;
		if (!string.IsNullOrEmpty(lastTime) && DateTime.TryParse(lastTime, out time) && ServerTime.pCurrentTime.Date.Subtract(time.Date).Days > 0)
		{
			CGAdManager.pAdsWatchedInDay = 0;
		}

		CGAdManager.pAdsWatchedInSession++;
		CGAdManager.pAdsWatchedInDay++;
		PlayerPrefs.SetInt(CGAdManager.AdsCountInSessionKey, CGAdManager.pAdsWatchedInSession);
		PlayerPrefs.SetInt(CGAdManager.AdsCountInDayKey, CGAdManager.pAdsWatchedInDay);
		PlayerPrefs.SetString(CGAdManager.LastInterstialTimeStampKey, ServerTime.pCurrentTime.ToString());
		PlayerPrefs.Save();
	}

	static void RaiseInterstitialsClosed(AdState inState)
	{
		if (OnInterstitialsClosed != null)
		{
			OnInterstitialsClosed(inState);
		}
	}

	#endregion
}
