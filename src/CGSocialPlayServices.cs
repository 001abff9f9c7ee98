using UnityEngine;
using System;

#if UNITY_ANDROID
using GooglePlayGames;
using GooglePlayGames.BasicApi;
#endif

public class CGSocialPlayServices
{
    public static void Activate()
    {
#if UNITY_ANDROID
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().RequestServerAuthCode(false).RequestEmail().RequestIdToken().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = false;
        PlayGamesPlatform.Activate();
#endif
    }

    public static void Authenticate(Action<bool> onAuthenticateCallback)
    {
#if UNITY_ANDROID
        Social.localUser.Authenticate(onAuthenticateCallback);
#endif
    }

    public static void ShowAchievementsUI()
    {
#if UNITY_ANDROID
        GooglePlayGames.PlayGamesPlatform.Instance.ShowAchievementsUI();
#endif
    }

    public static void RevealAchievement(string achievementId)
    {
#if UNITY_ANDROID
        GooglePlayGames.PlayGamesPlatform.Instance.RevealAchievement(achievementId, (bool success) => {
            Debug.Log("RevealAchievement " + (success ? "succeeded!" : "failed!"));
        });
#endif
    }

    public static void ReportAchievementProgress(string achievementId, float progress)
    {
#if UNITY_ANDROID
        GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress(achievementId, progress, (bool success) => {
            Debug.Log("ReportProgress " + (success ? "succeeded!" : "failed!"));
        });
#endif
    }

    public static void ReportAchievementProgressSteps(string achievementId, int steps)
    {
#if UNITY_ANDROID
        GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(achievementId, steps, (bool success) => {
            Debug.Log("GP_SUCCESS ReportProgressSteps - " + (success ? "succeeded!" : "failed!"));
        });
#endif
    }

    public static void ShowLeaderboardUI(string leaderboardID = "")
    {
#if UNITY_ANDROID
        GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardID);
#endif
    }

    public static void PostLeadboardScore(string leaderBoardId, int score)
    {
#if UNITY_ANDROID
        GooglePlayGames.PlayGamesPlatform.Instance.ReportScore(score, leaderBoardId, (bool success) =>
        {
            Debug.Log("GP_SUCCESS ReportScore - " + (success ? "succeeded!" : "failed!"));
        });
#endif
    }
}
