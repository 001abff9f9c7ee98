using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRADADEX.PlayWithFriends.UI;
using BRADADEX.UI;
using BRADADEX.WebService;
using GameSparks.Core;
using Newtonsoft.Json.Linq;
using SelneRa;
using SelneRa.SoccerHeroes.Gameplay.MedalSystem;
using SelneRa.UI;
using UnityEngine;
using Xunit;
using Host;

/// <summary>Social and meta jobs (J39-J49, J57, J58): from the host's start into the main menu, then the handlers the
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

	/// <summary>Starts the game for a player who has finished the tutorials and named themselves, and waits for the menu.</summary>
	static void Boot()
	{
		PlayerPrefs.SetString(TutorialManager.COMPLETED_TUTORIALS_KEY, new[] { "Congrats", "Tutorial_Explore", "PlayerNameChange" }.ToJson());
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

	// J39: the league tab lists the league's players with the user's own row and rank; the global tab lists its rows.
	[Fact]
	public void LeagueTabListsItsPlayersWithTheUsersRowAndTheGlobalTabItsRows()
	{
		Boot();
		UILeagueLeaderBoard league = GuiSingleton<UiMainMenu>.Instance._LeaderBoard;
		league.OnClickLeagueLeaderBoard();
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

	// J39 rule: a better rank than the one kept is kept and shown in the progress popup; the same rank, or a failed
	// fetch, tells the waiting screens to go on.
	[Fact]
	public void RankCheckShowsABetterRankAndOtherwiseReportsFailure()
	{
		Boot();
		int failures = 0;
		UiLeaderboard.OnFetchingRankFailed += () => failures++;
		PlayerPrefs.SetInt(UiLeaderboard._PreviousRankKey, 5);
		UiLeaderboard.CheckPlayerRankedUpOrNot();
		Assert.True(EngineLoop.RunUntil(() => Shown<UiLBProgressPopup>() != null, 10));
		Assert.Equal(new[] { "#5", "#3" }, new[] { Text(Shown<UiLBProgressPopup>(), "PreviousRank"), Text(Shown<UiLBProgressPopup>(), "CurrentRank") });
		Assert.Equal(3, PlayerPrefs.GetInt(UiLeaderboard._PreviousRankKey));
		Assert.Equal(0, failures);

		UiLeaderboard.CheckPlayerRankedUpOrNot();
		EngineLoop.Run(3);
		Assert.Equal(1, failures);

		GSLocalServer.SetAvailable(false);
		UiLeaderboard.CheckPlayerRankedUpOrNot();
		EngineLoop.Run(3);
		Assert.Equal(2, failures);
		Assert.Equal(3, PlayerPrefs.GetInt(UiLeaderboard._PreviousRankKey));
	}

	// J40: a reward the last league week left shows its popup with the bag when the user comes back to the home screen.
	[Fact]
	public void PendingLeagueRewardShowsItsPopupWithTheBag()
	{
		Answer("getPendingLeagueRewards", "{\"scriptData\":{\"leagueReward\":[\"bag_silver\"]}}");
		// No special offer runs: its popup would show first.
		Answer("offerStart", "{\"scriptData\":{\"offers\":[]}}");
		Boot();
		UiMainMenu menu = GuiSingleton<UiMainMenu>.Instance;
		// The menu's background materials, as MenuTests gives them, for the screen switch.
		menu._BottomGroundShadow.sharedMaterial = new Material((Shader)null);
		menu._BackgroundMesh.sharedMaterial = new Material((Shader)null);
		menu.ShowScreenType(UiMainMenu.MainScreenType.LEAGUE);
		EngineLoop.Run(60);
		menu.ShowScreenType(UiMainMenu.MainScreenType.MAINMENU);

		Assert.True(EngineLoop.RunUntil(() => Shown<UILeagueRewardPopup>() != null, 600));
		Assert.Equal("bag_silver", LastRequest("getLeagueRewards").GetString("gachaId"));
		Assert.Equal("bag_silver", Find<UITexture>(Shown<UILeagueRewardPopup>(), "Bag").mainTexture.name);
		Assert.Equal(650, UserData.pPlayer.softCurrency);
	}

	// J40/J43: a match result's reply moves medals, XP and level; back in the menu the level-up reward is offered.
	[Fact]
	public void MatchResultMovesMedalsAndLevelAndOffersTheLevelUpReward()
	{
		Boot();
		bool answered = false;
		GSPVPResults.PostResult(5, 3, 1, true, 0, false, r => answered = true);
		Assert.True(EngineLoop.RunUntil(() => answered, 5));
		Assert.Equal("true", LastRequest("gameResult").GetString("won"));
		Assert.Equal(new[] { 12, 2, 120 }, new[] { UserData.pPlayer.medals, UserData.pPlayer.level, UserData.pPlayer.xp });

		// The post-match screen goes back to the menu.
		BullyFSM.pInstance.ChangeState(States.MainMenu);
		Assert.True(EngineLoop.RunUntil(() => Shown<UILevelUpPopup>() != null, 600));
		UILevelUpPopup popup = Shown<UILevelUpPopup>();
		Assert.Equal("5", popup._CreditsLabel.text);
		popup.OnCollectClicked();
		Assert.False(popup.gameObject.activeSelf);
	}

	// J41: the friends button lists the buddies; a buddy code is sent upper-cased through buddyAdd, an empty one is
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

	// J42: the profile opens with the player's stats; a new name is sent and shown, an empty one refused.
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

	// J44: the achievements panel lists the progress from the server, and a claim takes the reward.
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

	// J45: the spin button opens the daily spin; the wheel stops on the drawn sector, OK grants its reward and the next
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

	// J48: leaving the app with tickets short of full schedules the tickets-full notification.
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

	// J48: the messaging token reaches the server's push registration.
	[Fact]
	public void MessagingTokenIsRegisteredForPush()
	{
		Boot();
		GSData registration = LastRequest("PushRegistrationRequest");
		Assert.Equal("fcm", registration.GetString("deviceOS"));
		Assert.StartsWith("standin-", registration.GetString("pushId"));
	}

	// J40: the medal rule set read from medal_system_rule_set.xml gives medals per mode and tier.
	[Fact]
	public void MedalRuleSetGivesMedalsPerModeAndTier()
	{
		MedalSystemManager.Init();
		EngineLoop.Run(2);
		Assert.True(MedalSystemManager.pIsReady);
		Assert.Equal(12, MedalSystemManager.GetAmountOnWinForMode(GameType.OneVsOne, 1));
		Assert.Equal(6, MedalSystemManager.GetAmountOnLoseForMode(GameType.OneVsOne, 1));
		Assert.Equal(100, MedalSystemManager.GetTotalAmountToUnlockTier(1, GameType.OneVsOne));
		Assert.Equal(60, MedalSystemManager.GetRequiredQuantityToUnlockGameMode("OneVsThree"));
	}

	// J57: the quality configuration picks the richest tier the device's memory allows.
	[Fact]
	public void QualityConfigurationPicksATierByMemory()
	{
		QualitySettings.SetQualityLevel(0, false);
		new GameObject("QualityManager").AddComponent<QualityManager>();
		EngineLoop.Step();
		QualityManager.Init();
		EngineLoop.Run(2);
		int memory = MobileUtilities.GetSystemMemory();
		string expected = memory >= 3072 ? "Fantastic" : memory >= 1024 ? "Good" : "Fast";
		Assert.Equal(expected, QualitySettings.names[QualitySettings.GetQualityLevel()]);
	}

	// J58: the ball console sends the ball-level cheat for the player and reports the server's answer.
	[Fact]
	public void BallConsoleSetsTheBallLevelOnTheServer()
	{
		Player();
		BallConsole console = new GameObject("BallConsole").AddComponent<BallConsole>();
		TextWriter original = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			Assert.True(console.OnExecute(new[] { "level", "7" }, "balls"));
			EngineLoop.Run(3);
		}
		finally
		{
			Console.SetOut(original);
		}
		GSData request = LastRequest("SET_BALL_LEVEL");
		Assert.Equal("me", request.GetString("playerID"));
		Assert.Equal("7", request.GetString("level"));
		Assert.Contains("Something went wrong while setting players ball level!", log.ToString());
	}

	// J46: the settings toggles flip sound and voice together, vibration and notifications, and keep them in PlayerPrefs.
	[Fact]
	public void SettingsTogglesAreKeptInPlayerPrefs()
	{
		TestGame.Gui();
		Player();
		EnsureUserData();
		GameObject go = new GameObject("SettingsPanel");
		go.SetActive(false);
		SettingsPanel panel = go.AddComponent<SettingsPanel>();
		panel._SoundCheckbox = Child<UICheckbox>(panel, "Sound");
		panel._MusicCheckbox = Child<UICheckbox>(panel, "Music");
		panel._VOCheckBox = Child<UICheckbox>(panel, "VO");
		SceneWiring.Wire(panel, 2);
		go.SetActive(true);
		EngineLoop.Step();
		panel.Show(false);
		bool sound = AudioController.SoundMuted;
		bool vo = AudioController.VOMuted;
		Assert.Equal(!sound, panel._SoundCheckbox.isChecked);

		panel.OnToggleSound();
		Assert.Equal(!sound, AudioController.SoundMuted);
		Assert.Equal(!vo, AudioController.VOMuted);
		panel.UpdateUI();
		Assert.Equal(sound, panel._SoundCheckbox.isChecked);
		Assert.Equal(vo, panel._VOCheckBox.isChecked);

		bool vibrate = Utilities.GetPrefBool("GamePlayVibrate", true);
		panel.OnToggleVibrate();
		Assert.Equal(!vibrate, Utilities.GetPrefBool("GamePlayVibrate", true));

		bool notifications = UserData.pInstance.LocalNotificationsEnabled;
		panel.HandleOnToggleLocalNotifications();
		Assert.Equal(notifications ? 0 : 1, PlayerPrefs.GetInt("mLocalNotificationsEnabled"));

		UILabel label = Child<UILabel>(panel, "StagesLabel");
		panel.OnShowStagesSelect(label);
		Assert.Equal(1, PlayerPrefs.GetInt(SettingsPanel.SHOW_STAGES));
		Assert.Equal("USE PROGRESSION", label.text);
		panel.OnShowStagesSelect(label);
		Assert.Equal(0, PlayerPrefs.GetInt(SettingsPanel.SHOW_STAGES));
		Assert.Equal("SHOW STAGES", label.text);
	}

	// J47: a popup asked for is shown on the manager's next frame with its text key, the latest request winning; cancel runs its handler and hides it.
	[Fact]
	public void PopupRequestIsShownOnTheNextFrameAndCancelRunsItsHandler()
	{
		GuiManager gui = TestGame.Gui();
		PopupPanel popup = gui.popupPanel;
		popup.ShowPanel("fail_to_load");
		bool cancelled = false;
		popup.ShowPanel("api_fail_response", () => { }, () => cancelled = true);
		Assert.False(popup.gameObject.activeSelf);
		EngineLoop.Step();
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal(Localization.Get("api_fail_response"), popup.lblInfo.text);
		Assert.True(popup.btnCancel.activeSelf);

		popup.CancelPanel();
		EngineLoop.Run(2);
		Assert.True(cancelled);
		Assert.False(popup.gameObject.activeSelf);
		EngineLoop.Run(2);
		Assert.False(popup.gameObject.activeSelf);
	}

	/// <summary>The logged-in player as the login answer gives it.</summary>
	static void Player()
	{
		string file = Path.Combine(AppContext.BaseDirectory, "GameSparks", "data", "DeviceAuthenticationRequest.json");
		JObject player = (JObject)JObject.Parse(File.ReadAllText(file))["scriptData"]["player"];
		UserData.SetPlayerData(new GSData(player.ToObject<Dictionary<string, object>>()), false);
	}

	static T Child<T>(Component parent, string name) where T : Component
	{
		T c = new GameObject(name).AddComponent<T>();
		c.transform.SetParent(parent.transform, false);
		return c;
	}

	static void EnsureUserData()
	{
		if (UserData.pInstance == null)
			new UserData();
	}
}
