using System;
using System.Collections.Generic;
using System.IO;
using BRADADEX;
using BRADADEX.UI;
using BRADADEX.WebService;
using GameSparks.Core;
using Newtonsoft.Json.Linq;
using SelneRa;
using SelneRa.SoccerHeroes.Gameplay.Avatar;
using UnityEngine;
using Xunit;

/// <summary>The home screen's jobs, from the host's start into
/// the main menu and the handlers that its buttons call.</summary>
public class MenuTests : IDisposable
{
	string mData;

	public MenuTests()
	{
		TestGame.Reset();
		PlayerPrefs.Save();
		TestGame.NewProcess();
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		if (mData != null)
			TestGame.DropServerData(mData);
	}

	/// <summary>Starts the game with the tutorials named already finished on this device.</summary>
	static void Boot(params string[] completedTutorials)
	{
		TestGame.FinishedTutorials(completedTutorials);
		Assert.True(Host.Boot.Run(3000));
	}

	static string State { get { return BullyFSM.pInstance.current.name; } }

	static UiMainMenu Menu { get { return GuiSingleton<UiMainMenu>.Instance; } }

	/// <summary>What the game logs while run runs.</summary>
	internal static string Log(Action run)
	{
		TextWriter original = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			run();
		}
		finally
		{
			Console.SetOut(original);
		}
		return log.ToString();
	}

	/// <summary>The panel of type T that the game put under the UI root, once it is shown.</summary>
	static T Shown<T>(int frames = 600) where T : Component
	{
		T panel = null;
		EngineLoop.RunUntil(() => (panel = Singleton<GuiManager>.Instance._Root.GetComponentInChildren<T>()) != null, frames);
		Assert.NotNull(panel);
		Assert.True(panel.gameObject.activeInHierarchy);
		return panel;
	}

	[Fact]
	public void StartShowsTheHomeScreenAndBothBarsWithThePlayerOnTheHomeMarker()
	{
		string log = Log(() => Boot("Congrats"));

		Assert.DoesNotContain("Exception:", log);
		Assert.Equal(States.MainMenu, State);
		Assert.True(Menu._MainMenu.gameObject.activeInHierarchy);
		Assert.True(GuiSingleton<UiTopBar>.Instance.gameObject.activeInHierarchy);
		Assert.True(GuiSingleton<UiBottomBar>.Instance.gameObject.activeInHierarchy);
		Assert.Equal(Menu._PlayerPosition_9_16.position, AvatarManager.pCurrentPlayer.transform.position);
		Assert.NotEqual(Vector3.zero, Menu._PlayerPosition_9_16.position);
		Assert.Same(Singleton<GuiManager>.Instance._StatePanels.gameObject, GameObject.Find("[UI]/Anchor/StatePanels"));
		// Signed in, the connectivity check asks the server every few seconds.
		EngineLoop.Run(600);
		Assert.Contains(GSLocalServer.Requests, r => GSLocalServer.AnswerName(r) == "isNetworkAvailable");
	}

	[Fact]
	public void FirstLaunchWritesItsKeysAndGoesIntoTheTutorialMatch()
	{
		// A new player: first-launch keys written and saved, then the tutorial match, whose stage the home state waits for.
		Assert.True(Host.Boot.Run(300));
		Assert.True(Host.Boot.InTutorialMatch);
		Assert.Equal(133, Convert.ToInt32(UserData.pInstance.GetCustomData<object>("FirstLaunch")));
		Assert.Contains("FirstLaunch", PlayerPrefs.GetString("playerData.json"));
		Assert.True(GameObject.Find(States.Home).GetComponent<WaitList>()._IsReady);
	}

	[Fact]
	public void EveryTabSwitchesTheScreenTwice()
	{
		Boot("Congrats");
		UiBottomBar bottom = GuiSingleton<UiBottomBar>.Instance;
		UiTopBar top = GuiSingleton<UiTopBar>.Instance;
		var tabs = new List<KeyValuePair<Action, UiMainMenu.MainScreenType>>
		{
			new KeyValuePair<Action, UiMainMenu.MainScreenType>(bottom.OnClickStore, UiMainMenu.MainScreenType.STORE),
			new KeyValuePair<Action, UiMainMenu.MainScreenType>(bottom.OnClickBallIcon, UiMainMenu.MainScreenType.INVENTORY),
			new KeyValuePair<Action, UiMainMenu.MainScreenType>(bottom.OnShoeClick, UiMainMenu.MainScreenType.MAINMENU),
			new KeyValuePair<Action, UiMainMenu.MainScreenType>(bottom.OnClickLockerRoom, UiMainMenu.MainScreenType.LOCKERROOM),
			new KeyValuePair<Action, UiMainMenu.MainScreenType>(bottom.OnClickLeague, UiMainMenu.MainScreenType.LEAGUE),
			new KeyValuePair<Action, UiMainMenu.MainScreenType>(top.OnGoldClick, UiMainMenu.MainScreenType.STORE),
			new KeyValuePair<Action, UiMainMenu.MainScreenType>(bottom.OnShoeClick, UiMainMenu.MainScreenType.MAINMENU),
			new KeyValuePair<Action, UiMainMenu.MainScreenType>(top.OnCashClick, UiMainMenu.MainScreenType.STORE),
			new KeyValuePair<Action, UiMainMenu.MainScreenType>(top.OnEnergyClick, UiMainMenu.MainScreenType.STORE),
			new KeyValuePair<Action, UiMainMenu.MainScreenType>(bottom.OnShoeClick, UiMainMenu.MainScreenType.MAINMENU),
		};

		string log = Log(() =>
		{
			for (int round = 0; round < 2; round++)
				foreach (KeyValuePair<Action, UiMainMenu.MainScreenType> tab in tabs)
				{
					tab.Key();
					EngineLoop.Run(60);
					Assert.Equal(tab.Value, Menu.pEndScreenType);
					// Home and the locker room are states of their own (the league leaves the state as it was).
					if (tab.Value == UiMainMenu.MainScreenType.LOCKERROOM || tab.Value == UiMainMenu.MainScreenType.MAINMENU)
						Assert.Equal(tab.Value == UiMainMenu.MainScreenType.LOCKERROOM ? States.LockerRoom : States.MainMenu, State);
				}
		});

		Assert.DoesNotContain("Exception:", log);
		Assert.True(AvatarManager.pCurrentPlayer.gameObject.activeSelf);
	}

	[Fact]
	public void SettingsKeepTheMusicAndSoundTogglesAcrossARestartOpenLanguagesAndCreditsAndTheDebugButtonsSkipTutorialsAndUnlockLevels()
	{
		Boot("Congrats");
		GuiSingleton<UiTopBar>.Instance.OnClickSettings();
		SettingsPanel settings = Shown<SettingsPanel>();
		Assert.True(settings._MusicCheckbox.isChecked);
		settings.OnToggleMusic();
		settings.OnToggleSound();

		settings.ShowLanguageSelectionPanel();
		Assert.Equal("English", Shown<LanguageSelectPanel>().buttonsList[0].label.text);
		settings.HandleOnCredits();
		Shown<CreditsPanel>();
		// "Rate us" opens the store page that the product configuration names.
		Assert.Contains("Application.OpenURL: market://", Log(settings.HandleOnRateUsClick));

		// The prefs are read back from their file at the restart.
		Assert.True(Host.Boot.Run(3000));
		Assert.Equal(1, PlayerPrefs.GetInt("MusicMuted"));
		Assert.Equal(1, PlayerPrefs.GetInt("SoundMuted"));
		// (A tester's pref shows the debug buttons.)
		PlayerPrefs.SetInt(SettingsPanel.SHOW_DBG_BUTTONS, 1);
		GuiSingleton<UiTopBar>.Instance.OnClickSettings();
		settings = Shown<SettingsPanel>();
		Assert.False(settings._MusicCheckbox.isChecked);
		Assert.False(settings._SoundCheckbox.isChecked);
		settings.OnToggleMusic();
		settings.OnToggleSound();

		// Their taps skip the tutorials and unlock every level.
		EngineLoop.Run(30);
		settings._SkipTutorials.SendMessage("OnClick");
		settings._UnlockBtn.SendMessage("OnClick");
		Assert.True(TutorialManager._TutorialsComplete);
		Assert.True(StageManager.Instance.UnlockAllMatches);
	}

	[Fact]
	public void QueuedOfflineChallengeAndFriendRequestEachShowTheirNotification()
	{
		mData = TestGame.CopyServerData("menu");
		TestGame.Answer(mData, "challengeGetAll", @"{""@class"": "".LogEventResponse"", ""scriptData"": {""challenges"": [
			{""ChallengeID"": ""c1"", ""ChallengeOwnerUUID"": ""p3"", ""Challenger"": ""p3"", ""ChallengerName"": ""Rival"", ""State"": 1,
			 ""ChallengeExpiryTime"": ""2030-01-01T00:00:00Z""}]}}");
		// No achievement waits for its claim: its notification (which shows no panel) would queue ahead of the request.
		TestGame.Answer(mData, "achievementGetProgress", @"{""@class"": "".LogEventResponse"", ""scriptData"": {""achievementProgress"": {}}}");
		Boot("Congrats");

		// The offline challenge shows with no friend request pending; a request that comes later shows once it has closed.
		Assert.Equal("Rival has challenged you!", Shown<UiOfflineChallengeNotification>(900)._Name.text);
		// (The server lists the challenge no more, so the next poll does not queue it again ahead of the request.)
		TestGame.Answer(mData, "challengeGetAll", @"{""@class"": "".LogEventResponse"", ""scriptData"": {""challenges"": []}}");
		TestGame.Answer(mData, "buddyGetAll", @"{""@class"": "".LogEventResponse"", ""scriptData"": {""players"": [
			{""playerId"": ""p2"", ""displayName"": ""Friend"", ""buddyCode"": ""FRIEND2"", ""buddyStatus"": ""Pending""}]}}");
		Assert.Equal("Friend wants to be your friend!", Shown<UiFriendRequestNotification>(1200)._Text.text);
	}

	[Fact]
	public void AvatarSelectionSavesTheOtherGendersOutfit()
	{
		// With the debug buttons on, the settings' restart of the tutorials starts the basics flow, which opens the
		// avatar selection.
		PlayerPrefs.SetInt(SettingsPanel.SHOW_DBG_BUTTONS, 1);
		Boot("Congrats");
		AvatarSelection selection = null;
		string log = Log(() =>
		{
			selection = RestartTutorials();
			// The two challengers put on their outfits while the user looks.
			EngineLoop.Run(60);
		});
		// The other gender wears a shirt drawn from the catalogue's, other than the player's.
		string shirt = Singleton<ChallengerMannequin>.Instance.GetChallenger("Female")._OutfitData.shirt.ID;
		Assert.NotEqual("tshirt_white", shirt);

		log += Log(() =>
		{
			selection.OnSelectingFemaleAvatar();
			EngineLoop.Run(120);
		});

		Assert.True(!log.Contains("Exception:"), log);
		Assert.False(UserData.pIsMale);
		Assert.Equal("Female", AvatarManager.pCurrentPlayer.tag);
		Assert.Contains("\"ShirtKey\":\"" + shirt + "\"", PlayerPrefs.GetString("playerData.json"));
		// The gender is kept with the player's details on the server.
		Assert.Contains(GSLocalServer.Requests, r => GSLocalServer.AnswerName(r) == "playerChangeDetails" && r.GetString("isMale") == "false");
		Assert.False(selection.isShown);
		// Its tutorial played while the panel showed and was finished by the pick.
		Assert.True(Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialPickPlayer"));
		// The cut scene plays on to the welcome.
		Assert.True(EngineLoop.RunUntil(() => Singleton<TutorialManager>.Instance.pActiveTutorialName == "TutorialWelcomeGuest", 600));

		// Restarted as a new process (the prefs saved, as at quitting), the player comes back female (the server's login
		// answer still says male).
		PlayerPrefs.Save();
		TestGame.Reset();
		TestGame.NewProcess();
		Assert.True(Host.Boot.Run(3000));
		Assert.False(UserData.pIsMale);
		Assert.Equal("Female", AvatarManager.pCurrentPlayer.tag);
		Assert.Equal(shirt, UserData.pInstance.GetCustomizationName("ShirtKey"));

		// Picked again, male.
		selection = RestartTutorials();
		EngineLoop.Run(60);
		selection.OnSelectingMaleAvatar();
		Assert.True(EngineLoop.RunUntil(() => Singleton<TutorialManager>.Instance.pActiveTutorialName == "TutorialWelcomeGuest", 600));
		Assert.True(UserData.pIsMale);
	}

	/// <summary>A tap on the settings' restart-tutorials button: the avatar selection it leads to.</summary>
	static AvatarSelection RestartTutorials()
	{
		GuiSingleton<UiTopBar>.Instance.OnClickSettings();
		SettingsPanel settings = Shown<SettingsPanel>();
		EngineLoop.Run(30);
		settings._RestartTutorials.SendMessage("OnClick");
		return Shown<AvatarSelection>();
	}

	[Fact]
	public void ConsoleEnabledFromTheSettingsRunsTheBallCommandAndRefusesAnUnknownOne()
	{
		Boot("Congrats");
		Assert.False(UiConsole.Execute("ball add all"));
		// Opening the settings five times enables the console.
		for (int i = 0; i < 5; i++)
		{
			GuiSingleton<UiTopBar>.Instance.OnClickSettings();
			Shown<SettingsPanel>().CloseSettings();
			EngineLoop.Run(60);
		}
		Assert.True(UiConsole.pEnableConsole);

		string log = Log(() =>
		{
			Assert.True(UiConsole.Execute("ball add all"));
			EngineLoop.Run(3);
			Assert.True(UiConsole.Execute("ball level 2"));
			EngineLoop.Run(3);
			Assert.False(UiConsole.Execute("kick all"));
		});

		Assert.Contains(GSLocalServer.Requests, r => GSLocalServer.AnswerName(r) == "ADDITEMS");
		Assert.Contains("Successfully added all balls to players inventory!", log);
		Assert.True(UserData.pPlayer.inventory.ContainsKey("ball_curver"));
		Assert.Contains("Successfully set players ball level!", log);
		Assert.Equal(2, UserData.pPlayer.inventory["ball_curver"].level);
		Assert.Contains("Unknown command: kick", log);
	}

	[Fact]
	public void ProfileFromTheHomeScreenShowsThePlayersStats()
	{
		Boot("Congrats");
		PlayerData player = UserData.pPlayer;
		player.totalMatches = 12;
		player.totalShots = 12;
		player.totalGoals = 3;
		player.totalMatchesWon = 7;

		Menu._MainMenu.OnProfileClick();

		UIPlayerProfile profile = UIPlayerProfile.pInstance;
		Assert.True(profile.gameObject.activeInHierarchy);
		Assert.Equal("12", Label(profile, "mMatchesPlayed"));
		Assert.Equal("25.0%", Label(profile, "mShotAccuracy"));
		Assert.Equal("7", Label(profile, "mMatchesWon"));
		Assert.Equal(player.displayName, Label(profile, "_Name"));
		// The local player's own profile offers Facebook connect (never logged in here).
		Assert.True(Child(profile, "mFacebookConnectBtn").activeSelf);
	}

	static GameObject Child(Component root, string name)
	{
		foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
			if (t.name == name)
				return t.gameObject;
		return null;
	}

	static string Label(Component root, string name)
	{
		return Child(root, name).GetComponent<UILabel>().text;
	}
}
