using System;
using System.IO;
using System.Linq;
using BRADADEX.PlayWithFriends.UI;
using BRADADEX.UI;
using BRADADEX.WebService;
using GameSparks.Core;
using SelneRa;
using SelneRa.Gameplay;
using SelneRa.UI;
using UnityEngine;
using Xunit;
using Host;

/// <summary>Social and meta jobs: from the host's start into the main menu, then the handlers the
/// buttons call.</summary>
public class SocialTests : IDisposable
{
	string mData;

	public SocialTests()
	{
		Environment.SetEnvironmentVariable(GSLocalServer.DataPathVariable, null);
		TestGame.Reset();
		PlayerPrefs.Save();
		TestGame.ClearStaticEvents();
		TestGame.ClearUserData();
		TestGame.SetStatic(typeof(UserNotifyManager), "mInstance", null);
		TestGame.SetStatic(typeof(UIPlayerProfile), "mInstance", null);
		TestGame.SetStatic(typeof(UISpinController), "mInstance", null);
		TutorialManager._TutorialsComplete = false;
	}

	public void Dispose()
	{
		if (mData != null)
			TestGame.DropServerData(mData);
		EngineLoop.Reset();
	}

	/// <summary>A server answer of this test's own, beside a copy of the shipped ones.</summary>
	void Answer(string name, string json)
	{
		if (mData == null)
			mData = TestGame.CopyServerData("social");
		TestGame.Answer(mData, name, json);
	}

	/// <summary>Starts the game for a player who has played through the onboarding, and waits for the menu.</summary>
	static void Boot()
	{
		PlayerPrefs.SetString(TutorialManager.COMPLETED_TUTORIALS_KEY, EconomyTests.Onboarded.ToJson());
		PlayerPrefs.Save();
		Assert.True(Host.Boot.Run(3000));
		// The menu settles (its screens spring into place) before the user taps.
		EngineLoop.Run(60);
	}

	static MainScreen Home
	{
		get { return GuiSingleton<UiMainMenu>.Instance._MainMenu; }
	}

	static GSData LastRequest(string key)
	{
		return GSLocalServer.Requests.LastOrDefault(r => r.GetString("eventKey") == key || r.GetString("@class") == "." + key);
	}

	static T Find<T>(Component root, string path) where T : Component
	{
		Transform t = root.transform.Find(path);
		return t != null ? t.GetComponent<T>() : null;
	}

	static string Text(Component root, string path)
	{
		return Find<UILabel>(root, path).text;
	}

	static T Shown<T>() where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
	}

	// The bottom bar's league button opens on the league table, which lists the league's players with the user's own
	// row and rank; the global tab lists its rows.
	[Fact]
	public void LeagueTabListsItsPlayersWithTheUsersRowAndTheGlobalTabItsRows()
	{
		Boot();
		UILeagueLeaderBoard league = GuiSingleton<UiMainMenu>.Instance._LeaderBoard;
		GuiSingleton<UiBottomBar>.Instance.OnClickLeague();
		EngineLoop.Run(5);

		UIPlayerInfo[] rows = league.transform.Find("mMainTable").GetComponentsInChildren<UIPlayerInfo>();
		Assert.Equal(new[] { "Lena", "Marco", "Player" }, rows.Select(r => Text(r, "Name")).ToArray());
		Assert.Equal(new[] { "1", "2", "3" }, rows.Select(r => Text(r, "Rank")).ToArray());
		Assert.Contains("Beginner", GSLocalServer.Requests.Select(r => r.GetString("leaderboardShortCode")));
		// The user's row is the local player's row, and the highlighted row shows the user's rank.
		Assert.Equal(new[] { false, false, true }, rows.Select(r => r.transform.Find("Highlight") != null).ToArray());
		Assert.Equal("3", Text(league, "HighlightedPlayerInfo/mPlayerRank"));

		league.OnClickGlobalLeaderBoard();
		EngineLoop.Run(5);
		Assert.Equal("globalMedals", LastRequest("LeaderboardDataRequest").GetString("leaderboardShortCode"));
		UIPlayerInfo[] global = league.transform.Find("GlobalLeaderboard/mMainTable").GetComponentsInChildren<UIPlayerInfo>();
		Assert.Equal(new[] { "180", "60", "0" }, global.Select(r => Text(r, "Points")).ToArray());
		Assert.Equal("3", Text(league, "GlobalLeaderboard/LocalPlayerDetails/mPlayerRank"));
	}

	// A player not yet placed in a league (no league on the account) opens the league screen, which comes in.
	[Fact]
	public void LeagueTabOpensForAPlayerNotYetInALeague()
	{
		mData = TestGame.CopyServerData("social");
		string auth = Path.Combine(mData, "DeviceAuthenticationRequest.json");
		Newtonsoft.Json.Linq.JObject answer = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(auth));
		answer["scriptData"]["player"]["leagueLeaderboard"] = "";
		File.WriteAllText(auth, answer.ToString());
		Boot();
		UILeagueLeaderBoard league = GuiSingleton<UiMainMenu>.Instance._LeaderBoard;
		GuiSingleton<UiBottomBar>.Instance.OnClickLeague();
		EngineLoop.Run(5);

		Assert.True(league.gameObject.activeInHierarchy);
		Assert.Equal(UiMainMenu.MainScreenType.LEAGUE, GuiSingleton<UiMainMenu>.Instance.pEndScreenType);
	}

	// A reward the last league week left shows its popup with the bag when the user comes back to the home screen.
	[Fact]
	public void PendingLeagueRewardShowsItsPopupWithTheBag()
	{
		Answer("getPendingLeagueRewards", "{\"scriptData\":{\"leagueReward\":[\"bag_silver\"]}}");
		// No special offer runs: its popup would show first.
		Answer("offerStart", "{\"scriptData\":{\"offers\":[]}}");
		Boot();
		UiMainMenu menu = GuiSingleton<UiMainMenu>.Instance;
		menu.ShowScreenType(UiMainMenu.MainScreenType.LEAGUE);
		EngineLoop.Run(60);
		menu.ShowScreenType(UiMainMenu.MainScreenType.MAINMENU);

		Assert.True(EngineLoop.RunUntil(() => Shown<UILeagueRewardPopup>() != null, 600));
		Assert.Equal("bag_silver", LastRequest("getLeagueRewards").GetString("gachaId"));
		Assert.Equal("bag_silver", Find<UITexture>(Shown<UILeagueRewardPopup>(), "Bag").mainTexture.name);
		Assert.Equal(650, UserData.pPlayer.softCurrency);
	}

	/// <summary>Quick play from the home screen's Play against the bot that joins, the player kicking at the top corner on
	/// each of their turns, to the post-match screen and back to the menu.</summary>
	static void PlayQuickMatchAndGoBack()
	{
		Home.OnClickPlay();
		Assert.True(EngineLoop.RunUntil(() => CGMatch.pCurrentMatch != null && CGMatch.pCurrentMatch.GetStatus() == CGMatch.Status.Started, 60 * 40));
		ScenarioLogic scenario = UnityEngine.Object.FindObjectOfType<ScenarioLogic>();
		Assert.True(EngineLoop.RunUntil(() =>
		{
			if (scenario.AcceptingSwipes && CGMatch.pCurrentMatch.GetStatus() == CGMatch.Status.Started && PlayerManager.GetLocalPlayer<SelneRa.Gameplay.Player>().pIsCurrentTurn)
			{
				CareerTests.Drag(scenario.ball.position, new Vector3(0.5f, 1.2f, 0f));
				EngineLoop.RunUntil(() => Goal.goal || Goal.miss || CGMatch.pCurrentMatch.GetStatus() != CGMatch.Status.Started, 300);
			}
			return CGMatch.pCurrentMatch.GetStatus() >= CGMatch.Status.Ended;
		}, 60 * 300));
		UiOneVsOnePostMatch post = null;
		Assert.True(EngineLoop.RunUntil(() => (post = GuiSingleton<UiOneVsOnePostMatch>.Instance) != null && post.isShown, 60 * 30));
		// The back button's click, run in the frame as the button runs it.
		post.Invoke("OnBackButtonClicked", 0f);
		EngineLoop.Step();
	}

	// A played match's result moves medals, XP, level and arena; back home its level-up, the arena unlock and the
	// league reward the week left show one at a time, each close bringing the next; the second result's level-up follows.
	[Fact]
	public void LevelUpsArenaUnlockAndLeagueRewardShowInTurn()
	{
		Answer("offerStart", "{\"scriptData\":{\"offers\":[]}}");
		Answer("gameResult", File.ReadAllText(Path.Combine(mData, "gameResult.json")).Replace("\"arenaTier\": 0", "\"arenaTier\": 2"));
		PlayerPrefs.SetString(TutorialManager.COMPLETED_TUTORIALS_KEY, new[] { "Congrats", "Tutorial_Explore", "PlayerNameChange", "observer_shot2-2", "TutorialvsBot" }.ToJson());
		PlayerPrefs.Save();
		Assert.True(Host.Boot.Run(3000));
		// The league week ends during the session.
		Answer("getPendingLeagueRewards", "{\"scriptData\":{\"leagueReward\":[\"bag_silver\"]}}");
		PlayMatchAndCollect("5");
		// The server's medal count is taken for a decided match only (a draw keeps the player's).
		Assert.Equal((LastRequest("gameResult").GetString("won") == string.Empty ? 0 : 12, 2, 120, 2), (UserData.pPlayer.medals, UserData.pPlayer.level, UserData.pPlayer.xp, UserData.pPlayer.arenaTier));
		UiArenaUnlockPopup arena = ShownAlone<UiArenaUnlockPopup>();
		Assert.Equal("City Playground", Text(arena, "ArenaName"));
		arena.OnClose();
		ShownAlone<UILeagueRewardPopup>().HandleCollectReward();
		// Its bag opens; each tap shows the next card, then the summary, whose "Out" closes it.
		UiBagOpen bag = null;
		Assert.True(EngineLoop.RunUntil(() => (bag = Shown<UiBagOpen>()) != null, 120));
		for (int taps = 0; taps < 12 && bag.gameObject.activeInHierarchy; taps++)
		{
			bag.OnBagButtonClick();
			EngineLoop.Run(30);
		}

		// The second result takes the player to level 3.
		Answer("gameResult", File.ReadAllText(Path.Combine(mData, "gameResult.json")).Replace("\"level\": 2", "\"level\": 3").Replace("\"xp\": 120", "\"xp\": 320"));
		PlayMatchAndCollect("10");
		Assert.Equal(3, UserData.pPlayer.level);
	}

	// A result the server answers with an error leaves the player's level, XP, cash and arena as they were.
	[Fact]
	public void ResultAnsweredWithAnErrorKeepsTheLevelXpCashAndArena()
	{
		Answer("offerStart", "{\"scriptData\":{\"offers\":[]}}");
		Answer("gameResult", "{\"@class\": \".LogEventResponse\", \"error\": {\"gameResult\": \"UNAVAILABLE\"}, \"scriptData\": {}}");
		Boot();
		var before = (UserData.pPlayer.level, UserData.pPlayer.xp, UserData.pPlayer.hardCurrency, UserData.pPlayer.arenaTier);
		PlayQuickMatchAndGoBack();
		Assert.NotNull(LastRequest("gameResult"));
		Assert.Equal(before, (UserData.pPlayer.level, UserData.pPlayer.xp, UserData.pPlayer.hardCurrency, UserData.pPlayer.arenaTier));
	}

	static void PlayMatchAndCollect(string credits)
	{
		PlayQuickMatchAndGoBack();
		Assert.NotNull(LastRequest("gameResult"));
		UILevelUpPopup popup = ShownAlone<UILevelUpPopup>();
		Assert.Equal(credits, popup._CreditsLabel.text);
		popup.OnCollectClicked();
		EngineLoop.Run(60);
		Assert.False(popup.gameObject.activeSelf);
	}

	/// <summary>Waits for the home screen's popup T, and checks that no other shows with it while it stays open.</summary>
	static T ShownAlone<T>() where T : GuiPanel
	{
		Assert.True(EngineLoop.RunUntil(() => Shown<T>() != null, 600));
		EngineLoop.Run(300);
		Assert.Equal(new GuiPanel[] { Shown<T>() }, new GuiPanel[] { Shown<UILevelUpPopup>(), Shown<UiArenaUnlockPopup>(), Shown<UILeagueRewardPopup>() }.Where(p => p != null));
		return Shown<T>();
	}

	// The friends button lists the buddies; a buddy code is sent upper-cased through buddyAdd, an empty one is
	// refused without asking the server.
	[Fact]
	public void FriendsButtonListsTheBuddiesAndAddsOneByCode()
	{
		Boot();
		Home.OnFriendsButtonClick();
		EngineLoop.Run(5);
		BRADADEX.PlayWithFriends.UI.UIFriends friends = Shown<BRADADEX.PlayWithFriends.UI.UIFriends>();
		Assert.Equal(new[] { "Lena" }, friends.GetComponentsInChildren<UiFriendItem>().Select(i => i._Name.text).ToArray());

		friends.OnAddFriendsTabClick();
		UIAddFriendsPanel add = friends.GetComponentInChildren<UIAddFriendsPanel>();
		add.OnAddBuddy("");
		Assert.Null(LastRequest("buddyAdd"));
		Assert.Equal(Localization.Get("invalid_buddy_code"), Text(add, "Notifier/mMessageLabel"));

		add.OnAddBuddy("lena22");
		EngineLoop.Run(3);
		Assert.Equal("LENA22", LastRequest("buddyAdd").GetString("buddyCode"));
		Assert.Equal(Localization.Get("friend_request_sent"), Text(add, "Notifier/mMessageLabel"));
		Assert.True(UserData.pPlayer.pHasBuddies);
	}

	// A user whose buddies the list shows gets no no-friends notice, and the edit button is there.
	[Fact]
	public void FriendsListWithBuddiesShowsNoNoFriendsNotice()
	{
		Boot();
		Home.OnFriendsButtonClick();
		EngineLoop.Run(5);
		UiFriends list = Shown<UiFriends>();
		Assert.NotEmpty(list.GetComponentsInChildren<UiFriendItem>());
		Assert.False(list._NoFriends.activeSelf);
		Assert.True(list._EditButton.gameObject.activeSelf);
	}

	// An achievement reward that waits (the shipped progress: the first victory reached, not claimed) shows its
	// notice on the home screen; a friend request queued behind it shows once it has closed.
	[Fact]
	public void AWaitingAchievementRewardShowsItsNoticeAndAFriendRequestFollowsIt()
	{
		Answer("buddyGetAll", @"{""scriptData"": {""players"": [{""playerId"": ""p2"", ""displayName"": ""Ana"", ""buddyCode"": ""ANA2"", ""buddyStatus"": ""Pending""}]}}");
		Boot();
		UiAchievementsPendingNotification pending = null;
		Assert.True(EngineLoop.RunUntil(() => (pending = Shown<UiAchievementsPendingNotification>()) != null, 1200));
		Assert.Equal(string.Format(Localization.Get("achievement_launch_notification"), "1"), pending._NotificationsPending.text);
		Assert.Null(Shown<UiFriendRequestNotification>());

		Assert.True(EngineLoop.RunUntil(() => pending == null, 600));
		Assert.True(EngineLoop.RunUntil(() => Shown<UiFriendRequestNotification>() != null, 600));
	}

	// The profile opens with the player's stats; a new name is sent and shown, an empty one refused.
	[Fact]
	public void ProfileShowsTheStatsAndTakesANewName()
	{
		Boot();
		Home.OnProfileClick();
		UIPlayerProfile profile = UIPlayerProfile.pInstance;
		Assert.True(profile.gameObject.activeSelf);
		Assert.Equal(new[] { "Player", "1", "0.0%" }, new[] { Text(profile, "_Name"), Text(profile, "mPlayerLevelUpdater/mLevel"), Text(profile, "mShotAccuracy") });

		profile.OnEditButtonClicked();
		Assert.True(EngineLoop.RunUntil(() => Shown<UiPlayerNamePopup>() != null, 5));
		UiPlayerNamePopup popup = Shown<UiPlayerNamePopup>();
		popup.OnNameChange("");
		popup.OnOKClicked();
		Assert.True(Find<CGWidget>(popup, "InvalidText").gameObject.activeSelf);
		Assert.Null(LastRequest("playerSetDisplayName"));

		popup.OnNameChange("Captain");
		popup.OnOKClicked();
		EngineLoop.Run(3);
		Assert.Equal("Captain", LastRequest("playerSetDisplayName").GetString("displayName"));
		Assert.Equal("Captain", Text(profile, "_Name"));
		Assert.Equal("Captain", UserData.pPlayer.displayName);
		Assert.False(popup.gameObject.activeSelf);
	}

	// The achievements panel lists the progress from the server, and a claim takes the reward.
	[Fact]
	public void AchievementsListTheProgressAndAClaimTakesTheReward()
	{
		Boot();
		Home.OnProfileClick();
		UIPlayerProfile.pInstance.OnShowAchievement();
		Assert.True(EngineLoop.RunUntil(() => Shown<UiAchievements>() != null, 5));
		UiAchievements panel = Shown<UiAchievements>();
		Assert.Equal(Localization.Get("FirstVictory") + " 1/1", Text(panel, "Grid/FirstVictory/Label"));
		Assert.Equal("1", panel._ClaimableCountLabel.text);

		panel.OnClaimClicked();
		EngineLoop.Run(5);
		Assert.NotNull(LastRequest("achievementClaimAllRewards"));
		Assert.Equal(600, UserData.pPlayer.softCurrency);
	}

	// The spin button opens the daily spin; the wheel stops on the drawn sector, OK grants its reward and the next
	// spin waits for its time.
	[Fact]
	public void DailySpinStopsOnTheDrawnSectorGrantsItAndTheNextWaits()
	{
		Boot();
		Home.HandleOnMiniGameClicked();
		Assert.True(EngineLoop.RunUntil(() => Shown<UISpinPanel>() != null, 5));
		UISpinPanel panel = Shown<UISpinPanel>();
		Assert.True(EngineLoop.RunUntil(() => panel._SpinButton.enabled, 180));

		panel.OnSpinStart();
		Assert.True(EngineLoop.RunUntil(() => panel._SpinnerRewardPopUp.gameObject.activeSelf, 600));
		Assert.NotNull(LastRequest("dailySpinnerRedeem"));
		// Sector 1 of 4.
		Assert.Equal(90f, panel._Wheel._WheelBase.localEulerAngles.z, 1);
		Assert.Equal("250 CASH", panel._SpinnerRewardPopUp._GeneralReward._Label.text);

		panel._SpinnerRewardPopUp.OnOkayClicked();
		Assert.Equal(750, UserData.pPlayer.softCurrency);
		EngineLoop.Run(120);
		Assert.False(panel._SpinButton.enabled);
		Assert.StartsWith("23:59:", Text(panel, "Center/Timer"));
	}

	// A spin the server refuses stops the wheel with no reward; the panel can be left and the spin tried again.
	[Fact]
	public void DailySpinTheServerRefusesGrantsNothingAndLetsThePlayerLeaveOrSpinAgain()
	{
		Answer("dailySpinnerRedeem", @"{""error"": {""code"": ""FAILED""}}");
		Boot();
		Home.HandleOnMiniGameClicked();
		Assert.True(EngineLoop.RunUntil(() => Shown<UISpinPanel>() != null, 5));
		UISpinPanel panel = Shown<UISpinPanel>();
		Assert.True(EngineLoop.RunUntil(() => panel._SpinButton.enabled, 180));
		int cash = UserData.pPlayer.softCurrency;

		panel.OnSpinStart();
		Assert.True(EngineLoop.RunUntil(() => panel._BackButton.gameObject.activeSelf, 600));
		Assert.False(panel._SpinnerRewardPopUp.gameObject.activeSelf);
		Assert.Equal(cash, UserData.pPlayer.softCurrency);
		Assert.True(EngineLoop.RunUntil(() => panel._SpinButton.enabled, 180));
	}

	// Leaving the app with tickets short of full schedules the tickets-full notification.
	[Fact]
	public void LosingFocusWithTicketsShortSchedulesTheTicketsFullNotification()
	{
		Answer("DeviceAuthenticationRequest", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameSparks", "data", "DeviceAuthenticationRequest.json")).Replace("\"ticketsCurrent\": 5", "\"ticketsCurrent\": 2"));
		Boot();
		TextWriter original = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			EngineLoop.SetFocus(false);
		}
		finally
		{
			Console.SetOut(original);
		}
		Assert.Contains("LocalNotifications: 201850 scheduled", log.ToString());
	}

	// The messaging token reaches the server's push registration.
	[Fact]
	public void MessagingTokenIsRegisteredForPush()
	{
		Boot();
		GSData registration = LastRequest("PushRegistrationRequest");
		Assert.Equal("fcm", registration.GetString("deviceOS"));
		Assert.StartsWith("standin-", registration.GetString("pushId"));
	}

	// The start's quality configuration picks the richest tier the device's memory allows, and the home screen's
	// background music plays.
	[Fact]
	public void QualityConfigurationPicksATierByMemoryAndTheMusicPlays()
	{
		QualitySettings.SetQualityLevel(0, false);
		Boot();
		int memory = MobileUtilities.GetSystemMemory();
		string expected = memory >= 3072 ? "Fantastic" : memory >= 1024 ? "Good" : "Fast";
		Assert.Equal(expected, QualitySettings.names[QualitySettings.GetQualityLevel()]);
		Assert.True(AudioGameplayController.pInstance._BackGroundMusicObj.GetComponent<AudioSource>().isPlaying);
	}
}
