using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRADADEX.UI;
using BRADADEX.WebService;
using GameSparks.Core;
using Newtonsoft.Json.Linq;
using SelneRa;
using SelneRa.SoccerHeroes.Gameplay.MedalSystem;
using UnityEngine;
using Xunit;
using Host;

/// <summary>Social and meta jobs (J39-J49, J57, J58) through the game's own classes.</summary>
public class SocialTests : IDisposable
{
	string mData;

	public SocialTests()
	{
		Environment.SetEnvironmentVariable(GSLocalServer.DataPathVariable, null);
		TestGame.Reset();
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable(GSLocalServer.DataPathVariable, null);
	}

	/// <summary>Writes a server answer into a temp data folder of this test and points the stand-in at it.</summary>
	void Answer(string name, string json)
	{
		if (mData == null)
		{
			mData = Path.Combine(Path.GetTempPath(), "social-gs-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(mData);
			Environment.SetEnvironmentVariable(GSLocalServer.DataPathVariable, mData);
		}
		TestGame.Answer(mData, name, json);
	}

	/// <summary>The logged-in player as the login answer gives it, with some fields changed.</summary>
	static void Player(string changes = "{}")
	{
		string file = Path.Combine(Path.GetDirectoryName(typeof(GSLocalServer).Assembly.Location), "GameSparks", "data", "DeviceAuthenticationRequest.json");
		JObject player = (JObject)JObject.Parse(File.ReadAllText(file))["scriptData"]["player"];
		player.Merge(JObject.Parse(changes));
		UserData.SetPlayerData(new GSData(player.ToObject<Dictionary<string, object>>()), false);
	}

	static GSData LastRequest(string key)
	{
		return GSLocalServer.Requests.LastOrDefault(r => r.GetString("eventKey") == key || r.GetString("@class") == "." + key);
	}

	// J39: the leaderboard screen asks for the global medals board and lists its rows.
	[Fact]
	public void LeaderboardScreenListsTheServerRows()
	{
		TestGame.Gui();
		Answer("LeaderboardDataRequest", "{\"data\":[{\"rank\":1,\"userId\":\"a\",\"userName\":\"Ann\",\"score\":900},{\"rank\":2,\"userId\":\"b\",\"userName\":\"Bob\",\"score\":750}]}");
		UiLeaderboard board = SceneWiring.Create<UiLeaderboard>("Panel - Leaderboard");
		// The row template as the prefab holds it: two labels of its own.
		board._ItemTemplate._Name = new GameObject("Name").AddComponent<UILabel>();
		board._ItemTemplate._Score = new GameObject("Score").AddComponent<UILabel>();
		board._ItemTemplate._Name.transform.SetParent(board._ItemTemplate.transform, false);
		board._ItemTemplate._Score.transform.SetParent(board._ItemTemplate.transform, false);
		board._ItemTemplate.gameObject.SetActive(false);
		UiLeaderboard.ShowUI();
		EngineLoop.Run(3);

		GSData request = LastRequest("LeaderboardDataRequest");
		Assert.Equal("globalMedals", request.GetString("leaderboardShortCode"));
		Assert.Equal(50, request.GetLong("entryCount"));
		UiLeaderboardItem[] items = board._Grid.GetComponentsInChildren<UiLeaderboardItem>();
		Assert.Equal(new[] { "1. Ann", "2. Bob" }, items.Select(i => i._Name.text).ToArray());
		Assert.Equal(new[] { "900", "750" }, items.Select(i => i._Score.text).ToArray());
	}

	// J39 rule: a better rank than the one kept is kept and shown; the same rank, or a failed fetch, tells the waiting screens to go on.
	[Fact]
	public void RankCheckKeepsABetterRankAndOtherwiseReportsFailure()
	{
		TestGame.Gui();
		Player("{\"playerId\":\"b\"}");
		int failures = 0;
		Action onFailed = () => failures++;
		UiLeaderboard.OnFetchingRankFailed += onFailed;
		try
		{
			Answer("LeaderboardDataRequest", "{\"data\":[{\"rank\":1,\"userId\":\"a\",\"score\":900},{\"rank\":2,\"userId\":\"b\",\"score\":750}]}");
			PlayerPrefs.SetInt(UiLeaderboard._PreviousRankKey, 5);
			UiLeaderboard.CheckPlayerRankedUpOrNot();
			EngineLoop.Run(3);
			Assert.Equal(2, PlayerPrefs.GetInt(UiLeaderboard._PreviousRankKey));
			Assert.Equal(0, failures);

			UiLeaderboard.CheckPlayerRankedUpOrNot();
			EngineLoop.Run(3);
			Assert.Equal(1, failures);

			GSLocalServer.SetAvailable(false);
			UiLeaderboard.CheckPlayerRankedUpOrNot();
			EngineLoop.Run(3);
			Assert.Equal(2, failures);
			Assert.Equal(2, PlayerPrefs.GetInt(UiLeaderboard._PreviousRankKey));
		}
		finally
		{
			UiLeaderboard.OnFetchingRankFailed -= onFailed;
		}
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

	static GachaManager Gacha()
	{
		GachaManager gacha = new GameObject("GachaManager").AddComponent<GachaManager>();
		gacha.enabled = false;
		return gacha;
	}

	// J40/J43: a match result is posted with its numbers and the reply sets medals, level, xp and league.
	[Fact]
	public void MatchResultReplyUpdatesMedalsLevelAndLeague()
	{
		Player("{\"medals\":100,\"level\":2,\"xp\":90}");
		Gacha();
		Answer("gameResult", "{\"scriptData\":{\"totalMedals\":112,\"level\":3,\"xp\":10,\"leagueLeaderboard\":\"league.5\",\"arenaTier\":0,\"hardCurrencyBalance\":20,\"totalMatches\":7,\"rewards\":{\"currencies\":{\"softCurrency\":40}}}}");
		Rewards rewards = null;
		bool answered = false;
		GSPVPResults.PostResult(5, 3, 1, true, 2, false, r => { rewards = r; answered = true; });
		Assert.True(EngineLoop.RunUntil(() => answered, 5));

		GSData request = LastRequest("gameResult");
		Assert.Equal("true", request.GetString("won"));
		Assert.Equal(3, request.GetLong("goalsScored"));
		Assert.Equal(1, request.GetLong("opponentScore"));
		Assert.Equal(112, UserData.pPlayer.medals);
		Assert.Equal(3, UserData.pPlayer.level);
		Assert.Equal(10, UserData.pPlayer.xp);
		Assert.Equal("league.5", UserData.pPlayer.leagueLeaderboard);
		Assert.Equal(7, UserData.pPlayer.totalMatches);
		Assert.Equal(40, rewards.currencies[Currencies.softCurrency]);

		// A draw (no winner) leaves the medals alone but still takes level and xp.
		answered = false;
		Answer("gameResult", "{\"scriptData\":{\"totalMedals\":500,\"level\":4,\"xp\":0}}");
		GSPVPResults.PostResult(5, 2, 2, null, 0, false, r => answered = true);
		Assert.True(EngineLoop.RunUntil(() => answered, 5));
		Assert.Equal("", LastRequest("gameResult").GetString("won"));
		Assert.Equal(112, UserData.pPlayer.medals);
		Assert.Equal(4, UserData.pPlayer.level);
	}

	// J41: adding a buddy by code sends the code and takes the buddies the server returns; a server error shows the failure popup.
	[Fact]
	public void AddingABuddyTakesTheServerListAndAFailureShowsThePopup()
	{
		GuiManager gui = TestGame.Gui();
		Player();
		Answer("buddyAdd", "{\"scriptData\":{\"buddies\":{\"p2\":{\"status\":\"Pending\"}}}}");
		bool? ok = null;
		GSBuddySystem.AddBuddy("FRIEND7", r => ok = r);
		Assert.True(EngineLoop.RunUntil(() => ok.HasValue, 5));
		Assert.True(ok.Value);
		Assert.Equal("FRIEND7", LastRequest("buddyAdd").GetString("buddyCode"));
		Assert.True(UserData.pPlayer.pHasBuddies);

		ok = null;
		GSBuddySystem.RemoveBuddy("FRIEND7", r => ok = r);
		Assert.True(EngineLoop.RunUntil(() => ok.HasValue, 5));
		EngineLoop.Run(2);
		Assert.False(ok.Value);
		Assert.True(gui.popupPanel.gameObject.activeSelf);
		Assert.Equal(Localization.Get("api_fail_response"), gui.popupPanel.lblInfo.text);
		Assert.True(UserData.pPlayer.pHasBuddies);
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

	// J45: a spin asks the server, the wheel stops on the drawn sector, and OK on the reward popup grants the reward.
	[Fact]
	public void DailySpinStopsOnTheDrawnSectorAndGrantsItsReward()
	{
		TestGame.Gui();
		Player("{\"softCurrency\":500}");
		EnsureUserData();
		new GameObject("UISpinController").AddComponent<SelneRa.UI.UISpinController>();
		EngineLoop.Step();
		Answer("dailySpinnerRedeem", "{\"scriptData\":{\"rewards\":{\"currencies\":{\"softCurrency\":50}},\"rewardIndex\":2,\"timeUntilNext\":86400}}");

		// The spin panel as its prefab holds it.
		GameObject go = new GameObject("Panel - Spinner");
		go.SetActive(false);
		SelneRa.UI.UISpinPanel panel = go.AddComponent<SelneRa.UI.UISpinPanel>();
		panel.isShown = true;
		panel._ContainerCenter = Child<Anim3D>(panel, "Center");
		Child<UILabel>(panel._ContainerCenter, "Timer");
		panel._SpinButton = Child<UIButton>(panel, "SpinButton");
		panel._SpinButton.gameObject.AddComponent<UISprite>();
		panel._BackButton = Child<UIButton>(panel, "Back");
		SelneRa.UI.Spinner.Wheel wheel = panel._Wheel = Child<SelneRa.UI.Spinner.Wheel>(panel, "Wheel");
		wheel._BlurrSpinner = Child<UITexture>(wheel, "Blur").transform;
		wheel._WheelBase = Child<Transform>(wheel, "Base");
		wheel._Speed = 720f;
		wheel._NoOfRotation = 2;
		wheel._EaseDownBlurrTime = 0.1f;
		wheel._Curve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f));
		wheel._Sectors = new SelneRa.UI.Spinner.WheelSector[4];
		for (int i = 0; i < 4; i++)
		{
			wheel._Sectors[i] = Child<SelneRa.UI.Spinner.WheelSector>(wheel, "Sector" + i);
			wheel._Sectors[i]._Label = Child<UILabel>(wheel._Sectors[i], "Label");
			wheel._Sectors[i]._Icon = Child<UISprite>(wheel._Sectors[i], "Icon");
		}
		SpinnerRewardPopUp popup = panel._SpinnerRewardPopUp = Child<SpinnerRewardPopUp>(panel, "RewardPopup");
		popup._SpinPanel = panel;
		SceneWiring.Wire(popup, 2);
		SceneWiring.Wire(panel, 2);
		popup.gameObject.SetActive(false);
		go.SetActive(true);
		wheel.Init("{\"possibleRewards\":[{\"weight\":5,\"rewards\":{\"currencies\":{\"hardCurrency\":1}}},{\"weight\":5,\"rewards\":{\"currencies\":{\"softCurrency\":10}}},{\"weight\":1,\"rewards\":{\"currencies\":{\"softCurrency\":50}}},{\"weight\":5,\"rewards\":{\"currencies\":{\"softCurrency\":20}}}]}".FromJson<DailySpinner>());
		EngineLoop.Step();

		// The controller hands the server's answer to the panel it loaded; here the panel is the scene's own.
		bool answered = false;
		panel.OnSpinStart();
		DailySpinner.Redeem((ok, reward, index, next) => { panel.RewardDataRecieve(ok, reward, index); answered = true; });
		Assert.True(EngineLoop.RunUntil(() => answered, 5));
		Assert.NotNull(LastRequest("dailySpinnerRedeem"));
		Assert.True(EngineLoop.RunUntil(() => panel._SpinnerRewardPopUp.gameObject.activeSelf, 600));
		Assert.Equal(180f, wheel._WheelBase.localEulerAngles.z, 1);
		Assert.Equal("50 CASH", panel._SpinnerRewardPopUp._GeneralReward._Label.text);
		Assert.Equal(500, UserData.pPlayer.softCurrency);

		panel._SpinnerRewardPopUp.OnOkayClicked();
		Assert.Equal(550, UserData.pPlayer.softCurrency);
		Assert.False(panel._SpinnerRewardPopUp.gameObject.activeSelf);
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

	// J48: losing focus with tickets short of full schedules the tickets-full notification; regaining it cancels it.
	[Fact]
	public void TicketsFullNotificationIsScheduledWhenTheAppLosesFocus()
	{
		Player("{\"ticketsCurrent\":2,\"ticketsMax\":5,\"ticketsUpdateNext\":0}");
		EnsureUserData();
		UserData.pInstance.LocalNotificationsEnabled = true;
		GameObject go = new GameObject("Notifications");
		go.AddComponent<SelneRa.SoccerHeroes.Notification.LNotificationTicketsFull>();
		EngineLoop.Step();
		TextWriter original = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			go.SendMessage("OnApplicationFocus", false);
			UserData.pInstance.LocalNotificationsEnabled = false;
			go.SendMessage("OnApplicationFocus", false);
		}
		finally
		{
			Console.SetOut(original);
			UserData.pInstance.LocalNotificationsEnabled = true;
		}
		string[] scheduled = log.ToString().Split('\n').Where(l => l.StartsWith("LocalNotifications: 201850 scheduled")).ToArray();
		Assert.Single(scheduled);
		Assert.Contains(Localization.Get("notification_title"), scheduled[0]);
	}
}
