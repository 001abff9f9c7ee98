using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BRADADEX.WebService;
using GameSparks.Core;
using Newtonsoft.Json.Linq;
using SelneRa.Gameplay;
using SelneRa.Networking;
using SelneRa.SoccerHeroes.Gameplay;
using UnityEngine;
using Xunit;
using TalmeVia.GamePlay.TurnBased;
using AimControlManager = TalmeVia.GamePlay.AimControlSystem.AimControlManager;
using AvatarManager = SelneRa.SoccerHeroes.Gameplay.Avatar.AvatarManager;

/// <summary>Multiplayer, tournaments and bots (issue 9; jobs J17-J26) on the Photon offline stand-in.</summary>
public class MultiplayerTests : IDisposable
{
	readonly string mData;

	public MultiplayerTests()
	{
		PhotonNetwork.Disconnect();
		EngineLoop.Reset();
		GSLocalServer.Reset();
		PlayerPrefs.DeleteAll();
		typeof(UserData).GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		((List<Player>)typeof(PlayerManager).GetField("mPlayers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		mData = Path.Combine(Path.GetTempPath(), "multi-gs-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(mData);
		foreach (string f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "GameSparks", "data"), "*.json"))
			File.Copy(f, Path.Combine(mData, Path.GetFileName(f)));
		Environment.SetEnvironmentVariable(GSLocalServer.DataPathVariable, mData);
		string file = Path.Combine(mData, "systemGetConfiguration.json");
		JObject answer = JObject.Parse(File.ReadAllText(file));
		answer["scriptData"]["gameItems"]["skin_01"] = JObject.Parse(@"{""_id"": ""skin_01"", ""type"": ""SkinType"", ""previewImgId"": ""skin_01"", ""maleAssetId"": ""skin_01_m"", ""femaleAssetId"": ""skin_01_f"", ""rarity"": ""Common""}");
		answer["scriptData"]["gameItems"]["eyewear_01"] = JObject.Parse(@"{""_id"": ""eyewear_01"", ""type"": ""Eyewear"", ""previewImgId"": ""eyewear_01"", ""maleAssetId"": ""eyewear_01_m"", ""femaleAssetId"": ""eyewear_01_f"", ""rarity"": ""Common""}");
		File.WriteAllText(file, answer.ToString());
		file = Path.Combine(mData, "DeviceAuthenticationRequest.json");
		answer = JObject.Parse(File.ReadAllText(file));
		answer["scriptData"]["player"]["equippedItems"]["Eyewear"] = "eyewear_01";
		File.WriteAllText(file, answer.ToString());
	}

	public void Dispose()
	{
		PhotonNetwork.Disconnect();
		// The scene goes, and with it its objects' handlers on the game's static events.
		EngineLoop.Reset();
		DropHandlers(o => o == null);
		Environment.SetEnvironmentVariable(GSLocalServer.DataPathVariable, null);
		try { Directory.Delete(mData, true); } catch (IOException) { }
	}

	static void Login()
	{
		bool? lDone = null;
		GSAuthentication.DeviceLogin(ok =>
		{
			if (!ok) { lDone = false; return; }
			GSConfiguration.GetConfiguration(configured => lDone = configured);
		});
		Assert.True(EngineLoop.RunUntil(() => lDone.HasValue, 20));
		Assert.True(lDone.Value);
		ArticleCatalogue.Load();
		UserData.Load();
		Assert.NotNull(UserData.pInstance);
		Host.SceneWiring.Create<PlayerIOManager>("PlayerIOManager").SetDatabase();
		Host.SceneWiring.Create<TutorialManager>("TutorialManager");
		Host.SceneWiring.Create<StageManager>("StageManager");
		MultiplayerBotManager.pInstance.Init();
		EngineLoop.Run(3);
		Assert.True(MultiplayerBotManager.pIsReady);
	}

	/// <summary>Connects through the game's manager and enters a matchmaking room with these filters.</summary>
	static void EnterRoom(Dictionary<string, object> filters, int players)
	{
		List<CGNetworkEventCode> events = new List<CGNetworkEventCode>();
		CGMultiplayerManager.Init(true, (code, args) => events.Add(code));
		Assert.True(CGMultiplayerManager.mIsInLobby);
		CGMultiplayerManager.JoinOrCreateRoom(filters, players);
		Assert.True(EngineLoop.RunUntil(() => CGMultiplayerManager.pIsInRoom, 30));
		Assert.Contains(CGNetworkEventCode.JoinedRoom, events);
	}

	[Fact]
	public void RoomPropertiesSetByOnePlayerAreSeenThroughGetRoomProperty()
	{
		Login();
		// Outside a room nothing is kept and the default comes back.
		CGMultiplayerManager.SetRoomProperty("realPlayersAvgMedals", 40);
		Assert.Equal(7, CGMultiplayerManager.GetRoomProperty("realPlayersAvgMedals", 7));

		EnterRoom(new Dictionary<string, object> { { "GAME_MODE", "TurnBasedMultiplayer" }, { "SI", 2 } }, 2);
		Dictionary<string, object> heard = null;
		OnRoomPropertiesUpdated listener = changed => heard = changed;
		CGMultiplayerManager.AddCustomRoomPropertiesUpdatedListener(listener);
		CGMultiplayerManager.SetRoomProperty("realPlayersAvgMedals", 40);
		Assert.Equal(40, heard["realPlayersAvgMedals"]);
		Assert.Equal(40, CGMultiplayerManager.GetRoomProperty("realPlayersAvgMedals", 0));
		// The matchmaking filters are room properties too, read back as the callers type them.
		Assert.Equal("TurnBasedMultiplayer", CGMultiplayerManager.GetRoomProperty("GAME_MODE", string.Empty));
		Assert.Equal(Stage.National, CGMultiplayerManager.GetRoomProperty("SI", Stage.Street));
		Assert.Equal(5f, CGMultiplayerManager.GetRoomProperty("missing", 5f));

		// A player's data is kept under its own prefix and handed back to that player.
		PlayerManager.Init<SHPlayerManager>();
		EngineLoop.Run(2);
		KOTournamentPlayer local = PlayerManager.GetLocalPlayer<KOTournamentPlayer>();
		string chat = null;
		local.OnChatMessageReceived += m => chat = m;
		local.GoalsScored = 3;
		Assert.Equal(3, CGMultiplayerManager.GetRoomProperty("PDATA" + local.ID.ToString("0000") + "GLSR", 0));
		Assert.Equal(3, local.GoalsScored);

		// J24: a quick-chat message picked in the emoji panel reaches the player object and is counted.
		GameObject fsm = new GameObject("FSM");
		fsm.SetActive(false);
		fsm.AddComponent<BullyFSM>();
		GameObject state = new GameObject("TurnBased");
		state.transform.parent = fsm.transform;
		state.AddComponent<StateBase>();
		fsm.SetActive(true);
		BullyFSM.pInstance.ChangeState("TurnBased");
		EngineLoop.Run(2);
		UiEmoji emoji = Host.SceneWiring.Create<UiEmoji>("UiEmoji");
		emoji.OnEmojiOrMessageClick("emoji_happy");
		Assert.Equal("emoji_happy", chat);
		Assert.Equal(1, UserData.pInstance.EmojiUsedCount["emoji_happy"]);

		CGMultiplayerManager.RemoveCustomRoomPropertiesUpdatedListener(listener);
		CGMultiplayerManager.LeaveRoom();
		Assert.False(CGMultiplayerManager.pIsInRoom);
		Assert.Equal(0, CGMultiplayerManager.GetRoomProperty("realPlayersAvgMedals", 0));
	}

	/// <summary>Drops the handlers of these objects from the game's static events.</summary>
	static void DropHandlers(Predicate<UnityEngine.Object> drop)
	{
		foreach (Type t in typeof(ScenarioLogic).Assembly.GetTypes())
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !t.ContainsGenericParameters && f.GetValue(null) is Delegate d)
				{
					Delegate kept = null;
					foreach (Delegate h in d.GetInvocationList())
						if (!(h.Target is UnityEngine.Object o) || !drop(o))
							kept = Delegate.Combine(kept, h);
					f.SetValue(null, kept);
				}
	}

	/// <summary>The match scene the turn-based manager works in: match logic, HUD, transition, recap and cameras.</summary>
	static TurnBasedReferences CreateMatchScene()
	{
		// The scene's one-of-a-kind objects from earlier tests are gone.
		foreach (Type one in new[] { typeof(WindManager), typeof(TutorialMatchManager), typeof(AimControlManager) })
			one.GetField("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Host.SceneWiring.Create<GuiManager>("GuiManager");
		MatchLogic logic = Host.SceneWiring.Create<MatchLogic>("MatchLogic", null, 4);
		TurnBasedReferences refs = new TurnBasedReferences();
		refs._MatchLogic = logic;
		refs._Hud = Host.SceneWiring.Create<UITurnbased>("UITurnbased");
		refs._TurnbasedTransition = Host.SceneWiring.Create<TalmeVia.GamePlay.Transition.TurnbasedTransition>("TurnbasedTransition");
		refs._TurnbasedTransition._ApproachTransitionCam.transform.SetParent(refs._TurnbasedTransition._ApproachTransitionParent.transform, false);
		GameObject recap = new GameObject("GoalRecap");
		recap.SetActive(false);
		refs._GoalRecap = recap.AddComponent<TalmeVia.GamePlay.RecapCapture.GoalRecap>();
		refs._GoalRecap._Ball = new GameObject("RecapBall").AddComponent<MeshRenderer>();
		refs._GoalRecap._Ball.gameObject.AddComponent<Rigidbody>();
		Host.SceneWiring.Wire(refs._GoalRecap, 2);
		recap.SetActive(true);
		refs._CinemachineCamSettings = new TurnbasedCinemachineCameraSettings();
		PrototypePlayer kicker = logic.scenarioLogic.player;
		kicker.ballRigidbody = logic.scenarioLogic.ball; // one ball in the scene
		if (kicker.ballRigidbody.GetComponent<CollisionAnnouncer>() == null) kicker.ballRigidbody.gameObject.AddComponent<CollisionAnnouncer>();
		kicker.ballRigidbody.gameObject.AddComponent<CGPhotonView>();
		kicker._BallRenderer.sharedMaterial = new Material((Shader)null);
		kicker.ghostBall.AddComponent<ParticleSystem>();
		if (kicker.ballRigidbody.GetComponent<SphereCollider>() == null) kicker.ballRigidbody.gameObject.AddComponent<SphereCollider>();
		GameObject goalTrigger = new GameObject("GoalTrigger");
		goalTrigger.transform.SetParent(logic.scenarioLogic.goal._GoalTriggerParent.transform, false);
		goalTrigger.AddComponent<BoxCollider>().isTrigger = true;
		goalTrigger.AddComponent<CollisionAnnouncer>();
		logic.scenarioLogic.goal._TriggeringCollidersParent = new[] { logic.scenarioLogic.goal._GoalTriggerParent }; // the inner zone
		logic.scenarioLogic.goal.hitVisualizationSprites = new[] { new GameObject("InnerHit") };
		new GameObject("BallCore").transform.SetParent(kicker.ghostBall.transform, false);
		// The kicker's rig and animations (approach, kick, follow-through for every kick type).
		foreach (string bone in new[] { "ROOT/Ball_root", "ROOT/Bip001/Bip001_Pelvis/Bip001_Spine/Bip001_R_Thigh/Bip001_R_Calf/Bip001_R_Foot/Bip001_R_Toe0" })
		{
			Transform at = kicker.transform;
			foreach (string part in bone.Split('/'))
			{
				Transform next = at.Find(part) ?? new GameObject(part).transform;
				next.SetParent(at, false);
				at = next;
			}
		}
		Animation anim = kicker.GetComponent<Animation>() ?? kicker.gameObject.AddComponent<Animation>();
		foreach (PlayerState kick in Enum.GetValues(typeof(PlayerState)))
			foreach (string phase in new[] { "Approach", "Kick", "Followthrough" })
				anim.AddClip(new AnimationClip { name = kick + phase, length = 1f, legacy = true }, kick + phase);
		if (logic.scenarioLogic.cam.GetComponent<Camera>() == null) logic.scenarioLogic.cam.gameObject.AddComponent<Camera>();
		Transform camParent = logic.scenarioLogic.cam.transform.parent;
		if (camParent == null) { camParent = new GameObject("Cams").transform; logic.scenarioLogic.cam.transform.parent = camParent; }
		Host.SceneWiring.Create<SelneRa.Gameplay.SpectatorCamera.PlayerPerspectiveSpectatorCamera>("SpecCam", camParent);
		typeof(TurnBasedReferences).GetField("mPlayerCineMachineBrain", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(refs, Host.SceneWiring.Create<Cinemachine.CinemachineBrain>("Brain"));
		typeof(TurnBasedReferences).GetField("mPlayerVirtualCamera", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(refs, Host.SceneWiring.Create<Cinemachine.CinemachineVirtualCamera>("VCam"));
		refs.pPlayerVirtualCamera.gameObject.AddComponent<Cinemachine.CinemachineTransposer>();
		refs._Hud._AnimatorHand.gameObject.SetActive(false);
		refs._Hud._GoalAlternateStrs = new[] { "goal" };
		refs._Hud._MissAlternateStrs = new[] { "missed" };
		refs._Hud._MissAlternateStrsForDefender = new[] { "saved" };
		refs._Hud._Animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "Transition_In", length = 0.5f }, new AnimationClip { name = "Transition_Out", length = 0.5f } } };
		// Panels slide in and out.
		foreach (Anim3D slide in Resources.FindObjectsOfTypeAll<Anim3D>())
			if (slide._Anims.Count == 0)
				foreach (string move in new[] { "In", "Out" })
					slide._Anims.Add(new AnimBase { _Name = move, _OnAnimationStart = new CGAnim3DEvent(), _OnAnimationDone = new CGAnim3DEvent(), _Position = new AnimationCurve(), _Rotation = new AnimationCurve(), _Scale = new AnimationCurve(), _Alpha = new AnimationCurve(), _Color = new AnimationCurve() });
		foreach (GameObject template in new[] { refs._Hud._UIEmoji._EmojiTemplate, refs._Hud._UIEmoji._ChatButtonTemplate })
			Host.SceneWiring.Wire(template.AddComponent<CGWidget>(), 1);
		// The first-match tutorial's kick spots (ftuebotscenarios) are the turns' scenarios.
		MatchData botTutorial = ScriptableObject.CreateInstance<MatchData>();
		for (int i = 0; i < 3; i++)
		{
			ScenarioData spot = ScriptableObject.CreateInstance<ScenarioData>();
			spot.playerPosition = new Vector3(-3 + 3 * i, 0, -20);
			botTutorial.scenarios.Add(spot);
		}
		// This player has already had the ball-stat hints.
		foreach (string hint in new[] { "AccuracyTutorial", "SpeedTutorial", "CurveTutorial" })
			Singleton<TutorialManager>.Instance.FinishTutorial(hint, true);
		TutorialMatchManager tutorial = Host.SceneWiring.Create<TutorialMatchManager>("TutorialMatchManager", null, 0);
		tutorial._BotTutorialData = botTutorial;
		tutorial.enabled = false;
		Host.SceneWiring.Create<QuestManager>("QuestManager", null, 0);
		Host.SceneWiring.Create<AudioGameplayController>("AudioGameplayController");
		logic.matchCrowdAudio = logic.scenarioLogic.matchCrowdAudio = Host.SceneWiring.Create<CrowdAudioController>("CrowdAudioController");
		logic.animationAudio = kicker.gameObject.AddComponent<AudioToolkitAnimationEvents>();
		logic.mainCamera = new GameObject("MainCamera").AddComponent<Camera>();
		logic.matchCrowdAudio.crowdManager = Host.SceneWiring.Create<CrowdManager>("CrowdManager", null, 1);
		Host.SceneWiring.Create<Mannequin>("Mannequin", null, 1);
		Host.SceneWiring.Create<PowerupManager>("PowerupManager", null, 1);
		Host.SceneWiring.Create<CatalogueManager>("CatalogueManager", null, 1);
		logic.scenarioLogic.goalieController.goalieBody.gameObject.AddComponent<CGPhotonView>();
		if (CoroutineManager.Instance == null) Host.SceneWiring.Create<CoroutineManager>("CoroutineManager", null, 0);
		Host.SceneWiring.Create<ChallengerMannequin>("ChallengerMannequin", null, 1);
		new GameObject("SwipeTrail").AddComponent<TrailRenderer>().gameObject.AddComponent<TalmeVia.GamePlay.SwipeTracker>();
		if (logic.scenarioLogic.ball.GetComponent<TrailRenderer>() == null) logic.scenarioLogic.ball.gameObject.AddComponent<TrailRenderer>();
		foreach (UIAbilityProgressTracker tracker in Resources.FindObjectsOfTypeAll<UIAbilityProgressTracker>()) Host.SceneWiring.Wire(tracker, 1);
		// The player world bundle's pick is the kicker.
		AvatarManager avatars = Host.SceneWiring.Create<AvatarManager>("AvatarManager", null, 0);
		typeof(AvatarManager).GetField("mCurrentPlayer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(avatars, kicker);
		Host.SceneWiring.Create<AimControlManager>("AimControlManager", null, 2);
		// What the last match left behind (the stage load makes a new one).
		StageManager.matchStateData = new MatchStateData(-1, MatchData.Type.TurnBasedMultiplayer);
		Host.SceneWiring.Create<AudibleManager>("AudibleManager", null, 3);
		// One scenario logic in the scene: fields that got one of their own point at the match's, and handlers of
		// dead objects (earlier tests) or of the extra copies are dropped from the static events.
		List<ScenarioLogic> extra = new List<ScenarioLogic>();
		foreach (MonoBehaviour script in Resources.FindObjectsOfTypeAll<MonoBehaviour>())
			for (Type t = script.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.FieldType == typeof(ScenarioLogic) && f.GetValue(script) is ScenarioLogic other && other != logic.scenarioLogic)
					{
						extra.Add(other);
						f.SetValue(script, logic.scenarioLogic);
					}
		DropHandlers(o => o == null || extra.Contains(o as ScenarioLogic));
		foreach (ScenarioLogic other in extra) UnityEngine.Object.DestroyImmediate(other.gameObject);
		GameObject wind = new GameObject("WindManager");
		wind.SetActive(false);
		typeof(WindManager).GetField("mScenarioLogic", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(wind.AddComponent<WindManager>(), logic.scenarioLogic);
		Host.SceneWiring.Wire(wind.GetComponent<WindManager>(), 1);
		wind.SetActive(true);
		// The player world has picked its player.
		AvatarManager.OnPlayerInitialized?.Invoke();
		return refs;
	}

	[Fact]
	public void TurnBasedQuickPlayFillsTheRoomWithABotAfterTheWait()
	{
		UnityEngine.Random.InitState(7);
		Login();
		TurnBasedReferences refs = CreateMatchScene();
		CGMultiplayerManager.Init(true, null);
		EngineLoop.Step();
		// The arena TurnBasedStateLogic builds for quick play.
		CGMatchArenaSettings.CGMatchAreana arena = new CGMatchArenaSettings.CGMatchAreana();
		arena._Name = "CityPlayground";
		arena._BotJoinFrequency = new FloatRange(6, 7);
		arena._PreMatchDuration = 8;
		arena._MatchType = MatchData.Type.TurnBasedMultiplayer;
		TurnbasedMatchManager manager = new GameObject("TurnbasedMatchManager").AddComponent<TurnbasedMatchManager>();
		manager._PlayerCineMachineBrain = refs.pPlayerCineMachineBrain;
		manager._PlayerVirtualCamera = refs.pPlayerVirtualCamera;
		manager.Init(new object[] { arena, refs });
		manager.JoinTournament(arena);
		Assert.True(EngineLoop.RunUntil(() => CGMultiplayerManager.pIsInRoom, 30));
		EngineLoop.Step();

		// In the room alone: the local player is in the final of a one-match tournament.
		Assert.True(CGMultiplayerManager.pIsInRoom);
		Assert.Single(PlayerManager.Players);
		Assert.Equal(TournamentStages.Final, ((CGKOTournamentStageMatch)CGMatch.pCurrentMatch).pStage);
		Assert.Contains(GSLocalServer.Requests, r => r.GetString("eventKey") == "startGame");

		// Before the first-match tutorial the bot joins after a tenth of a second, under the tutorial name, and
		// the full room is closed to others.
		Assert.True(EngineLoop.RunUntil(() => PlayerManager.Players.Count == 2, 30));
		KOTournamentBotPlayer bot = PlayerManager.Players.Find(p => p.IsBot) as KOTournamentBotPlayer;
		Assert.NotNull(bot);
		Assert.Equal("Jordan", bot.Name);
		Assert.Equal(1, bot.pGroupId);
		Assert.False(PhotonNetwork.room.IsOpen);
		Assert.False(PhotonNetwork.room.IsVisible);

		// After the pre-match wait the tournament starts: both players are set up and enter gameplay.
		Assert.True(EngineLoop.RunUntil(() => CGMatch.pCurrentMatch.GetStatus() >= CGMatch.Status.BeginningMatch, 60 * 12));
		Assert.All(PlayerManager.Players, p => Assert.True(p.pStatus >= Player.Status.EnteringGamePlay));
		// The bot plans its kicks (the regular turns plus the tie-break one) with the player's own loadout balls.
		KOBotKickStatuses[] kicks = bot.pBotKickStatus;
		Assert.Equal(6, kicks.Length);
		Assert.All(kicks, k => Assert.Contains(k.ballToUse, UserData.pPlayer.loadout));
		Assert.All(kicks, k => Assert.InRange(k.shot, 0, 1));

		// J17 goes on turn by turn to a result. The defenders' outfit art is not there: they are built as when all its
		// pieces have reported, and the stage loads (its art: an empty stage with the crowd's sounds).
		EngineLoop.Run(3);
		typeof(MatchLogic).GetMethod("OnDefenderLoaded", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(refs._MatchLogic, null);
		GameObject stageArt = new GameObject("StageArt");
		stageArt.SetActive(false);
		CrowdAudio crowd = stageArt.AddComponent<CrowdAudio>();
		foreach (FieldInfo f in typeof(CrowdAudio).GetFields())
			if (f.FieldType == typeof(AudioClip[])) f.SetValue(crowd, new[] { new AudioClip { name = f.Name } });
			else if (f.FieldType == typeof(AudioClip)) f.SetValue(crowd, new AudioClip { name = f.Name });
		typeof(MatchLogic).GetMethod("OnStageLoaded", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(refs._MatchLogic, new object[] { SelneRa.ResourceEvent.COMPLETE, "stage", stageArt, null });

		// The local player shoots (the shoot button's handler) as soon as a turn lets him: his first three kicks go
		// in, the rest fall short. The bot's kicks go in as its plan for the scenario says. A kick that goes in
		// reaches the goal's trigger; one that does not is called a miss by the game's own timeout.
		ScenarioLogic scenario = refs._MatchLogic.scenarioLogic;
		Collider ballCollider = scenario.ball.GetComponent<Collider>();
		// The goals are the test's to decide: the ball flies but meets nothing.
		ballCollider.enabled = false;
		GameObject goalTrigger = scenario.goal._GoalTriggerParent.GetComponentInChildren<CollisionAnnouncer>(true).gameObject;
		int localKicks = 0, localScored = 0, botScored = 0;
		bool kickDecided = false;
		for (int frame = 0; frame < 60 * 400 && CGMatch.pCurrentMatch.GetStatus() < CGMatch.Status.Ended; frame++)
		{
			StandInForAnimations(refs);
			KOTournamentPlayer shooter = (KOTournamentPlayer)PlayerManager.Players.Find(p => p.pIsCurrentTurn);
			if (scenario.AcceptingSwipes && scenario.player.pCurrentKickState == PrototypePlayer.KickAnimState.Kick && shooter != null && shooter.IsLocal)
			{
				localKicks++;
				AimControlManager.Instance.ApplyKick();
			}
			if (scenario.player.pCurrentKickState != PrototypePlayer.KickAnimState.Followthrough)
				kickDecided = false;
			else if (!kickDecided && !scenario.ball.isKinematic)
			{
				kickDecided = true;
				bool scores = shooter.IsBot ? kicks[StageManager.matchStateData.currentScenario].shot == 1 : localKicks <= 3;
				if (scores)
				{
					goalTrigger.SendMessage("OnTriggerEnter", ballCollider);
					if (shooter.IsBot) botScored++; else localScored++;
				}
			}
			EngineLoop.Step();
		}

		// The match ends once the bot can no longer catch up (or after five kicks each): the goals as kicked, the
		// local player the winner, and the result goes to the server.
		Assert.Equal(CGMatch.Status.Ended, CGMatch.pCurrentMatch.GetStatus());
		KOTournamentPlayer local = PlayerManager.GetLocalPlayer<KOTournamentPlayer>();
		Assert.Equal(3, localScored);
		Assert.Equal(localScored, local.GoalsScored);
		Assert.Equal(botScored, bot.GoalsScored);
		Assert.True(localScored > botScored);
		Assert.Same(local, CGMatch.pCurrentMatch.GetWinner());
		GSData result = GSLocalServer.Requests.FindLast(r => r.GetString("eventKey") == "gameResult");
		Assert.NotNull(result);
		Assert.Equal("true", result.GetString("won"));
		Assert.Equal(3, (int)result.GetInt("goalsScored"));
		Assert.Equal(botScored, (int)result.GetInt("opponentScore"));
		Assert.Equal(local.TotalShots, (int)result.GetInt("shotsTaken"));
	}

	/// <summary>Plays the approach camera's state named after the kick to its end (an Animator's states do not
	/// advance).</summary>
	static void StandInForAnimations(TurnBasedReferences refs)
	{
		Animator approach = refs._TurnbasedTransition._ApproachAnimator;
		if (approach.enabled)
			approach.Play(((PlayerState)approach.GetInteger("KickState")).ToString(), 0, 1f);
	}

	[Fact]
	public void TacticCardsPlayedAreWrittenToTheRoomAndDefenderCardsAreConsumedAtOnce()
	{
		Login();
		EnterRoom(new Dictionary<string, object> { { "GAME_MODE", "TurnBasedMultiplayer" }, { "SI", 1 } }, 2);
		AudibleManager cards = Host.SceneWiring.Create<AudibleManager>("AudibleManager", null, 3);
		cards.Init();
		List<AudibleManager.AudibleType> consumed = new List<AudibleManager.AudibleType>();
		AudibleManager.OnAudibleConsumed = consumed.Add;
		try
		{
			// Rain cuts the opponent's accuracy by 40 %, a deflated ball the speed by 80 %: the card and its effect go
			// to the room for the other side to apply.
			cards.TriggerAudible(AudibleManager.AudibleType.Rain);
			Assert.Equal("Rain", CGMultiplayerManager.GetRoomProperty("CurrentAudibleKey", string.Empty));
			Assert.Equal(40f, CGMultiplayerManager.GetRoomProperty("Accuracy_Changed", 0f));
			cards.TriggerAudible(AudibleManager.AudibleType.DeflateBall);
			Assert.Equal(80f, CGMultiplayerManager.GetRoomProperty("Speed_Changed", 0f));
			cards.TriggerAudible(AudibleManager.AudibleType.Goalie);
			Assert.Equal(10f, CGMultiplayerManager.GetRoomProperty("Buff_Goalie_Speed", 0f));
			Assert.Empty(consumed);
			// A defender card is consumed on the spot; a silent one is broadcast but not counted.
			cards.TriggerAudible(AudibleManager.AudibleType.Wall);
			Assert.Equal(new[] { AudibleManager.AudibleType.Wall }, consumed);
			cards.TriggerAudible(AudibleManager.AudibleType.Guard, true);
			Assert.Equal("Guard", CGMultiplayerManager.GetRoomProperty("CurrentAudibleKey", string.Empty));
			Assert.Single(consumed);
		}
		finally
		{
			AudibleManager.OnAudibleConsumed = null;
			cards.DeInit();
		}
	}
}
