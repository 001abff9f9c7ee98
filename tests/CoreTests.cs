using System.Collections.Generic;
using GameSparks.Core;
using Host;
using SelneRa;
using SelneRa.SoccerHeroes.Gameplay.MedalSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The core the jobs rest on (issue 6): FSM, panels, resource loading; jobs J6 server time, J7 connectivity,
/// J8 asset loading.</summary>
public class CoreTests
{
	public CoreTests()
	{
		TestGame.Reset();
		TestGame.ClearStaticEvents();
	}

	[Fact]
	public void FsmMovesBetweenTwoRealStatesInOrder()
	{
		GameObject root = new GameObject("FSM");
		root.SetActive(false);
		BullyFSM fsm = root.AddComponent<BullyFSM>();
		fsm._InitialState = States.MatchSelect;
		MatchSelectLogic select = SceneWiring.Create<MatchSelectLogic>(States.MatchSelect, root.transform, 0);
		KOTournamentLogic tournament = SceneWiring.Create<KOTournamentLogic>(States.KOTournament, root.transform, 0);
		root.SetActive(true);
		UiTournamentSelection.OnTournamentSelectedToPlay = null;

		EngineLoop.Step();
		Assert.Same(select, fsm.current);
		Assert.True(select.isRunning);
		Assert.Null(fsm.pPreviousState);

		// OnStateChange comes once current is the new state, before the old state's DeInit and the new one's Init.
		List<string> seen = new List<string>();
		fsm.OnStateChange += () => seen.Add(fsm.current.name + " " + select.isRunning + " " + tournament.isRunning);
		fsm.ChangeState(States.KOTournament);
		Assert.Equal(new List<string> { "KOTournament True False" }, seen);
		Assert.Same(tournament, fsm.current);
		Assert.Same(select, fsm.pPreviousState);
		Assert.False(select.isRunning);
		Assert.True(tournament.isRunning);
		// KOTournamentLogic.Init ran: it takes the tournament selection.
		Assert.NotNull(UiTournamentSelection.OnTournamentSelectedToPlay);

		fsm.ChangeState(States.MatchSelect);
		Assert.Same(tournament, fsm.pPreviousState);
		Assert.False(tournament.isRunning);
		// An unknown name leaves the machine where it is.
		fsm.ChangeState("Nowhere");
		Assert.Same(select, fsm.current);
		Assert.Equal(2, seen.Count);
	}

	[Fact]
	public void GuiSingletonPanelIsShownAndHiddenThroughTheFrameLoop()
	{
		TestGame.Gui(1);
		BuddyChallengePopup popup = SceneWiring.Create<BuddyChallengePopup>("BuddyChallengePopup");
		popup._UseAnimatorOut = true;
		EngineLoop.Step();
		// Init hides the panel when it wakes.
		Assert.False(popup.gameObject.activeSelf);
		Assert.Same(popup, BuddyChallengePopup.Instance);

		BuddyChallengePopup.Instance.Show(true);
		Assert.True(popup.gameObject.activeSelf);
		Assert.True(popup.isShown);

		bool accepted = false;
		popup.OnChallengeAccepted += () => accepted = true;
		popup.OnAcceptClicked();
		Assert.True(accepted);
		// The out animation plays first: the panel goes away in a later frame.
		Assert.True(popup.gameObject.activeSelf);
		Assert.True(EngineLoop.RunUntil(() => !popup.gameObject.activeSelf, 60));
		Assert.False(popup.isShown);
	}

	[Fact]
	public void ServerTimeCountsWholeSecondsAndResyncsOnResume()
	{
		ServerTime.Init(1699999000);
		Assert.Equal(1699999000, ServerTime.pEpochTime);
		EngineLoop.Run(150);
		// 2.5 s of frames: whole seconds only.
		Assert.Equal(1699999002, ServerTime.pEpochTime);

		// Coming back from pause asks the server again; its answer (the stand-in's getServerTime, 1700000000) wins.
		GameObject.Find("TimeManager").SendMessage("OnApplicationPause", false);
		EngineLoop.Step();
		Assert.Contains(GSLocalServer.Requests, r => r.GetString("eventKey") == "getServerTime");
		Assert.Equal(1700000000, ServerTime.pEpochTime);
	}

	[Fact]
	public void LostConnectionShowsTheNoInternetNoticeAndItGoesWhenBack()
	{
		// A match in progress turns the notice off (KOTournamentManager); out of one it is on.
		GuiManager.AllowNoInternetPopUp(true);
		SceneManager.LoadScene("mainscene");
		EngineLoop.Step();
		SceneWiring.Create<ConnectivityMonitor>("ConnectivityMonitor");
		GuiManager gui = TestGame.Gui(1);
		EngineLoop.Step();
		Assert.Equal(ConnectivityMonitor.Status.Online, ConnectivityMonitor.pStatus);

		GSLocalServer.SetAvailable(false);
		EngineLoop.Step();
		Assert.Equal(ConnectivityMonitor.Status.Offline, ConnectivityMonitor.pStatus);
		Assert.False(ConnectivityMonitor.pIsInternetAvailable);
		// Outside the start-up level the notice is the transition panel.
		Assert.True(gui._TransitionPanel.gameObject.activeSelf);
		Assert.Equal(Localization.Get("no_internet"), gui._TransitionPanel._Title.text);

		GSLocalServer.SetAvailable(true);
		EngineLoop.Step();
		Assert.Equal(ConnectivityMonitor.Status.Online, ConnectivityMonitor.pStatus);
		Assert.False(gui._TransitionPanel.gameObject.activeSelf);
	}

	[Fact]
	public void ResourceManagerLoadsShippedDataAndAMissingAssetReachesTheCallersFailure()
	{
		TestGame.SetStatic(typeof(MedalSystemManager), "mMedalSystemRuleSet", null);
		GuiManager gui = TestGame.Gui(1);
		EngineLoop.Step();

		// A shipped text file: the medal rule set arrives on the next frame.
		MedalSystemManager.Init();
		Assert.False(MedalSystemManager.pIsReady);
		EngineLoop.Step();
		Assert.True(MedalSystemManager.pIsReady);
		Assert.Equal(100, MedalSystemManager.GetTotalAmountToUnlockTier(1, GameType.OneVsOne));

		// A prefab that is not there: the load reaches the caller's callback as a failure.
		ResourceEvent? loaded = null;
		ResourceManager.Load("gameinfo/Panel - Missing", (e, url, asset, data) => loaded = e, null);
		Assert.True(EngineLoop.RunUntil(() => loaded.HasValue, 10));
		Assert.Equal(ResourceEvent.ERROR, loaded);
	}
}
