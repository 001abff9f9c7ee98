using System;
using System.Collections.Generic;
using System.Reflection;
using GameSparks.Core;
using Host;
using UnityEngine;
using Xunit;

/// <summary>Career, kick, tutorial and match-mode jobs (J9, J11-J16, J55, J56) through the game's own classes.</summary>
public class CareerTests : IDisposable
{
	public CareerTests()
	{
		TestGame.Reset();
		TutorialManager._TutorialsComplete = false;
		TestGame.ClearUserData();
	}

	public void Dispose()
	{
		EngineLoop.Reset();
	}

	[Fact]
	public void KickFlightPredictedByTrajectorySimulatorLandsWhereKickHandlerTakesIt()
	{
		SceneWiring.Create<PowerupManager>("PowerupManager");
		KickHandler kicker = SceneWiring.Create<KickHandler>("KickRig");
		GameObject ballObject = new GameObject("Ball");
		Rigidbody ball = ballObject.AddComponent<Rigidbody>();
		ballObject.AddComponent<SphereCollider>();
		ballObject.AddComponent<CollisionAnnouncer>();
		MeshRenderer mesh = new GameObject("BallMesh").AddComponent<MeshRenderer>();
		mesh.transform.SetParent(ballObject.transform, false);
		Vector3 start = new Vector3(-4f, 0.11f, -22f);
		ballObject.transform.position = start;
		Transform player = new GameObject("Player").transform;
		player.position = start + new Vector3(0f, 0f, -1f);

		kicker.Initialize(ball, player, start, false, false, Vector3.zero, mesh);
		Vector3 target = new Vector3(1.5f, 1.2f, 0f);
		kicker.pKickData = new KickData { isValid = true, worldTarget = target };
		Vector3 impulse = kicker.pKickImpulse;
		kicker.UpdateKickImpulse(impulse);
		kicker.pCurrentCurlData = new Vector2(0.3f, 0f);

		TrajectorySimulator simulator = SceneWiring.Create<TrajectorySimulator>("Trajectory");
		float dist = Vector3.Distance(start, target);
		Vector3 curl = Vector3.up * Mathf.Min(Mathf.Abs(kicker.pCurrentCurlData.x), kicker.curlMaxForceX);
		Vector3 predicted = simulator.GetPredictedEndPoint(dist, impulse.magnitude, kicker.curlRampDownDuration, curl, impulse, start, target);
		Vector3 straight = simulator.GetPredictedEndPoint(dist, impulse.magnitude, kicker.curlRampDownDuration, Vector3.zero, impulse, start, target);

		kicker.ApplyKickImpact();
		Assert.Equal(impulse, ball.velocity);

		// KickHandler.FixedUpdate curls the velocity; the engine's physics step (gravity, then position) moves the
		// ball. It lands where it crosses the upright plane through the target, square to the line of the shot.
		Vector3 flat = target - start;
		flat.y = 0f;
		Plane landing = new Plane(-flat.normalized, target);
		Vector3 landed = Vector3.zero;
		for (int i = 0; i < 300 && landed == Vector3.zero; i++)
		{
			Vector3 before = ball.position;
			EngineLoop.Step(Time.fixedDeltaTime);
			float a = landing.GetDistanceToPoint(before), b = landing.GetDistanceToPoint(ball.position);
			if (a > 0f && b <= 0f)
				landed = Vector3.Lerp(before, ball.position, a / (a - b));
		}

		Assert.True(Vector3.Distance(predicted, landed) < 0.01f, "predicted " + predicted + ", flew to " + landed);
		// Without curl the ballistic impulse reaches the target; the curl bends the ball sideways.
		Assert.True(Vector3.Distance(straight, target) < 0.15f, "straight shot ends at " + straight);
		Assert.True(Mathf.Abs(landed.x - target.x) > 0.5f);
	}

	[Fact]
	public void TutorialStartedFinishedAndRememberedAfterPlayerPrefsReload()
	{
		TutorialManager manager = SceneWiring.Create<TutorialManager>("TutorialManager");
		GameObject overlay = new GameObject("SwipeHand");
		overlay.SetActive(false);
		manager._Tutorials.Add(new Tutorial { name = "TutorialSwipe_Saga", overlay = overlay, nextTutorialName = "TutorialBend", blocksInput = true });
		manager._Tutorials.Add(new Tutorial { name = "TutorialBend", time = 1f });
		string started = null, finished = null;
		manager.OnTutorialStarted += t => started = t.name;
		manager.OnTutorialFinsihed += t => finished = t.name;

		manager.StartTutorial("TutorialSwipe_Saga");
		Assert.Equal("TutorialSwipe_Saga", started);
		Assert.True(overlay.activeSelf);
		Assert.True(manager.IsBlockingInput);

		manager.DelayedFinishActiveTutorial();
		Assert.Equal("TutorialSwipe_Saga", manager.pActiveTutorialName);
		EngineLoop.Step();
		Assert.Equal("TutorialSwipe_Saga", finished);
		Assert.False(overlay.activeSelf);
		// The finished step leads on to the next one, which ends by itself after its time.
		Assert.Equal("TutorialBend", manager.pActiveTutorialName);
		EngineLoop.Run(70);
		Assert.Equal("TutorialBend", finished);
		Assert.False(manager.IsTutorialActive);

		// A new session: objects gone, PlayerPrefs read again from its file.
		EngineLoop.Reset();
		TutorialManager reloaded = SceneWiring.Create<TutorialManager>("TutorialManager");
		reloaded._Tutorials.Add(new Tutorial { name = "TutorialSwipe_Saga" });
		reloaded._Tutorials.Add(new Tutorial { name = "TutorialRetake" });
		Assert.True(reloaded.IsTutorialComplete("TutorialSwipe_Saga"));
		Assert.True(reloaded.IsTutorialComplete("TutorialBend"));
		Assert.False(reloaded.IsTutorialComplete("TutorialRetake"));
		reloaded.StartTutorial("TutorialSwipe_Saga");
		Assert.False(reloaded.IsTutorialActive);
		reloaded.StartTutorial("TutorialRetake");
		Assert.Equal("TutorialRetake", reloaded.pActiveTutorialName);
	}

	/// <summary>The main scene's FSM with the states named, as Boot builds it; _InitialState is the first.</summary>
	static BullyFSM CreateFsm(string inInitial, params (string, Type)[] inStates)
	{
		GameObject root = new GameObject("FSM");
		root.SetActive(false);
		BullyFSM fsm = root.AddComponent<BullyFSM>();
		fsm._InitialState = inInitial;
		foreach ((string name, Type type) in inStates)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(root.transform, false);
			SceneWiring.Wire(go.AddComponent(type), 1);
		}
		root.SetActive(true);
		return fsm;
	}

	[Fact]
	public void CareerMapStateReachedOnceTheStagePacksLoad()
	{
		SceneWiring.Create<QuestManager>("QuestManager");
		SceneWiring.Create<TutorialManager>("TutorialManager");
		StageManager stages = SceneWiring.Create<StageManager>("StageManager");
		SceneWiring.Create<Data>("Data");
		SceneWiring.Create<PlayerIOManager>("PlayerIOManager");
		UiMainMenu menu = SceneWiring.Create<UiMainMenu>("UiMainMenu");
		BullyFSM fsm = CreateFsm(States.MainMenu, (States.MainMenu, typeof(MainMenuLogic)), (States.CareerMap, typeof(CareerMapLogic)));
		EngineLoop.Run(3);

		menu.OnModeSelect("Career Map");
		Assert.True(EngineLoop.RunUntil(() => fsm.current != null && fsm.current.name == "Career Map", 30));

		// The four stage packs (src/Resources/stage1..4) load as bundles, sorted by id; their quests are ready.
		Assert.Equal(4, stages.mMatches.Count);
		Assert.Equal(8, QuestManager.Instance.GetTotalQuestMatches());
		Assert.True(QuestManager.Instance.pIsQuestDataReady);
		Assert.Equal("City Playground", stages.Database.GetDisaplayName(Stage.CityPlayground));
	}

	/// <summary>Career match 1 of stage 1 (one round: 5 kicks, 2 goals to make) set up as MatchLogic.LoadStage does. The
	/// stage art is not there (MatchLogic never reaches OnStageReady): kicks are passed on as ScenarioLogic and MatchLogic
	/// pass a goal or miss.</summary>
	static ScoringSystem StartCareerMatch()
	{
		TestGame.Login();
		SceneWiring.Create<Data>("Data");
		SceneWiring.Create<QuestManager>("QuestManager");
		SceneWiring.Create<TutorialManager>("TutorialManager");
		StageManager stages = SceneWiring.Create<StageManager>("StageManager");
		bool loaded = false;
		stages.LoadStage(ok => loaded = ok);
		ScoringSystem.LoadScoreSetup();
		Assert.True(EngineLoop.RunUntil(() => loaded && ScoringSystem.pScoreSetup != null, 10));

		StageManager.CurrentMatchType = MatchData.Type.Career;
		StageManager.currentMatch = 0;
		StageManager.pCurrentRound = 0;
		StageManager.matchStateData = new MatchStateData(StageManager.currentMatch, MatchData.Type.Career);
		QuestManager.Instance.UpdateCurrentQuestList();
		ScoringSystem scoring = new ScoringSystem();
		scoring.Init();
		return scoring;
	}

	static void Click(CGWidget inButton)
	{
		UIEventListener.Get(inButton.gameObject).onClick(inButton.gameObject);
	}

	static void Kick(ScoringSystem inScoring, int inZone)
	{
		if (inZone > 0)
		{
			inScoring.OnGoal(inZone);
			StageManager.matchStateData.GoalKickResult(inScoring.pCurrentMultiplier, Vector2.zero, inZone, 0);
		}
		else
		{
			inScoring.OnMiss();
			StageManager.matchStateData.MissedKickResult();
		}
		StageManager.matchStateData.currentScenario++;
	}

	[Fact]
	public void CareerRoundWonScoresWithComboAndEarnsStars()
	{
		ScoringSystem scoring = StartCareerMatch();
		Assert.True(QuestManager.Instance.IsKickQuest());
		Assert.Equal(2, QuestManager.Instance.GetGoalsToMake());
		Assert.Equal(5, StageManager.matchStateData.ScenariosPerMatch);

		Kick(scoring, 3);   // 30 x1
		Assert.False(QuestManager.Instance.IsRoundComplete());
		Kick(scoring, 3);   // 30 x2: the combo filled by the first goal
		Kick(scoring, 0);   // miss: the combo drops one step
		Kick(scoring, 1);   // 10 x2
		Assert.True(QuestManager.Instance.IsRoundComplete());
		Assert.False(QuestManager.Instance.CanStartNextRound());
		Assert.Equal(110, QuestManager.Instance.GetScore());
		Assert.Equal(110, StageManager.matchStateData.matchScoreRecord.Score);
		Assert.Equal(3, StageManager.matchStateData.goals);

		byte[] stars = null;
		bool done = false;
		OfflineServerCalculations.MatchFinish((balls, ok) => { stars = balls; done = ok; }, StageManager.matchStateData.matchScoreRecord);
		Assert.True(done);
		Assert.True(QuestManager.Instance.GetCurrentQuestStatus());
		// Won, and 110 reaches 60 % of the best score (5 kicks x 30 = 150) but not all of it.
		Assert.Equal(new byte[] { 1, 1, 0 }, stars);
		// The player's career progress keeps the match's balls and best score.
		MatchInfo record = UserData.pInstance.pCareerProgress.Find(m => m.index == 0);
		Assert.Equal(new[] { true, true, false }, record.matchBalls);
		Assert.Equal(110u, record.highScore);
	}

	[Fact]
	public void CareerRoundLostWhenTheKicksRunOutShortOfGoals()
	{
		ScoringSystem scoring = StartCareerMatch();
		Kick(scoring, 2);
		for (int i = 0; i < 4; i++)
			Kick(scoring, 0);

		Assert.False(QuestManager.Instance.IsRoundComplete());
		Assert.Equal(4, StageManager.matchStateData.misses);
		Assert.Equal(20, QuestManager.Instance.GetTotalScenarioScore());
		byte[] stars = null;
		OfflineServerCalculations.MatchFinish((balls, ok) => stars = balls, StageManager.matchStateData.matchScoreRecord);
		Assert.False(QuestManager.Instance.GetCurrentQuestStatus());
		Assert.Equal(new byte[] { 0, 0, 0 }, stars);
		Assert.DoesNotContain(UserData.pInstance.pCareerProgress, m => m.index == 0);
	}

	[Fact]
	public void PauseMenuPausesAndGivingUpFailsTheRound()
	{
		StartCareerMatch();
		TestGame.Gui(2, false);
		SceneWiring.Create<PauseManager>("PauseManager");
		PauseMenu menu = SceneWiring.Create<PauseMenu>("PauseMenu");
		menu._PlayerLogic = null;
		bool gaveUp = false;
		Action onGivingUp = () => gaveUp = true;
		PauseMenu.OnGivingUp += onGivingUp;
		try
		{
			menu.Show(false);
			EngineLoop.Step();
			Assert.Equal(0f, Time.timeScale);

			Click(menu._GiveUpBtn);
			Assert.True(gaveUp);
			Assert.Equal("gaveup", QuestManager.Instance.GetRoundData()._FailReason);
			Assert.False(menu.isShown);
			Assert.Equal(1f, Time.timeScale);
		}
		finally
		{
			PauseMenu.OnGivingUp -= onGivingUp;
		}
	}

	/// <summary>J55: booster prices, owned boosters, one bought, one used (its prefab, art, put in as the scene links it).</summary>
	[Fact]
	public void BoostersArePricedFromTheirDataBoughtAndUsedInTheMatch()
	{
		StartCareerMatch();
		TestGame.Gui(2, false);
		SceneWiring.Create<PauseManager>("PauseManager");
		CreateFsm(States.MainMenu, (States.MainMenu, typeof(MainMenuLogic)));
		SceneWiring.Create<PlayerIOManager>("PlayerIOManager");
		GameObject fireBallPrefab = new GameObject("FireBall", typeof(FireBall), typeof(NetworkPowerHandler));
		GameObject holder = new GameObject("PowerupManager");
		holder.SetActive(false);
		PowerupManager powerups = holder.AddComponent<PowerupManager>();
		powerups.powerupPrefabs = new[] { fireBallPrefab };
		SceneWiring.Wire(powerups, 3);
		holder.SetActive(true);
		Assert.True(EngineLoop.RunUntil(() => powerups.IsReady(), 10));

		PowerUpUsageDetail fire = powerups.pPowerUpUsageDetails.Find(d => d._Type == PowerupType.FireBall);
		Assert.Equal(new[] { 5, 10, 20 }, fire._CostDetail.ConvertAll(c => c._Cost));

		// Owned boosters are kept in the user data.
		UserData.AddData(PowerupType.FireBall.ToString(), 2);
		PowerupManager.FetchBoosters();
		Assert.Equal(2, powerups.freePowerUps[PowerupType.FireBall]);

		PowerupType activated = PowerupType.Undefined;
		Action<PowerupType> onActivated = t => activated = t;
		PowerupManager.OnPowerupActivated += onActivated;
		// Nothing can be used before the kick is set up.
		PowerupManager.ActivatePowerup(PowerupType.FireBall, 0, true);
		Assert.Equal(PowerupType.Undefined, activated);

		PowerupManager.Initialize(new GameObject("Ball").transform, null, Vector3.forward);
		// The purchase panel pauses the match; Buy pays and applies the booster.
		powerups.mCurrentPowerUpType = PowerupType.ComboBooster;
		powerups._PurchaseBooster.BuyBooster(fire._CostDetail[0]._CurrencyType, fire._CostDetail[0]._Cost, fire._Description);
		EngineLoop.Step();
		Assert.Equal(0f, Time.timeScale);
		Click(powerups._PurchaseBooster._BuyBtn);
		Assert.Equal(PowerupType.ComboBooster, activated);
		Assert.Contains(PowerupType.ComboBooster, StageManager.matchStateData.matchScoreRecord.powerupsUsed);

		// Used in the match: the fire ball effect goes on the ball.
		PowerupManager.ActivatePowerup(PowerupType.FireBall, 0, true);
		PowerupManager.OnPowerupActivated -= onActivated;
		Assert.Equal(PowerupType.FireBall, activated);
		Assert.Single(PowerupManager.ActivePowerups);
	}

	/// <summary>J15: blitz drawn from a stage pack, replay lock, score on the leaderboard.</summary>
	[Fact]
	public void BlitzIsDrawnFromTheStagePacksLockedUntilItsReplayTimeAndScored()
	{
		ScoringSystem scoring = StartCareerMatch();
		TestGame.Gui(2, false);
		SceneWiring.Create<PlayerIOManager>("PlayerIOManager");
		PlayerIOManager.Instance.SetDatabase();   // as HomeLogic does at login
		BlitzData blitz = null;
		PlayerIOManager.Database.GetBlitzData(data => blitz = data);
		Assert.Equal(10, blitz.randomBlitz.randomScenarios.Count);
		MatchData[] pack = StageManager.Instance.mMatches[blitz.randomBlitz.stage];
		foreach (RandomScenarioData pick in blitz.randomBlitz.randomScenarios)
			Assert.Contains(pack, m => ScenarioData.GetAllScenarios(m).Contains(ScenarioData.GetScenarioData(pick.match, pick.scenario)));

		// Playable unless the stored replay time lies ahead.
		UserData.AddData(BlitzPreMatchLogic.mNextPlayTimeKey, SelneRa.ServerTime.pCurrentTime.AddMinutes(-1).ToString());
		BullyFSM fsm = CreateFsm(States.BlitzPreMatch, (States.BlitzPreMatch, typeof(BlitzPreMatchLogic)), (States.Blitz, typeof(BlitzLogic)));
		EngineLoop.Run(2);
		var preMatch = (BlitzPreMatchLogic)fsm.current;
		Assert.True(preMatch.pCanPlay);
		UserData.AddData(BlitzPreMatchLogic.mNextPlayTimeKey, SelneRa.ServerTime.pCurrentTime.AddMinutes(240).ToString());
		fsm.ChangeState(States.BlitzPreMatch);
		EngineLoop.Run(3);
		Assert.False(preMatch.pCanPlay);

		// A run on the match BlitzLogic builds: each goal adds its share of the bonus.
		MatchData match = ScriptableObject.CreateInstance<MatchData>();
		match.scoreBonus = 100;
		foreach (RandomScenarioData pick in blitz.randomBlitz.randomScenarios)
			match.scenarios.Add(ScenarioData.GetScenarioData(pick.match, pick.scenario));
		StageManager.CurrentMatchType = MatchData.Type.Blitz;
		StageManager.SetBlitzMatchData(match);
		StageManager.matchStateData = new MatchStateData(-1, MatchData.Type.Blitz);
		scoring.Init();
		Kick(scoring, 3);
		Kick(scoring, 3);
		Kick(scoring, 0);
		// 30 + 30 x2 from the shots and 2 goals x 100 x 1.5 / 10 scenarios.
		List<PostBlitzUserData> board = null;
		MatchLogic.SubmitBlitz(StageManager.matchStateData.matchScoreRecord, (ok, list) => board = ok ? list : null);
		Assert.Equal(120, board[0].score);
	}

	/// <summary>J16: free-kick match drawn from the stage's pack, cooldown, hand-over, collectible reward.</summary>
	[Fact]
	public void FreeKickMiniGameStartsOnTheStageAndStartsItsCooldown()
	{
		StartCareerMatch();
		TestGame.Gui(2, false);
		FreeKickManager freeKick = SceneWiring.Create<FreeKickManager>("FreeKickManager");
		// SinglePlayerLogic's match start needs the avatar (Mannequin, art): the state only takes the hand-over.
		BullyFSM fsm = CreateFsm(States.CareerMap, (States.CareerMap, typeof(StateBase)), (States.SinglePlayer, typeof(StateBase)));
		EngineLoop.Step();
		bool? onCooldown = null;
		double secondsLeft = -1;
		freeKick.OnActivateFreeKick += c => onCooldown = c;
		freeKick.onFreeKickTimerUpdate += t => secondsLeft = t;
		StageManager.currentStage = Stage.CityPlayground;

		freeKick.InitializeFreeKick();
		MatchData match = StageManager.GetCustomMatchData();
		Assert.Equal(5, match.scenarios.Count);
		Assert.All(match.scenarios, sc => Assert.Contains(StageManager.Instance.mMatches[(int)Stage.CityPlayground], m => ScenarioData.GetAllScenarios(m).Contains(sc)));
		Assert.Equal(States.SinglePlayer, fsm.current.name);

		Assert.True(onCooldown);
		EngineLoop.Step();
		Assert.InRange(secondsLeft, 14390, 14400);

		StageManager.matchStateData = new MatchStateData(-1, MatchData.Type.FREEKICK);
		freeKick.ItemCollected(new CollectibleData { _Rewards = new List<CollectibleRewards> { new CollectibleRewards { rewardType = ItemListType.CASH, reward = "50" } } });
		Assert.Equal(50, StageManager.matchStateData.itemsReceived[0].quantity);
	}

	/// <summary>The player avatar (art) as AvatarManager.PickPlayerWithGender leaves it.</summary>
	static void PutInPlayerAvatar()
	{
		var avatars = SceneWiring.Create<SelneRa.SoccerHeroes.Gameplay.Avatar.AvatarManager>("AvatarManager");
		GameObject model = new GameObject("Male");
		model.SetActive(false);
		Transform bone = model.transform;
		foreach (string name in "ROOT/Bip001/Bip001_Pelvis/Bip001_Spine".Split('/'))
		{
			Transform child = new GameObject(name).transform;
			child.SetParent(bone, false);
			bone = child;
		}
		PrototypePlayer player = model.AddComponent<PrototypePlayer>();
		SceneWiring.Wire(player, 2);
		model.SetActive(true);
		avatars.GetType().GetField("mCurrentPlayer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(avatars, player);
	}

	/// <summary>J13: won match to Post Match (as HandleExitGame): result sent, panel shown, Next Match to the map.</summary>
	[Fact]
	public void CareerWinReachesPostMatchReportsTheResultAndLeadsToTheNextMatch()
	{
		ScoringSystem scoring = StartCareerMatch();
		TestGame.Gui(2, false);
		// A win animation as the scene names it.
		SceneWiring.Create<PlayerModelAligner>("PlayerModelAligner")._WinAnims = new[] { "Win_Celebration" };
		PutInPlayerAvatar();
		Kick(scoring, 3);
		Kick(scoring, 3);
		OfflineServerCalculations.MatchFinish((balls, ok) => { }, StageManager.matchStateData.matchScoreRecord);
		SceneWiring.Create<PostMatchPanel>("PostMatchPanel");
		BullyFSM fsm = CreateFsm(States.SinglePlayer, (States.SinglePlayer, typeof(StateBase)), (States.PostMatch, typeof(PostMatchLogic)), (States.CareerMap, typeof(StateBase)));
		EngineLoop.Step();
		PostMatchLogic postMatch = fsm.GetComponentInChildren<PostMatchLogic>(true);

		fsm.ChangeState(States.PostMatch);
		EngineLoop.Step();
		GSData result = GSLocalServer.Requests.FindLast(r => r.GetString("eventKey") == "singlePlayerMatchResults");
		Assert.Equal(90, (int)result.GetInt("score"));
		Assert.False(postMatch.postMatchPanel.isShown);
		EngineLoop.Run((int)(postMatch._ShowPanelDelay * 60) + 10);
		Assert.True(postMatch.postMatchPanel.isShown);

		GameObject next = postMatch.postMatchPanel.nextMatchButton.gameObject;
		UIEventListener.Get(next).onClickBegin(next);
		Assert.Equal(States.CareerMap, fsm.current.name);
		Assert.True(CareerMapPanel.pMovePlayer);
	}

	/// <summary>J14: fail panel: Try Again restarts from round zero (PostMatchFailLogic); Close leaves to the map.</summary>
	[Fact]
	public void CareerFailPanelTriesAgainFromRoundZeroOrLeavesToTheMap()
	{
		StartCareerMatch();
		TestGame.Gui(2, false);
		SceneWiring.Create<PlayerIOManager>("PlayerIOManager");
		PostMatchFailPanel panel = SceneWiring.Create<PostMatchFailPanel>("PostMatchFailPanel");
		BullyFSM fsm = CreateFsm(States.CareerMap, (States.SinglePlayer, typeof(StateBase)), (States.PostMatchFail, typeof(PostMatchFailLogic)), (States.CareerMap, typeof(StateBase)));
		EngineLoop.Step();
		StageManager.pCurrentRound = 1;

		panel.Show(true);
		EngineLoop.Run(30);
		Click(panel.mTryAgainBtn);
		Assert.True(EngineLoop.RunUntil(() => fsm.current.name == States.SinglePlayer, 120));
		Assert.False(panel.isShown);
		Assert.Equal(0, StageManager.pCurrentRound);
		Assert.True(StageManager.shouldIntroduceStage);

		panel.Show(true);
		EngineLoop.Run(30);
		Click(panel.mCloseBtn);
		Assert.Equal(States.CareerMap, fsm.current.name);
	}

	/// <summary>J9: tutorial match from ftuebotscenarios; its lessons hold and release the swipes. It then waits on the
	/// defenders' outfit art (Eyewear/Hair report no failed load): no stage loads.</summary>
	[Fact]
	public void FirstTimeTutorialMatchIsPreparedFromTheTutorialScenarios()
	{
		StartCareerMatch();
		TestGame.Gui(2, false);
		SceneWiring.Create<PlayerIOManager>("PlayerIOManager");
		SceneWiring.Create<PowerupManager>("PowerupManager");
		TutorialManager tutorials = TutorialManager.Instance;
		tutorials._Tutorials.Add(new Tutorial { name = "shoot_first_shot" });
		tutorials._Tutorials.Add(new Tutorial { name = "shoot_first_shot-2" });
		MatchData basics = ScriptableObject.CreateInstance<MatchData>();
		basics.type = MatchData.Type.FTUE;
		basics.stage = Stage.FTUE;
		foreach (string name in new[] { "Scenario_Bot1", "Scenario_Bot2", "Scenario_Bot3" })
			SelneRa.ResourceManager.Load("ftuebotscenarios/" + name, (ev, url, obj, user) => basics.scenarios.Add(obj as ScenarioData), SelneRa.ResourceManager.ResourceType.Object);
		Assert.True(EngineLoop.RunUntil(() => basics.scenarios.Count == 3, 10));

		GameObject holder = new GameObject("TutorialMatchManager");
		holder.SetActive(false);
		TutorialMatchManager tutorialMatch = holder.AddComponent<TutorialMatchManager>();
		tutorialMatch._BasicsTutorialData = basics;
		SceneWiring.Wire(tutorialMatch, 4);
		// Defenders' outfit as the scene sets it; the stand-in catalogue has no eyewear.
		ArticleCatalogue articles = LockerRoomLogic.articleCat;
		tutorialMatch._MatchLogic._DefenderOutfitdata = new[] { new OutfitData { shirt = articles.shirts[0], shorts = articles.shorts[0], socks = articles.socks[0], shoes = articles.shoes[0] } };
		if (articles.eyewears.Count == 0)
			articles.eyewears.Add(new Eyewear("Eyewear_01"));
		tutorialMatch._TutorialPanel._HandSwipeSimulator.SetActive(false);
		holder.SetActive(true);

		tutorialMatch.PrepareMatch();
		Assert.Equal(MatchData.Type.FTUE, StageManager.CurrentMatchType);
		Assert.Same(basics, StageManager.GetMatch());
		Assert.Equal(0, TutorialMatchManager.scenarioToLoad);

		ScenarioLogic scenario = tutorialMatch._MatchLogic.scenarioLogic;
		tutorials.StartTutorial("shoot_first_shot");
		Assert.False(scenario.AcceptingSwipes);
		tutorials.FinishTutorial();
		Assert.True(scenario.AcceptingSwipes);
		tutorials.StartTutorial("shoot_first_shot-2");
		Assert.True(tutorialMatch._TutorialPanel.pHandSwipeSimulator.activeSelf);
		Assert.Equal(1, TutorialMatchManager._BasicTutAnimIndex);
		articles.eyewears.RemoveAll(e => e.name == "Eyewear_01");
	}
}
