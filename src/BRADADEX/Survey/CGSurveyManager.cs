using System;
using System.Collections.Generic;
using System.Globalization;
using SelneRa;
using UnityEngine;

namespace BRADADEX.Survey
{
	/// <summary>
	/// Paid surveys, by provider (named by its type, e.g. typeof(CGTapResearch).ToString()). A
	/// provider is made and initialised on first use. A survey wall is shown only when the provider
	/// has one ready; otherwise, or for an unknown provider, OnSurveyFailed is raised. Every wall
	/// opened counts towards the day's limit (max_surveys_per_day; 0 is no limit).
	/// </summary>
	public static class CGSurveyManager
	{
		public enum SurveyState
		{
			SurveyFailedToLoad,
			SurveyWallDismissed,
			SurveyWallOpened
		}

		public static event Action OnSurveyFailed;

		private const string SurveysDayKey = "SurveysServedDay";
		private const string SurveysCountKey = "SurveysServedCount";

		private static Dictionary<string, ICGSurvey> mProviders = new Dictionary<string, ICGSurvey>();

		/// <summary>
		/// True when today's surveys have reached the daily limit.
		/// </summary>
		public static bool HasReachedLimit
		{
			get
			{
				int max = CommonData.GetInt("max_surveys_per_day");
				return max > 0 && GetServedToday() >= max;
			}
		}

		/// <summary>
		/// Asks the provider for a survey placement.
		/// </summary>
		public static void InitializePlacement(string inProvider)
		{
			ICGSurvey provider = GetProvider(inProvider);
			if (provider != null)
			{
				provider.InitPlacement();
			}
		}

		public static void ShowSurveyWall(string inProvider)
		{
			ICGSurvey provider = GetProvider(inProvider);
			if (provider == null)
			{
				RaiseSurveyFailed();
				return;
			}

			if (!provider.IsSurveyPlacementAvailable)
			{
				provider.HandleSurveyState(null, SurveyState.SurveyFailedToLoad);
				return;
			}

			provider.ShowSurvey();
		}

		static ICGSurvey GetProvider(string inProvider)
		{
			ICGSurvey provider;
			if (string.IsNullOrEmpty(inProvider))
			{
				return null;
			}
			if (mProviders.TryGetValue(inProvider, out provider))
			{
				return provider;
			}

			if (inProvider == typeof(CGTapResearch).ToString())
			{
				provider = new CGTapResearch();
			}
			else
			{
				Debug.LogError("CGSurveyManager: unknown survey provider " + inProvider);
				return null;
			}

			provider.pOnSurveyFailed = RaiseSurveyFailed;
			provider.pOnSurveyWallShown = OnSurveyWallShown;
			provider.pOnSurveyHidden = OnSurveyWallHidden;
			provider.pOnSurveyRewarded = OnSurveyRewarded;
			provider.Init();
			mProviders.Add(inProvider, provider);
			return provider;
		}

		static void RaiseSurveyFailed()
		{
			if (OnSurveyFailed != null)
			{
				OnSurveyFailed();
			}
		}

		static void OnSurveyWallShown()
		{
			int served = GetServedToday() + 1;
			PlayerPrefs.SetString(SurveysDayKey, ServerTime.pCurrentTime.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
			PlayerPrefs.SetInt(SurveysCountKey, served);
			PlayerPrefs.Save();
		}

		static void OnSurveyWallHidden()
		{
			Debug.Log("CGSurveyManager: survey wall closed");
		}

		/// <summary>
		/// The survey service credits its reward to the player's account itself.
		/// </summary>
		static void OnSurveyRewarded(TRReward inReward)
		{
			Debug.Log("CGSurveyManager: survey rewarded");
		}

		static int GetServedToday()
		{
			if (PlayerPrefs.GetString(SurveysDayKey, string.Empty) != ServerTime.pCurrentTime.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))
			{
				return 0;
			}
			return PlayerPrefs.GetInt(SurveysCountKey, 0);
		}
	}
}
