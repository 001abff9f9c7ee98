using System;
using GameSparks.Core;
using UnityEngine;
using Xunit;
using static CareerTests;

/// <summary>Single-player jobs from the start: boosters and the retake in a career match,
/// the first-time tutorial match, blitz, the free-kick mini game, the goal's replay in slow motion.</summary>
public class SinglePlayerTests : IDisposable
{
	public SinglePlayerTests()
	{
		TestGame.Reset();
		// A new device: its prefs file is emptied too (the start reads it anew).
		PlayerPrefs.Save();
		TestGame.ClearStaticEvents();
		TestGame.ClearUserData();
		CareerMapAudioManager._FadeBGStarted = false;
		BRADADEX.UI.SettingsPanel.isBlockingInput = false;
		// The tutorials finished on an earlier run of the game are kept with its player data.
		TestGame.SetStatic(typeof(Data), "mPersistent", null);
	}

	public void Dispose()
	{
		EngineLoop.Reset();
	}

	static void Start()
	{
		TestGame.FinishedTutorials("Congrats", "Tutorial_Explore");
		Assert.True(Host.Boot.Run(3000));
	}

	[Fact]
	public void RetakeReplaysAMissAndAFireBallGoesThroughTheKeeper()
	{
		Start();
		ScenarioLogic scenario = PlayFirstMatch();
		Swipe(scenario, Wide);
		Assert.True(NextShotOr(scenario, () => false));
		Assert.Equal(1, StageManager.matchStateData.currentScenario);
		Hud hud = Find<Hud>();
		Assert.True(hud.mulliganPanel.gameObject.activeInHierarchy);
		hud.mulliganPanel.SendMessage("OnClick");
		Assert.Equal(0, StageManager.matchStateData.currentScenario);
		Assert.True(EngineLoop.RunUntil(() => scenario.AcceptingSwipes, 1200));

		// A booster not held free is bought at its price on the purchase panel.
		PowerupSlot fire = hud.powerUpPanel._PowerUpSlots.Find(s => s._PowerupType == PowerupType.FireBall);
		int cash = UserData.pPlayer.hardCurrency;
		fire.SendMessage("OnClick");
		PurchaseBooster buy = Find<PurchaseBooster>();
		Assert.True(buy.isShown);
		Assert.False(PowerupManager.PowerupIsActive(PowerupType.FireBall));
		Click(buy._BuyBtn.gameObject);
		Assert.Equal(cash - 5, UserData.pPlayer.hardCurrency);
		Assert.True(PowerupManager.PowerupIsActive(PowerupType.FireBall));
		Swipe(scenario, new Vector3(0f, 1f, 0f));
		Assert.True(Goal.goal);
	}

	[Fact]
	public void MultiBallBoughtFromTheHudShowsItsTwoBallsAndKicksThemWithTheBall()
	{
		Start();
		ScenarioLogic scenario = PlayFirstMatch();
		Hud hud = Find<Hud>();
		hud.powerUpPanel._PowerUpSlots.Find(s => s._PowerupType == PowerupType.MultiBall).SendMessage("OnClick");
		Click(Find<PurchaseBooster>()._BuyBtn.gameObject);
		Assert.True(PowerupManager.PowerupIsActive(PowerupType.MultiBall));
		MultiBall multi = (MultiBall)PowerupManager.FindFirstPowerupOfType<MultiBall>();
		Assert.True(multi.extraBallA.gameObject.activeInHierarchy && multi.extraBallB.gameObject.activeInHierarchy);
		Vector3 a = multi.extraBallA.transform.position, b = multi.extraBallB.transform.position;
		Swipe(scenario, TopCorner);
		// Both extra balls fly off towards the goal beside the ball.
		Assert.True(multi.extraBallA.transform.position.z - a.z > 1f && multi.extraBallB.transform.position.z - b.z > 1f);
	}

	/// <summary>A new device's first launch: the start ends in the tutorial match, whose welcome leads to the first
	/// shot's lesson.</summary>
	static ScenarioLogic StartTutorialMatch()
	{
		Assert.True(Host.Boot.Run(3000));
		Assert.True(Host.Boot.InTutorialMatch);
		Assert.Equal("welcome_msg", TutorialManager.Instance.pActiveTutorialName);
		ScenarioLogic scenario = Find<ScenarioLogic>();
		Assert.True(EngineLoop.RunUntil(() => scenario.AcceptingSwipes, 3000));
		return scenario;
	}

	[Fact]
	public void FirstLaunchPlaysTheTutorialMatchAndItsCongratulationsLeadToTheMenu()
	{
		ScenarioLogic scenario = StartTutorialMatch();
		Assert.Equal("shoot_first_shot-2", TutorialManager.Instance.pActiveTutorialName);
		Assert.False(TutorialManager.Instance.IsTutorialComplete("Congrats"));

		// A miss takes the same shot again; each of the three shots scored leads to the next lesson.
		Swipe(scenario, Wide);
		Assert.True(EngineLoop.RunUntil(() => scenario.AcceptingSwipes, 3000));
		Assert.Equal(0, StageManager.matchStateData.currentScenario);
		foreach (string lesson in new[] { "shoot_second_shot", "curve_intruction-2" })
		{
			Swipe(scenario, TopCorner);
			Assert.True(EngineLoop.RunUntil(() => scenario.AcceptingSwipes, 3000));
			Assert.Equal(lesson, TutorialManager.Instance.pActiveTutorialName);
		}
		Swipe(scenario, TopCorner);
		Assert.True(EngineLoop.RunUntil(() => Host.Boot.MenuShown, 3000));
		Assert.True(TutorialManager.Instance.IsTutorialComplete("Congrats"));

		// The new player's first career match, from the map's first level to its results.
		scenario = PlayFirstMatch();
		Swipe(scenario, TopCorner);
		Assert.True(NextShotOr(scenario, () => false));
		Swipe(scenario, TopCorner);
		Assert.True(NextShotOr(scenario, () => false));
		Swipe(scenario, Wide);
		Assert.True(EngineLoop.RunUntil(() => State == States.PostMatch, 600));
		Assert.Equal(90, (int)GSLocalServer.Requests.FindLast(r => r.GetString("eventKey") == "singlePlayerMatchResults").GetInt("score"));
	}

	[Fact]
	public void AGoalInTheCornerIsReplayedInSlowMotion()
	{
		ScenarioLogic scenario = StartTutorialMatch();
		TalmeVia.GamePlay.RecapCapture.GoalRecap recap = Find<TalmeVia.GamePlay.RecapCapture.GoalRecap>();
		System.Collections.Generic.List<Vector3> flight = new System.Collections.Generic.List<Vector3>(), replay = new System.Collections.Generic.List<Vector3>();
		Drag(scenario.ball.position, TopCorner);
		Assert.True(EngineLoop.RunUntil(() => { flight.Add(scenario.player.ballRigidbody.position); return recap._Ball.gameObject.activeSelf; }, 400));
		Assert.True(Goal.goal);
		// The replay starts where the ball came within reach of the goal line, the slow-motion camera circling it from
		// the rig nearest to where it went in; it then goes through each point of the flight on from there, slower.
		TalmeVia.GamePlay.Transition.TurnbasedTransition transition = Find<TalmeVia.GamePlay.Transition.TurnbasedTransition>();
		Assert.True(transition._SlowMotionCamera.gameObject.activeInHierarchy);
		Vector3 start = recap._Ball.transform.position;
		Assert.InRange(start.z, -0.5f, 0.5f);
		EngineLoop.RunUntil(() => { replay.Add(recap._Ball.transform.position); return false; }, 30);
		Assert.True(recap._Ball.gameObject.activeSelf);
		Vector3 end = recap._Ball.transform.position;
		Assert.True(end.z > start.z + 1f);
		foreach (Vector3 point in flight.FindAll(p => p.z >= start.z && p.z <= end.z))
			Assert.Contains(replay, r => Vector3.Distance(r, point) < 0.05f);
	}

	/// <summary>The map's tournament button: the pre-match fetches a blitz, ten scenarios of a stage pack.</summary>
	static BlitzPreMatchLogic EnterBlitz()
	{
		GuiSingleton<UiMainMenu>.Instance.OnModeSelect("Career Map");
		Assert.True(EngineLoop.RunUntil(() => State == States.CareerMap, 60));
		Click(Find<CareerMapHUD>()._ClashBtn.gameObject);
		Assert.True(EngineLoop.RunUntil(() => State == States.BlitzPreMatch, 300));
		Assert.Equal(10, StageManager.Instance.blitzData.randomBlitz.randomScenarios.Count);
		return Find<BlitzPreMatchLogic>();
	}

	[Fact]
	public void ABlitzIsPlayedUntilItsTimeIsUpScoredAndLockedUntilItsReplayTime()
	{
		Start();
		BlitzPreMatchLogic preMatch = EnterBlitz();
		Assert.True(preMatch._PlayBtn.gameObject.activeInHierarchy);
		Click(preMatch._PlayBtn.gameObject);
		ScenarioLogic scenario = Find<ScenarioLogic>();
		Assert.True(EngineLoop.RunUntil(() => scenario.AcceptingSwipes, 3000));
		Assert.Equal(States.Blitz, State);
		Assert.False(preMatch._PlayBtn.gameObject.activeInHierarchy);
		Assert.NotNull(Singleton<GuiManager>.Instance._StatePanels.GetComponentInChildren<ShotFeedbackPanel>());

		// Its 120 seconds run from the first kick; the scenarios start again after the tenth. The time may run out while
		// the last ball flies, which then ends in neither a goal nor a miss.
		int kicks = 0;
		while (State == States.Blitz)
		{
			Drag(scenario.ball.position, TopCorner);
			Assert.True(EngineLoop.RunUntil(() => Goal.goal || Goal.miss || State != States.Blitz, 300));
			kicks++;
			Assert.True(NextShotOr(scenario, () => State != States.Blitz));
		}
		Assert.InRange(kicks, 11, 25);
		Assert.Equal(States.BlitzPreMatch, State);
		// The score submitted: its goals' points.
		Assert.True(StageManager.Instance.postBlitzUserData[0].score > 0);

		// The next blitz is four hours after the first kick: until then Play starts none.
		DateTime next = DateTime.Parse((string)UserData.GetData(BlitzPreMatchLogic.mNextPlayTimeKey));
		Assert.InRange((next - SelneRa.ServerTime.pCurrentTime).TotalMinutes, 230, 240);
		Assert.False(preMatch.pCanPlay);
		Click(preMatch._PlayBtn.gameObject);
		EngineLoop.Run(3);
		Assert.Equal(States.BlitzPreMatch, State);
	}

	[Fact]
	public void ABlitzWithoutTheLivesItCostsOpensTheLivesPanel()
	{
		string data = TestGame.CopyServerData("blitz");
		try
		{
			string file = System.IO.Path.Combine(data, "DeviceAuthenticationRequest.json");
			System.IO.File.WriteAllText(file, System.IO.File.ReadAllText(file).Replace("\"energyCurrent\": 5", "\"energyCurrent\": 4"));
			Start();
			Click(EnterBlitz()._PlayBtn.gameObject);
			EngineLoop.Run(3);
			Assert.Equal(States.BlitzPreMatch, State);
			LivesRefillPanel lives = Singleton<GuiManager>.Instance._StatePanels.GetComponentInChildren<LivesRefillPanel>();
			Assert.True(lives.isShown);
			Assert.Equal("4", lives._CurrentLivesLabel.text);
		}
		finally
		{
			TestGame.DropServerData(data);
		}
	}

	[Fact]
	public void AFreeKickRunPaysItsTargetsAndStartsItsCooldownAfterWhichTheMapsButtonPlaysAgain()
	{
		string data = TestGame.CopyServerData("freekick");
		try
		{
			Start();
			GuiSingleton<UiMainMenu>.Instance.OnModeSelect("Career Map");
			Assert.True(EngineLoop.RunUntil(() => State == States.CareerMap, 60));
			int crowns = UserData.pPlayer.softCurrency, cash = UserData.pPlayer.hardCurrency;
			CareerMapHUD map = Find<CareerMapHUD>();
			Click(map._FreekKickBtn.gameObject);
			ScenarioLogic scenario = Find<ScenarioLogic>();
			Assert.True(EngineLoop.RunUntil(() => scenario.AcceptingSwipes, 3000));
			Assert.Equal(MatchData.Type.FREEKICK, StageManager.CurrentMatchType);

			// Each of its three kicks has two targets, crowns and cash: the kicks go through the crowns.
			for (int kick = 0; kick < 3; kick++)
			{
				Collectibles target = Array.Find(UnityEngine.Object.FindObjectsOfType<Collectibles>(), c => c.pCollectibleType == CollectibleType.GAME_CURRENCY);
				Swipe(scenario, target.transform.position);
				Assert.True(target.pIsCollected);
				Assert.True(NextShotOr(scenario, () => State != States.SinglePlayer));
			}
			// The run over, its rewards are paid and the map shows the cooldown's time left.
			Assert.Equal(States.CareerMap, State);
			Assert.Equal(crowns + 300, UserData.pPlayer.softCurrency);
			Assert.Equal(cash, UserData.pPlayer.hardCurrency);
			EngineLoop.Step();
			Assert.StartsWith("03:59:", map._FreeKickTimer._Label.text);
			Assert.True(map._FreeKickTimer.gameObject.activeSelf);
			// Meanwhile the map's button is disabled: a tap starts no run.
			Click(map._FreekKickBtn.gameObject);
			EngineLoop.Run(120);
			Assert.Equal(States.CareerMap, State);

			// Four hours on (the server's time, asked again when the game comes back from the background), the cooldown
			// is over and the map's button plays a run again, which starts the next cooldown.
			TestGame.Answer(data, "getServerTime", "{\"scriptData\": {\"serverTime\": " + (SelneRa.ServerTime.pEpochTime + 4 * 3600) + "}}");
			EngineLoop.SetFocus(false);
			EngineLoop.SetFocus(true);
			EngineLoop.Run(3);
			Assert.False(map._FreeKickTimer.gameObject.activeSelf);
			Click(map._FreekKickBtn.gameObject);
			Assert.True(EngineLoop.RunUntil(() => scenario.AcceptingSwipes, 3000));
			for (int kick = 0; kick < 3; kick++)
			{
				Swipe(scenario, Wide);
				Assert.True(NextShotOr(scenario, () => State != States.SinglePlayer));
			}
			Assert.Equal(States.CareerMap, State);
			EngineLoop.Step();
			Assert.True(map._FreeKickTimer.gameObject.activeSelf);
			Assert.StartsWith("03:59:", map._FreeKickTimer._Label.text);
			Assert.False(map._FreeKickHighlight.gameObject.activeSelf);
		}
		finally
		{
			TestGame.DropServerData(data);
		}
	}
}
