using System;
using System.Collections.Generic;
using System.Reflection;
using BRADADEX.WebService;
using GameSparks.Core;
using SelneRa;
using SelneRa.SoccerHeroes.Gameplay.MedalSystem;
using UnityEngine;
using Xunit;

/// <summary>Members the first commit left empty, through their callers from the host's start. The lives
/// panel, the match headers and the stage/tournament selection panels are not in the scene yet: their callers are
/// not reached.</summary>
public class EmptyMembersTests : IDisposable
{
	readonly string mData;

	public EmptyMembersTests()
	{
		TestGame.Reset();
		PlayerPrefs.Save();
		TestGame.ClearStaticEvents();
		TestGame.ClearUserData();
		// The start sets up no ad provider (one left by an earlier test would try to show an ad).
		TestGame.SetStatic(typeof(CGAdManager), "Instance", null);
		TutorialManager._TutorialsComplete = false;
		mData = TestGame.CopyServerData("empty");
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		TestGame.DropServerData(mData);
	}

	static void Boot()
	{
		TestGame.FinishedTutorials("Congrats", "Tutorial_Explore");
		Assert.True(Host.Boot.Run(3000));
	}

	/// <summary>What KOTournamentManager.WaitAndUpdateMatchEndStats does with the medals of a won final.</summary>
	static void WinFinal(GameType inType, int inTier)
	{
		MedalSystemManager.AddAmountForTier(inTier, inType);
		MedalSystemManager.AddTotalAmount(MedalSystemManager.GetAmountOnWinForMode(inType, inTier));
		MedalSystemManager.AddOrDeductCurrentAmount(MedalSystemManager.GetAmountOnWinForMode(inType, inTier), true);
	}

	[Fact]
	public void TournamentWinsEarnMedalsThatUnlockTheTierAndItsBagAndAreKeptAfterARestart()
	{
		Boot();
		KOTournamentManager.CurrentGameType = GameType.TwoRounds;
		// Tier 1 of the two-round tournament asks for 100 medals (medal_system_rule_set.xml); its bag too.
		Assert.True(MedalSystemManager.GetTotalAmountToUnlockTier(1, GameType.TwoRounds) > MedalSystemManager.GetPlayersTotalMedals());

		for (int i = 0; i < 4; i++)
			WinFinal(GameType.TwoRounds, 1);
		Assert.Equal(120, MedalSystemManager.GetPlayersTotalMedals());
		Assert.Equal(120, MedalSystemManager.GetCurrentMedalCount());
		Assert.False(MedalSystemManager.GetTotalAmountToUnlockTier(1, GameType.TwoRounds) > MedalSystemManager.GetPlayersTotalMedals());
		Assert.Equal(120, MedalSystemManager.GetAmountWonForState(States.KOTournament, 1));
		Assert.True(MedalSystemManager.CanRewardBagForState(States.KOTournament, 1));
		// The medals earned go to the server as achievement progress.
		GSData progress = GSLocalServer.Requests.FindLast(r => r.GetString("eventKey") == "achievementUpdateProgress").GetGSData("progress");
		Assert.Equal(30, (int)progress.GetInt("ReachMedalCount"));

		// The bag handed out, the tier's count starts again; the player's medals stay.
		MedalSystemManager.ResetMedalsForMode(1, GameType.TwoRounds);
		Assert.False(MedalSystemManager.CanRewardBagForTier(1, GameType.TwoRounds));

		TestGame.ClearUserData();
		Boot();
		Assert.Equal(120, MedalSystemManager.GetPlayersTotalMedals());
		Assert.Equal(0, MedalSystemManager.GetAmountWonForTier(1, GameType.TwoRounds));
	}

	static Notification PendingAchievements()
	{
		List<Notification> queue = (List<Notification>)typeof(CGNotificationManager).GetField("mNotificationQueue", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Singleton<CGNotificationManager>.Instance);
		return queue.Find(n => n._Type == NotificationType.PENDING_ACHIVEMENTS_NOTIFICATION);
	}

	[Fact]
	public void AchievementTiersReachedButNotClaimedAreCountedOnTheHomeScreenOnlyWithTheServersAnswer()
	{
		// From the second session on the home screen asks the server for the progress: FirstVictory (one tier,
		// triggered at 1) reached and not claimed.
		TestGame.Answer(mData, "achievementGetProgress", @"{""scriptData"": {""achievementProgress"": {""FirstVictory"": {""playerValue"": 1, ""tierIndexUnlocked"": -1}}}}");
		Boot();
		EngineLoop.Run(2);
		Assert.Equal("1", PendingAchievements()._ChallengeID);

		// Claimed: nothing to count.
		TestGame.Answer(mData, "achievementGetProgress", @"{""scriptData"": {""achievementProgress"": {""FirstVictory"": {""playerValue"": 1, ""tierIndexUnlocked"": 0}}}}");
		TestGame.ClearUserData();
		Boot();
		EngineLoop.Run(2);
		Assert.Null(PendingAchievements());

		// No answer from the server: nothing is counted.
		System.IO.File.Delete(System.IO.Path.Combine(mData, "achievementGetProgress.json"));
		TestGame.ClearUserData();
		Boot();
		EngineLoop.Run(2);
		Assert.Null(PendingAchievements());
	}

	[Fact]
	public void NewBallsSavedShowOnTheBottomBarBadgeWhenItComesBack()
	{
		Boot();
		UiBottomBar bar = (UiBottomBar)Resources.FindObjectsOfTypeAll(typeof(UiBottomBar))[0];
		StringArrayPlayerPrefs.SetStringArray("new_item_key", new[] { "ball_speed", "hair_short" });

		bar.Hide(false);
		bar.Show();
		Assert.True(bar._BallNotification.gameObject.activeSelf);
		// The new ball, and the shipped curver ball that has the copies for its upgrade.
		Assert.Equal("2", bar._BallNotification.GetComponentInChildren<UILabel>(true).text);
		Assert.Equal("1", bar._LockeroomNotification.GetComponentInChildren<UILabel>(true).text);
	}
}
