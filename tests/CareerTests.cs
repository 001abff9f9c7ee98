using System;
using BRADADEX.WebService;
using GameSparks.Core;
using UnityEngine;
using Xunit;

/// <summary>Career jobs from the start: the map, a match played with swipes on the input
/// stand-in, won to the results and the next match, lost to the fail panel, paused and given up.</summary>
public class CareerTests : IDisposable
{
	public CareerTests()
	{
		Start();
	}

	/// <summary>The game started afresh on a returning device.</summary>
	static void Start()
	{
		TestGame.Reset();
		TestGame.ClearStaticEvents();
		TestGame.ClearUserData();
		// The map's music starts once per run of the game, and a settings panel left open blocks the swipes: each test
		// starts the game anew.
		CareerMapAudioManager._FadeBGStarted = false;
		BRADADEX.UI.SettingsPanel.isBlockingInput = false;
		PlayerPrefs.SetString(TutorialManager.COMPLETED_TUTORIALS_KEY, new[] { "Congrats", "Tutorial_Explore" }.ToJson());
		PlayerPrefs.Save();
		Assert.True(Host.Boot.Run(3000));
	}

	public void Dispose()
	{
		EngineLoop.Reset();
	}

	internal static string State { get { return BullyFSM.pInstance.current.name; } }

	internal static T Find<T>() where T : UnityEngine.Object
	{
		return (T)Resources.FindObjectsOfTypeAll(typeof(T))[0];
	}

	/// <summary>A tap on a button: a switched-off collider (a disabled button's) takes no touch.</summary>
	internal static void Click(GameObject button)
	{
		Collider collider = button.GetComponent<Collider>();
		if (collider != null && !collider.enabled)
			return;
		UIEventListener listener = UIEventListener.Get(button);
		if (listener.onClickBegin != null)
			listener.onClickBegin(button);
		if (listener.onClick != null)
			listener.onClick(button);
	}

	/// <summary>Career Map from the menu, the first level's slot, Play on its pre-level panel: the match is ready for a
	/// swipe.</summary>
	internal static ScenarioLogic PlayFirstMatch()
	{
		GuiSingleton<UiMainMenu>.Instance.OnModeSelect("Career Map");
		Assert.True(EngineLoop.RunUntil(() => State == States.CareerMap, 60));
		CareerMap.MapSlots[0].SendMessage("OnClick");
		EngineLoop.Run(3);
		PreLevelPanel preLevel = GameObject.Find("[UI]/Anchor/StatePanels").GetComponentInChildren<PreLevelPanel>();
		Assert.True(preLevel.isShown);
		Assert.Equal("1", preLevel._LevelLabel.text);
		preLevel.OnClickPlay();
		ScenarioLogic scenario = Find<ScenarioLogic>();
		Assert.True(EngineLoop.RunUntil(() => scenario.AcceptingSwipes, 1200));
		return scenario;
	}

	/// <summary>A swipe as a finger makes it: pressed on the ball's screen point, dragged up to the point of the goal
	/// line aimed at, released; then the ball's flight until the goal or the miss.</summary>
	internal static void Swipe(ScenarioLogic scenario, Vector3 aim)
	{
		Drag(scenario.ball.position, aim);
		Assert.True(EngineLoop.RunUntil(() => Goal.goal || Goal.miss, 300));
	}

	/// <summary>A finger pressed on the screen point of one world point, dragged to another's and released.</summary>
	internal static void Drag(Vector3 fromWorld, Vector3 toWorld)
	{
		Camera camera = Camera.main;
		Vector3 from = camera.WorldToScreenPoint(fromWorld), to = camera.WorldToScreenPoint(toWorld);
		Input.mousePosition = from;
		Input.SetMouseButton(0, true);
		Input.SetTouches(new Touch { position = from, phase = TouchPhase.Began });
		EngineLoop.Step();
		for (int i = 1; i <= 10; i++)
		{
			Input.SetTouches(new Touch { position = Vector3.Lerp(from, to, i / 10f), phase = TouchPhase.Moved });
			EngineLoop.Step();
		}
		Input.SetTouches();
		Input.SetMouseButton(0, false);
	}

	internal static readonly Vector3 TopCorner = new Vector3(2.6f, 1.9f, 0f), Wide = new Vector3(6f, 1f, 0f);

	internal static bool NextShotOr(ScenarioLogic scenario, Func<bool> other)
	{
		return EngineLoop.RunUntil(() => scenario.AcceptingSwipes || other(), 4000);
	}

	[Fact]
	public void CareerMapShowsItsStagesAndTheLivesButtonOpensTheBuyLivesPanel()
	{
		string log = MenuTests.Log(() =>
		{
			GuiSingleton<UiMainMenu>.Instance.OnModeSelect("Career Map");
			Assert.True(EngineLoop.RunUntil(() => State == States.CareerMap, 60));
			EngineLoop.Run(120);
		});
		Assert.DoesNotContain("Exception:", log);

		// A slot per level of the four stage packs, on its stage; only the first is open to a new player.
		Assert.Equal(8, CareerMap.MapSlots.Count);
		Assert.Equal("CityPlayground", CareerMap.MapSlots[2].GetComponentInParent<CareerStage>().name);
		Assert.True(CareerMap.IsLevelUnlocked(0));
		Assert.False(CareerMap.IsLevelUnlocked(1));
		Assert.True(GuiSingleton<UICareerHud>.Instance.isShown);

		Find<CareerMapHUD>().OnClickLives();
		EngineLoop.Run(2);
		LivesRefillPanel lives = Singleton<GuiManager>.Instance._StatePanels.GetComponentInChildren<LivesRefillPanel>();
		Assert.True(lives.isShown);
		Assert.Equal("5", lives._CurrentLivesLabel.text);
	}

	[Fact]
	public void CareerMatchWonWithSwipesGoesToTheResultsAndOnToTheNextMatch()
	{
		int crowns = UserData.pPlayer.softCurrency, cash = UserData.pPlayer.hardCurrency;
		ScenarioLogic scenario = PlayFirstMatch();
		// The match start spends the energy the server's reply leaves.
		Assert.Equal(4, EnergyManager.GetInstance().EnergyCount);

		// A top corner scores its zone's 30 points; the second goal counts double with the combo.
		Swipe(scenario, TopCorner);
		Assert.True(Goal.goal);
		Hud hud = Find<Hud>();
		Assert.Equal("0030", hud._ScoreLabel.text);
		Assert.True(NextShotOr(scenario, () => false));
		Swipe(scenario, TopCorner);
		Assert.Equal("0090", hud._ScoreLabel.text);

		// Two goals meet the round's objective: the kicks left turn into the bonus shot, which goes wide.
		Assert.True(NextShotOr(scenario, () => false));
		PostMatchPanel results = Find<PostMatchPanel>();
		string log = MenuTests.Log(() =>
		{
			Swipe(scenario, Wide);
			Assert.True(Goal.miss);
			Assert.True(EngineLoop.RunUntil(() => State == States.PostMatch, 600));
			Assert.True(EngineLoop.RunUntil(() => results.isShown, 300));
			EngineLoop.Run(30);
		});
		Assert.DoesNotContain("Exception:", log);
		Assert.Equal(90, (int)GSLocalServer.Requests.FindLast(r => r.GetString("eventKey") == "singlePlayerMatchResults").GetInt("score"));
		// Won (first ball) and 90 reaches the stage's share of the top score (second ball), not all of it.
		MatchInfo record = UserData.pInstance.pCareerProgress.Find(m => m.index == 0);
		Assert.Equal(new[] { true, true, false }, record.matchBalls);
		// The level's first win pays its rewards, listed on the results.
		Assert.True(results.rewardsList.gameObject.activeSelf);
		Assert.Equal(new[] { "100", "2" }, Array.ConvertAll(results.rewardsList.GetComponentsInChildren<ItemListSlot>(), s => s._Widget._Label.text));
		Assert.Equal(crowns + 100, UserData.pPlayer.softCurrency);
		Assert.Equal(cash + 2, UserData.pPlayer.hardCurrency);

		Click(results.nextMatchButton.gameObject);
		Assert.Equal(States.CareerMap, State);
		EngineLoop.Run(3);
		CareerMap.MapSlots[1].SendMessage("OnClick");
		EngineLoop.Run(3);
		PreLevelPanel next = Assert.Single(Singleton<GuiManager>.Instance._StatePanels.GetComponentsInChildren<PreLevelPanel>(), p => p.isShown);
		Assert.Equal("2", next._LevelLabel.text);

		// The second match's first kick has a bullet-time approach: the run-up slows down as it nears the ball (half way
		// between the easy and the hard rate), and the ball is the player's once the approach is over.
		next.OnClickPlay();
		float slowest = 1f;
		Assert.True(EngineLoop.RunUntil(() =>
		{
			if (scenario.player.AnimSpeed > 0f)
				slowest = Mathf.Min(slowest, scenario.player.AnimSpeed);
			return scenario.AcceptingSwipes;
		}, 1200));
		Assert.InRange(slowest, 0.4f, 0.6f);

		// Its one round is against a 45 s clock that the first kick starts: missed kicks until the time is up fail it.
		PostMatchFailPanel fail = Find<PostMatchFailPanel>();
		int kicks = 0;
		for (; kicks < 40 && !fail.isShown; kicks++)
		{
			Swipe(scenario, Wide);
			Assert.True(NextShotOr(scenario, () => fail.isShown));
		}
		Assert.True(fail.isShown);
		Assert.True(QuestTimer.pIsFinished);
		Assert.InRange(kicks, 5, 39);
	}

	[Fact]
	public void CareerMatchFailedWhenTheKicksRunOutLeavesToTheMap()
	{
		ScenarioLogic scenario = PlayFirstMatch();
		PostMatchFailPanel fail = Find<PostMatchFailPanel>();
		LifeCountPanel lives = Find<Hud>().lifeCountPanel;
		for (int kick = 0; kick < 5; kick++)
		{
			Swipe(scenario, Wide);
			Assert.True(NextShotOr(scenario, () => fail.isShown));
			if (kick == 0)
				AssertLifeLost(lives, 1);
		}
		Assert.True(fail.isShown);
		Assert.Equal(0, StageManager.matchStateData.goals);
		Assert.Empty(UserData.pInstance.pCareerProgress);

		Click(fail.mCloseBtn.gameObject);
		Assert.Equal(States.CareerMap, State);
	}

	[Fact]
	public void PausedMatchResumesOrIsGivenUpAndTriedAgainFromRoundZero()
	{
		ScenarioLogic scenario = PlayFirstMatch();
		Hud hud = Find<Hud>();
		PauseMenu pause = Find<PauseMenu>();
		UIButton pauseButton = hud._PauseBtn.GetComponent<UIButton>();

		pauseButton.OnClick();
		EngineLoop.Step();
		Assert.True(pause.isShown);
		Assert.Equal(0f, Time.timeScale);
		Click(pause._ContinueBtn.gameObject);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(scenario.AcceptingSwipes);
		Swipe(scenario, TopCorner);
		Assert.Equal("0030", hud._ScoreLabel.text);
		Assert.True(NextShotOr(scenario, () => false));

		pauseButton.OnClick();
		EngineLoop.Step();
		Click(pause._GiveUpBtn.gameObject);
		Assert.Equal("gaveup", QuestManager.Instance.GetRoundData()._FailReason);
		PostMatchFailPanel fail = Find<PostMatchFailPanel>();
		Assert.True(EngineLoop.RunUntil(() => fail.isShown, 120));

		Click(fail.mTryAgainBtn.gameObject);
		Assert.True(EngineLoop.RunUntil(() => scenario.AcceptingSwipes, 1200));
		Assert.Equal(States.SinglePlayer, State);
		Assert.Equal(0, StageManager.pCurrentRound);
		Assert.Equal(0, StageManager.matchStateData.currentScenario);
		Assert.Equal("0000", hud._ScoreLabel.text);
		// The match tried again keeps its own misses on the lives panel.
		Assert.False(hud.lifeCountPanel._isOpen);
		Swipe(scenario, Wide);
		Assert.True(NextShotOr(scenario, () => fail.isShown));
		AssertLifeLost(hud.lifeCountPanel, 1);
	}

	[Fact]
	public void AtNoLivesTheLabelsReadZeroTryAgainOpensTheLivesPanelAndTheFullRefillFillsThemForItsCost()
	{
		// The server's match start leaves no lives.
		string data = TestGame.CopyServerData("lives");
		try
		{
			TestGame.Answer(data, "singlePlayerMatchStart", "{\"@class\": \".LogEventResponse\", \"scriptData\": { \"matchId\": \"sp-match-1\", \"energyCurrent\": 0, \"energyMax\": 5 }}");
			PostMatchFailPanel fail = Find<PostMatchFailPanel>();
			LivesRefillPanel lives = MissFirstMatchAndTryAgain(fail);
			Assert.Equal("0", lives._CurrentLivesLabel.text);
			lives.OnCloseButtonClick();
			Click(fail.mCloseBtn.gameObject);
			Assert.Equal(States.CareerMap, State);
			CareerMapHUD map = Find<CareerMapHUD>();
			Assert.Equal("0/5", map._LivesText.text);
			// The menu's top bar, hidden during the match, reads them too.
			Find<UICareerHud>().OnClickBack();
			Assert.True(EngineLoop.RunUntil(() => Host.Boot.MenuShown, 300));
			Assert.Equal("0/5", GuiSingleton<UiTopBar>.Instance._LabelEnergy.text);
			GuiSingleton<UiMainMenu>.Instance.OnModeSelect("Career Map");
			Assert.True(EngineLoop.RunUntil(() => State == States.CareerMap, 60));

			// The full refill costs the catalogue's refill and fills the lives.
			map.OnClickLives();
			EngineLoop.Run(3);
			lives = Singleton<GuiManager>.Instance._StatePanels.GetComponentInChildren<LivesRefillPanel>();
			Assert.Equal("5", lives._FullLivesCostLabel.text);
			int cash = UserData.pPlayer.hardCurrency;
			lives.OnRefillFullLiveClick();
			Assert.Equal(cash - 5, UserData.pPlayer.hardCurrency);
			Assert.Equal(5, EnergyManager.GetInstance().EnergyCount);
			Assert.Equal("5/5", map._LivesText.text);
		}
		finally
		{
			TestGame.DropServerData(data);
		}
	}

	[Fact]
	public void TheFullRefillWithoutItsCostIsRefusedAndOpensTheCurrencyStore()
	{
		// A player with 3 cash, less than the refill's 5.
		string data = TestGame.CopyServerData("refill");
		try
		{
			TestGame.Answer(data, "DeviceAuthenticationRequest", System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "GameSparks", "data", "DeviceAuthenticationRequest.json")).Replace("\"hardCurrency\": 20", "\"hardCurrency\": 3"));
			TestGame.Answer(data, "singlePlayerMatchStart", "{\"@class\": \".LogEventResponse\", \"scriptData\": { \"matchId\": \"sp-match-1\", \"energyCurrent\": 0, \"energyMax\": 5 }}");
			Start();
			PostMatchFailPanel fail = Find<PostMatchFailPanel>();
			LivesRefillPanel lives = MissFirstMatchAndTryAgain(fail);

			lives.OnRefillFullLiveClick();
			Assert.True(EngineLoop.RunUntil(() => PurchaseManager.Instance._PurchasePanel != null && PurchaseManager.Instance._PurchasePanel.isShown, 300));
			Assert.Equal(3, UserData.pPlayer.hardCurrency);
			Assert.Equal(0, EnergyManager.GetInstance().EnergyCount);
		}
		finally
		{
			TestGame.DropServerData(data);
		}
	}

	/// <summary>The first match's five kicks missed, then "Try again" on its fail panel: the lives panel shows.</summary>
	static LivesRefillPanel MissFirstMatchAndTryAgain(PostMatchFailPanel fail)
	{
		ScenarioLogic scenario = PlayFirstMatch();
		for (int kick = 0; kick < 5; kick++)
		{
			Swipe(scenario, Wide);
			Assert.True(NextShotOr(scenario, () => fail.isShown));
		}
		Click(fail.mTryAgainBtn.gameObject);
		EngineLoop.Run(3);
		LivesRefillPanel lives = Singleton<GuiManager>.Instance._StatePanels.GetComponentInChildren<LivesRefillPanel>();
		Assert.True(lives.isShown);
		return lives;
	}

	/// <summary>The lives panel is on screen, slid in, with the icon of life 'lost' fading out and the next one whole.</summary>
	static void AssertLifeLost(LifeCountPanel lives, int lost)
	{
		Assert.True(lives.gameObject.activeInHierarchy);
		Assert.True(lives._isOpen);
		EngineLoop.RunUntil(() => lives.lifeAnimations[lost - 1].tweenFactor == 1f, 120);
		Assert.Equal(1f, lives.lifeAnimations[lost - 1].tweenFactor);
		Assert.Equal(0f, lives.lifeAnimations[lost].tweenFactor);
	}
}
