using System;
using System.Collections.Generic;
using BRADADEX;
using BRADADEX.WebService;
using GameSparks.Core;
using SelneRa;
using UnityEngine;
using Xunit;

/// <summary>The main menu's jobs (J3, J10, J27, J42, J47, J49), from the host's start into the main scene. UiMainMenu.OnShown
/// stops at PlayerModelAligner.SetSwipingOnPlayer (the avatar prefab playerworld/PlayerWorld is art that is not here),
/// so what OnShown does after that point is reached through the menu's other entries.</summary>
public class MenuTests : IDisposable
{
	public MenuTests()
	{
		TestGame.Reset();
		PlayerPrefs.Save();
		TestGame.ClearStaticEvents();
		TestGame.ClearUserData();
		TestGame.SetStatic(typeof(Data), "mPersistent", null);
		TestGame.SetStatic(typeof(TutorialMatchManager), "mInstance", null);
		TestGame.SetStatic(typeof(UserNotifyManager), "mInstance", null);
		TestGame.SetStatic(typeof(UIPlayerProfile), "mInstance", null);
		TutorialManager._TutorialsComplete = false;
	}

	public void Dispose()
	{
		EngineLoop.Reset();
	}

	// The engine's reset reads the prefs back from their file.
	static void ClearPrefs()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
	}

	/// <summary>Starts the game with the tutorials named already finished on this device.</summary>
	static void Boot(params string[] completedTutorials)
	{
		PlayerPrefs.SetString(TutorialManager.COMPLETED_TUTORIALS_KEY, completedTutorials.ToJson());
		PlayerPrefs.Save();
		Assert.True(Host.Boot.Run(3000));
	}

	static string State { get { return BullyFSM.pInstance.current.name; } }

	[Fact]
	public void FirstLaunchGoesToTheTutorialMatchOrToTheMenuOnceCongratsIsDone()
	{
		// A new player without a tutorial match manager: first-launch keys written and saved, then the menu.
		Boot();
		Assert.Equal(States.MainMenu, State);
		Assert.Equal(133, Convert.ToInt32(UserData.pInstance.GetCustomData<object>("FirstLaunch")));
		// (OnLoginComplete reads FBConnectTimeStamp first, and a read adds the key empty, so only the key is there.)
		Assert.True(UserData.HasKey("FBConnectTimeStamp"));
		Assert.Contains("FirstLaunch", PlayerPrefs.GetString("playerData.json"));
		Assert.True(GameObject.Find(States.Home).GetComponent<WaitList>()._IsReady);

		// Tutorial finished ("Congrats"): straight to the menu, no first-launch keys, the old tutorial flag closed.
		TestGame.ClearUserData();
		ClearPrefs();
		Boot("Congrats");
		Assert.Equal(States.MainMenu, State);
		Assert.False(UserData.HasKey("FirstLaunch"));
		Assert.Equal(-1, Convert.ToInt32(UserData.pInstance.GetCustomData<object>("PMSAFB")));
	}

	/// <summary>The menu with the stand-in for the avatar's transform that the mannequin carries.</summary>
	static Transform AddMannequin()
	{
		Mannequin mannequin = Host.SceneWiring.Create<Mannequin>("Mannequin");
		mannequin.player = new GameObject("Player").transform;
		return mannequin.player;
	}

	[Fact]
	public void BottomBarSwitchesTheHomeScreenToStoreAndLeague()
	{
		Boot();
		Transform player = AddMannequin();
		UiMainMenu menu = GuiSingleton<UiMainMenu>.Instance;
		// The background renderers carry their materials in the scene.
		menu._BottomGroundShadow.sharedMaterial = new Material((Shader)null);
		menu._BackgroundMesh.sharedMaterial = new Material((Shader)null);
		// The bar is switched off until the menu's slide-in, which OnShown does not reach.
		UiBottomBar bar = (UiBottomBar)Resources.FindObjectsOfTypeAll(typeof(UiBottomBar))[0];
		List<UiMainMenu.MainScreenType> changes = new List<UiMainMenu.MainScreenType>();
		menu.OnScreenChanged += changes.Add;

		bar.OnClickStore();
		Assert.Equal(UiMainMenu.MainScreenType.STORE, menu.pEndScreenType);
		Assert.False(player.gameObject.activeSelf);
		Assert.Equal(States.MainMenu, State);
		EngineLoop.Run(60);

		// (The locker room's state needs the avatar in LockerRoomLogic.Init: not here.) The league screen:
		bar.OnClickLeague();
		Assert.Equal(UiMainMenu.MainScreenType.LEAGUE, menu.pEndScreenType);
		Assert.True(menu._LeaderBoard.gameObject.activeSelf);
		Assert.False(player.gameObject.activeSelf);
		EngineLoop.Run(60);
		// The same screen again is no switch.
		bar.OnClickLeague();
		Assert.Equal(new[] { UiMainMenu.MainScreenType.STORE, UiMainMenu.MainScreenType.LEAGUE }, changes);
	}

	[Fact]
	public void NotificationQueueShowsTheHighestPriorityFirstAndOneAtATime()
	{
		Boot("Tutorial_Explore");
		UserNotifyManager notify = Host.SceneWiring.Create<UserNotifyManager>("UserNotifyManager");
		notify._ShowAutoPopup = true;
		List<string> shown = new List<string>();
		Action offer = () => shown.Add("offer");
		notify.AddUserNotifyActionList(() => shown.Add("league"), 10);
		notify.AddUserNotifyActionList(offer, 40);
		notify.AddUserNotifyActionList(() => shown.Add("version"), 5);
		notify.AddUserNotifyActionList(offer, 40);

		EngineLoop.Run(300);
		Assert.Equal(new[] { "offer" }, shown);
		// The next one only once the shown popup is closed.
		notify.DisableShowiningPopup();
		EngineLoop.Run(300);
		Assert.Equal(new[] { "offer", "league" }, shown);
		notify.DisableShowiningPopup();
		EngineLoop.Run(300);
		Assert.Equal(new[] { "offer", "league", "version" }, shown);

		// Nothing is shown while the onboarding is not over.
		ClearPrefs();
		TestGame.ClearUserData();
		TestGame.SetStatic(typeof(UserNotifyManager), "mInstance", null);
		Boot();
		notify = Host.SceneWiring.Create<UserNotifyManager>("UserNotifyManager");
		notify._ShowAutoPopup = true;
		shown.Clear();
		notify.AddUserNotifyActionList(offer, 40);
		EngineLoop.Run(300);
		Assert.Empty(shown);
	}

	[Fact]
	public void ProfileShowsThePlayersStats()
	{
		Boot();
		// The queue of popups is in the scene: a closing profile frees it.
		Host.SceneWiring.Create<UserNotifyManager>("UserNotifyManager");
		// The panel is on in the scene: it registers in Start and then hides itself.
		GameObject panel = new GameObject("PlayerProfile");
		panel.SetActive(false);
		UIPlayerProfile profile = panel.AddComponent<UIPlayerProfile>();
		profile.isShown = true;
		Host.SceneWiring.Wire(profile, 2);
		panel.SetActive(true);
		EngineLoop.Step();
		Assert.False(profile.gameObject.activeSelf);
		PlayerData player = UserData.pPlayer;
		player.totalMatches = 12;
		player.totalShots = 12;
		player.totalGoals = 3;
		player.totalMatchesWon = 7;

		UIPlayerProfile.Show();

		Assert.True(profile.gameObject.activeSelf);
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
