using System;
using System.IO;
using GameSparks.Core;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The player's account from the start: Facebook connect answered cancelled, the save kept across a
/// restart or re-created when damaged, and a played match's analytics events.</summary>
public class AccountTests : IDisposable
{
	public AccountTests()
	{
		TestGame.Reset();
		TestGame.ClearStaticEvents();
		TestGame.ClearUserData();
		CareerMapAudioManager._FadeBGStarted = false;
		// A returning device: the first-time tutorial match was played to its end.
		TestGame.FinishedTutorials("Congrats");
		Assert.True(Host.Boot.Run(3000));
	}

	public void Dispose()
	{
		EngineLoop.Reset();
	}

	/// <summary>The first career match won with two top-corner goals and a wide bonus shot, to its results.</summary>
	static void WinFirstCareerMatch()
	{
		ScenarioLogic scenario = CareerTests.PlayFirstMatch();
		CareerTests.Swipe(scenario, CareerTests.TopCorner);
		Assert.True(CareerTests.NextShotOr(scenario, () => false));
		CareerTests.Swipe(scenario, CareerTests.TopCorner);
		Assert.True(CareerTests.NextShotOr(scenario, () => false));
		CareerTests.Swipe(scenario, CareerTests.Wide);
		Assert.True(EngineLoop.RunUntil(() => CareerTests.State == States.PostMatch && CareerTests.Find<PostMatchPanel>().isShown, 900));
	}

	// The home screen's Facebook button, answered cancelled (the stand-in's only answer): the guest stays, the failure
	// is told, and the loading cursor goes, each time it is tapped.
	[Fact]
	public void FacebookConnectAnsweredCancelledKeepsTheGuest()
	{
		string player = UserData.pPlayer.playerId;
		FacebookConnectButtonHandler button = GuiSingleton<UiMainMenu>.Instance._MainMenu._ContainerFB.GetComponent<FacebookConnectButtonHandler>();
		GuiManager gui = Singleton<GuiManager>.Instance;
		for (int tap = 0; tap < 2; tap++)
		{
			button.OnFBLoginClick();
			Assert.True(EngineLoop.RunUntil(() => Host.Boot.Popup != null, 60));
			Assert.Equal(Localization.Get("fb_conn_failed"), Host.Boot.Popup);
			Assert.False(UiLoadingCursor.IsActive());
			CareerTests.Click(gui.popupPanel.btnOkay);
			EngineLoop.Run(3);
		}
		Assert.False(SelneRa.Facebook.FacebookManager.pIsLoggedIn);
		Assert.Equal(player, UserData.pPlayer.playerId);
		Assert.DoesNotContain(GSLocalServer.Requests, r => GSLocalServer.AnswerName(r) == "FacebookConnectRequest");
	}

	// The career progress of a won match is read back at the next start; a damaged save is replaced by a new
	// player's, and the game still reaches the menu.
	[Fact]
	public void SaveIsKeptAcrossARestartAndADamagedOneIsMadeAnew()
	{
		WinFirstCareerMatch();

		TestGame.ClearUserData();
		Assert.True(Host.Boot.Run(3000));
		Assert.Equal(new[] { true, true, false }, UserData.pInstance.pCareerProgress.Find(m => m.index == 0).matchBalls);
		GuiSingleton<UiMainMenu>.Instance.OnModeSelect("Career Map");
		Assert.True(EngineLoop.RunUntil(() => CareerTests.State == States.CareerMap, 60));
		Assert.True(CareerMap.IsLevelUnlocked(1));

		PlayerPrefs.SetString("playerData.json", "{\"CareerProgress\": [{\"index\": 0,");
		PlayerPrefs.Save();
		TestGame.ClearUserData();
		Assert.True(Host.Boot.Run(3000));
		Assert.Empty(UserData.pInstance.pCareerProgress);
		// The new player's save, with an outfit drawn anew, is written over the damaged one.
		Assert.NotNull(UserData.pInstance.GetCustomizationName(UserData.SHIRT_KEY));
		Assert.Empty(JObject.Parse(PlayerPrefs.GetString("playerData.json"))["pCareerProgress"]);
	}

	// A career match played and its results closed reach the analytics with the goals scored.
	[Fact]
	public void PlayedMatchSendsItsAnalyticsEvents()
	{
		string log = MenuTests.Log(() =>
		{
			WinFirstCareerMatch();
			CareerTests.Click(CareerTests.Find<PostMatchPanel>().nextMatchButton.gameObject);
			EngineLoop.Run(3);
		});
		Assert.Contains("[Analytics] event match_event match_action=results_closed player_goal_scored=2", log);
	}
}
