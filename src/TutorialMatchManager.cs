/*
 * Runs the scripted tutorial match and the tutorial steps layered on the first turn-based matches.
 * PrepareMatch sets the FTUE match data and type, hooks scenario, tutorial, turn-transition and
 * loading-screen events, then either initializes the match logic or tears everything down when
 * "Congrats" is already complete. From then on the event handlers drive the flow: tutorial start
 * and finish handlers lock or release swipes, show the hand swipe simulator and run the looping
 * visual coroutines, and each completed scenario feeds WaitAndStartShotReplay. That coroutine
 * advances the static scenarioToLoad and picks the next basic tutorial. Turn transitions start the
 * observer and ability tutorials, and the approach animation starts the ball-stat tutorials.
 * DeInit undoes the subscriptions and returns to the main menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SelneRa;
using SelneRa.Gameplay;
using SelneRa.Networking;
using BRADADEX.WebService;
using TalmeVia.GamePlay;
using TalmeVia.GamePlay.AimControlSystem;
using TalmeVia.GamePlay.RecapCapture;
using TalmeVia.GamePlay.Transition;
using TalmeVia.GamePlay.TurnBased;
using TalmeVia.UI.Audibles;
using TalmeVia.UI.BallLoadOuts;
using Photon;
using UnityEngine;
using Random = System.Random;

/// <summary>
/// Scene singleton reached through Instance; only the first component to wake is registered.
/// </summary>
public class TutorialMatchManager : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// When "TimeIsRunning" finishes, a non-empty value here is started as a tutorial again and
	/// then reset to empty.
	/// </summary>
	public string _LastActiveTutorial = string.Empty;

	/// <summary>
	/// Scenario ids compared with the id passed to OnScenarioStart: the flick scenario allows the
	/// first tutorial to start once loading completes, and the second goal scenario finishes
	/// "shoot_second_shot".
	/// </summary>
	public const string Const_ScenarioFlick = "ScenarioFlick";
	public const string Const_ScenarioGoal1 = "Scenario_Goal1";
	public const string Const_ScenarioGoal2 = "Scenario_Goal2";
	/// <summary>
	/// UserData key stored as true and saved when the "Congrats" tutorial finishes.
	/// </summary>
	public const string _RestartBasicsTutorialKey = "RestartBasicTutorials";
	public TurnbasedManager _TurnbasedManager;
	public MatchData _BasicsTutorialData;
	public MatchData _BotTutorialData;
	public MatchData _AbilityTutorialData;
	public MatchLogic _MatchLogic;

	public UIBallLoadOuts _UIBallLoadOuts;

	/// <summary>
	/// ShowGoalVisual cycles through every entry in order, but HighlightCorners toggles only index
	/// 0, so the corner visual must be first.
	/// </summary>
	[Header("Sequence must corner,good and bad")]
	public GameObject[] _GoalVisual;

	public GoalRecap _GoalRecap;
	public TurnbasedTransition _Transition;
	public Animator _TutMatchAnim;

	public UITutorialPanel _TutorialPanel;

	public ScoringSetup _ScoringSetUp;

	/// <summary>
	/// Mirrors the integer last given to the hand animator's "SetTutorial" parameter: 1 for
	/// "shoot_first_shot-2", 2 for "shoot_second_shot", 3 for "curve_intruction-2".
	/// </summary>
	public static int _BasicTutAnimIndex = 0;

	float mCurlAllowedForCurvedShot = 0.15f;

	string mCurScenarioId = null;
	/// <summary>
	/// Set in WaitAndStartShotReplay from scenarioToLoad, started after a short wait and then reset
	/// to empty.
	/// </summary>
	string mNextBasicTutToStart = null;

	/// <summary>
	/// Once-per-instance guards for the turn-transition tutorials; the two observer flags make the
	/// first opponent turn show "observer_shot1" and the next show "observer_shot2-2".
	/// </summary>
	bool mIsObserverShot1Done = false;
	bool mIsObserverShot2Done = false;
	/// <summary>
	/// Set when "activate_ability" finishes; it gates "match3_second_shot".
	/// </summary>
	bool mIsAbilityTutorialDone = false;
	bool mIsmatch3secondshotDone = false;
	/// <summary>
	/// Set when "match3_start" finishes; it gates "ability_start".
	/// </summary>
	bool mMatch3startDone = false;

	/// <summary>
	/// Keeps SubscribeForEvents from adding handlers twice; UnSubscribeForEvents clears it.
	/// </summary>
	bool mIsSubscribed = false;
	/// <summary>
	/// Set when the flick scenario starts; OnLoadingComplete starts the first tutorial only if it
	/// is set.
	/// </summary>
	bool mCanBasicTutFirstMatchStart = false;

	/// <summary>
	/// Loadout slot picked by StartBallStatsTutorial and swapped in when that tutorial finishes.
	/// </summary>
	int selectedBall = -1;

	/// <summary>
	/// While true, OnAcceptingSwipes turns AcceptingSwipes back off whenever the scenario logic
	/// turns it on, so a tutorial keeps the player from shooting.
	/// </summary>
	bool mNeedToDisableSwipe = false;

	[SerializeField] private Anim3D mAnimAccuracy;
	[SerializeField] private Anim3D mAnimSpeed;
	[SerializeField] private Anim3D mAnimCurve;
	[SerializeField] private Anim3D mAnimReticle;

	public static TutorialMatchManager Instance
	{
		get { return mInstance; }
	}

	/// <summary>
	/// Raised at the end of every OnTutorialStarted call and when the flick scenario starts.
	/// </summary>
	public Action OnTutorialStart;
	static TutorialMatchManager mInstance = null;

	/// <summary>
	/// Registers the first instance; any later instance destroys this component, and the panel
	/// check below still runs in both cases.
	/// </summary>
	private void Awake()
	{
		if (mInstance == null)
		{
			mInstance = this;
		}
		else
		{
			Destroy(this);
		}

		if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("Tutorial_Explore"))
		{
			_TutorialPanel.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// The custom match data and FTUE type are set before subscribing and initializing, so
	/// MatchLogic.Initialize sees them.
	/// </summary>
	public void PrepareMatch()
	{
		StageManager.SetCustomMatchData(Instance._BasicsTutorialData);
		StageManager.CurrentMatchType = MatchData.Type.FTUE;

		SubscribeForEvents();

		CheckForCompletedTutsAndStartAccordingly();
	}

	/// <summary>
	/// Reverses PrepareMatch: refreshes ball stats, drops every handler, resets recap and match
	/// logic, and puts the stage, main menu and state machine back to the menu. It runs when
	/// "Congrats" finishes or is already complete.
	/// </summary>
	public void DeInit()
	{
        AimControlManager.RefreshBallStats();
		UnSubscribeForEvents();

		_GoalRecap.Reset();

		_MatchLogic.DeInitialize();
		_MatchLogic.scenarioLogic.player.Reset(false);
		StageManager.currentStage = Stage.Street;

		GuiSingleton<UiMainMenu>.Instance.Show(true);
		GuiSingleton<UiMainMenu>.Instance._MainMenu.gameObject.SetActive(true);

		BullyFSM.pInstance.ChangeState("MainMenu");
	}

	/// <summary>
	/// The join coroutine waits for the lobby. The approach handler stays hooked until the observer
	/// tutorial is complete.
	/// </summary>
	public void StartPrivateMatch(CGMatchArenaSettings.CGMatchAreana arena)
	{
		StartCoroutine(JoinTournament(arena));
		_MatchLogic.scenarioLogic.player.OnApproachAnimationComplete += OnApproachComplete;
		Singleton<TutorialManager>.Instance.StartTutorial("WaitTut");
	}

	public bool CheckForBasicTutorial()
	{
		return true;
	}

	/// <summary>
	/// The scenario-complete handler is hooked only while the tutorial named "congrats" (spelled as
	/// here) is incomplete.
	/// </summary>
	public void SubscribeForEvents()
	{
		if (mIsSubscribed)
		{
			return;
		}

		mIsSubscribed = true;

		ScenarioLogic.OnScenarioStart += OnScenarioStart;

		Singleton<TutorialManager>.Instance.OnTutorialStarted += OnTutorialStarted;
		Singleton<TutorialManager>.Instance.OnTutorialFinsihed += OnTutorialFinished;

		UITurnbased.OnTransitionOutComplete += OnTransitionOutComplete;
		UITurnbased.OnTransitionInStart += OnTransitionInStart;

		if (ResourceManager.pUiLoadingScreen != null)
		{
			ResourceManager.pUiLoadingScreen._OnLoadingComplete += OnLoadingComplete;
		}

		if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("congrats"))
		{
			_MatchLogic.scenarioLogic.OnScenarioComplete += OnScenarioComplete;
		}
	}

	/// <summary>
	/// When "draw_back_pvp" is active at a turn transition, it is finished and started again with
	/// empty instructions and no mini window. OnTutorialStarted shows the hand only for "hurry_up",
	/// so the restarted tutorial appears without the hand.
	/// </summary>
	void OnTransitionInStart(bool isPlayerTurn)
	{
		if (Singleton<TutorialManager>.Instance.pActiveTutorialName == "draw_back_pvp")
		{
			Debug.LogError("finishing");
			Singleton<TutorialManager>.Instance.GetTutorial("draw_back_pvp")._ShowMiniWindow = false;
			Singleton<TutorialManager>.Instance.GetTutorial("draw_back_pvp").instructions = string.Empty;
			Singleton<TutorialManager>.Instance.FinishTutorial();

			Singleton<TutorialManager>.Instance.StartTutorial("draw_back_pvp");
		}
	}

	/// <summary>
	/// Starts a ball-stat tutorial on the local player's turn while "observer_shot2-2" is
	/// incomplete. Once it is complete, the handler removes itself.
	/// </summary>
	private void OnApproachComplete(PrototypePlayer player)
	{
		if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("observer_shot2-2"))
		{
			if (PlayerManager.GetLocalPlayer<KOTournamentPlayer>().pIsCurrentTurn)
			{
				StartBallStatsTutorial();
			}
		}
		else
		{
			_MatchLogic.scenarioLogic.player.OnApproachAnimationComplete -= OnApproachComplete;
		}
	}

	/// <summary>
	/// On a miss before "Congrats", the match state's current scenario counter steps back by one.
	/// After "Congrats", a miss unhooks this handler. Every call, goal or miss, schedules
	/// WaitAndStartShotReplay 0.1 seconds later.
	/// </summary>
	void OnScenarioComplete(ScenarioLogic inLogic, bool inBonusShot, bool isGoal)
	{
		if (!isGoal)
		{
			if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("Congrats"))
			{
				StageManager.matchStateData.currentScenario--;
			}
			else
			{
				_MatchLogic.scenarioLogic.OnScenarioComplete -= OnScenarioComplete;
			}
		}

		StartCoroutine(WaitAndStartShotReplay(0.1f, isGoal));
	}

	void OnLoadingComplete()
	{
		// Started by name so the coroutine is run through Unity's string overload.
		if (mCanBasicTutFirstMatchStart)
		{
			StartCoroutine("ShowFirstTut");
		}
	}

	/// <summary>
	/// Removes the scenario-complete handler unconditionally; removing a delegate that was never
	/// added leaves the event unchanged.
	/// </summary>
	private void UnSubscribeForEvents()
	{
		mIsSubscribed = false;

		ScenarioLogic.OnScenarioStart -= OnScenarioStart;

		Singleton<TutorialManager>.Instance.OnTutorialStarted -= OnTutorialStarted;
		Singleton<TutorialManager>.Instance.OnTutorialFinsihed -= OnTutorialFinished;

		UITurnbased.OnTransitionInStart -= OnTransitionInStart;
		UITurnbased.OnTransitionOutComplete -= OnTransitionOutComplete;

		if (ResourceManager.pUiLoadingScreen != null)
		{
			ResourceManager.pUiLoadingScreen._OnLoadingComplete -= OnLoadingComplete;
		}
		_MatchLogic.scenarioLogic.OnScenarioComplete -= OnScenarioComplete;
	}

	/// <summary>
	/// Runs the first incomplete tutorial among Accuracy, Speed and Curve. Each one picks the
	/// loadout slot with the highest value of that stat, starting from slot 0 and checking only
	/// slots whose UI object is active. It uses strict "&lt;", so ties keep the earlier slot. For
	/// example, accuracies 40, 60, 60 select slot 1.
	/// </summary>
	void StartBallStatsTutorial()
	{
		selectedBall = 0;

		GameItem ballSelected = GSConfiguration.mCatalog.gameItems[UserData.pPlayer.loadout[selectedBall]];

		if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("AccuracyTutorial"))
		{
			for(int i = 1; i < UserData.pPlayer.loadout.Length; i++)
			{
				GameItem ball = GSConfiguration.mCatalog.gameItems[UserData.pPlayer.loadout[i]];

				// Stats are read from the level entry at inventory level minus one, so level 1
				// maps to index 0.
				if (_UIBallLoadOuts.pLoadOuts[i].gameObject.activeInHierarchy && ballSelected.levels[UserData.pPlayer.inventory[ballSelected._id].level - 1].accuracy <
				    ball.levels[UserData.pPlayer.inventory[ball._id].level - 1].accuracy)
				{
					selectedBall = i;
					ballSelected = ball;
				}
			}

			// Swipes are switched off before the tutorial points at the chosen slot's collider.
			_MatchLogic.scenarioLogic.AcceptingSwipes = false;
			Singleton<TutorialManager>.Instance.StartTutorial("AccuracyTutorial", true, _UIBallLoadOuts.pLoadOuts[selectedBall].pCollider);

			// The animation is enabled only while handed to the panel overlay, then disabled and
			// hidden; the finish handler reactivates all three.
			mAnimAccuracy.enabled = true;
			_TutorialPanel.ShowOverlayObjects(new GameObject[] { mAnimAccuracy.gameObject });
			mAnimAccuracy.enabled = false;
			mAnimAccuracy.gameObject.SetActive(false);

			// Keeps swipes locked through the tutorial; the finish handler clears the flag and
			// unhooks.
			mNeedToDisableSwipe = true;
			ScenarioLogic.OnAcceptingSwipes += OnAcceptingSwipes;
		}
		else if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("SpeedTutorial"))
		{
			for(int i = 1; i < UserData.pPlayer.loadout.Length; i++)
			{
				GameItem ball = GSConfiguration.mCatalog.gameItems[UserData.pPlayer.loadout[i]];

				if (_UIBallLoadOuts.pLoadOuts[i].gameObject.activeInHierarchy && ballSelected.levels[UserData.pPlayer.inventory[ballSelected._id].level - 1].speed <
				    ball.levels[UserData.pPlayer.inventory[ball._id].level - 1].speed)
				{
					selectedBall = i;
					ballSelected = ball;
				}
			}


			_MatchLogic.scenarioLogic.AcceptingSwipes = false;
			Singleton<TutorialManager>.Instance.StartTutorial("SpeedTutorial", true, _UIBallLoadOuts.pLoadOuts[selectedBall].pCollider);

			mAnimSpeed.enabled = true;
			_TutorialPanel.ShowOverlayObjects(new GameObject[] { mAnimSpeed.gameObject });
			mAnimSpeed.enabled = false;
			mAnimSpeed.gameObject.SetActive(false);

			mNeedToDisableSwipe = true;
			ScenarioLogic.OnAcceptingSwipes += OnAcceptingSwipes;
		}
		else if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("CurveTutorial"))
		{
			for(int i = 1; i < UserData.pPlayer.loadout.Length; i++)
			{
				GameItem ball = GSConfiguration.mCatalog.gameItems[UserData.pPlayer.loadout[i]];

				if (_UIBallLoadOuts.pLoadOuts[i].gameObject.activeInHierarchy && ballSelected.levels[UserData.pPlayer.inventory[ballSelected._id].level - 1].curve <
				    ball.levels[UserData.pPlayer.inventory[ball._id].level - 1].curve)
				{
					selectedBall = i;
					ballSelected = ball;
				}
			}

			_MatchLogic.scenarioLogic.AcceptingSwipes = false;
			Singleton<TutorialManager>.Instance.StartTutorial("CurveTutorial", true, _UIBallLoadOuts.pLoadOuts[selectedBall].pCollider);

			mAnimCurve.enabled = true;
			_TutorialPanel.ShowOverlayObjects(new GameObject[] { mAnimCurve.gameObject });
			mAnimCurve.enabled = false;
			mAnimCurve.gameObject.SetActive(false);

			// Curve is the last stat tutorial, so the approach handler is no longer needed.
			_MatchLogic.scenarioLogic.player.OnApproachAnimationComplete -= OnApproachComplete;

			mNeedToDisableSwipe = true;
			ScenarioLogic.OnAcceptingSwipes += OnAcceptingSwipes;
		}
	}


	void OnAcceptingSwipes(bool isSwipeAccepted)
	{
		if (isSwipeAccepted && mNeedToDisableSwipe)
		{
			_MatchLogic.scenarioLogic.AcceptingSwipes = false;
		}
	}

	/// <summary>
	/// Opponent turns show the two observer tutorials in sequence. On the player's turn,
	/// "ability_start" follows "match3_start" and freezes the turn timer. "match3_second_shot"
	/// follows once the ability tutorial has finished.
	/// </summary>
	void OnTransitionOutComplete(bool isPlayersTurn)
	{
		if (!isPlayersTurn && !Singleton<TutorialManager>.Instance.IsTutorialComplete("observer_shot1"))
		{
			if (!mIsObserverShot1Done)
			{
				Singleton<TutorialManager>.Instance.StartTutorial("observer_shot1");
				mIsObserverShot1Done = true;
			}
			else if (!mIsObserverShot2Done)
			{
				Singleton<TutorialManager>.Instance.StartTutorial("observer_shot2-2");
				mIsObserverShot2Done = true;
			}
		}
		else if (isPlayersTurn && !Singleton<TutorialManager>.Instance.IsTutorialComplete("ability_start") && !mIsAbilityTutorialDone && mMatch3startDone)
		{
			_MatchLogic.scenarioLogic.AcceptingSwipes = false;
			Singleton<TutorialManager>.Instance.StartTutorial("ability_start");
			StartCoroutine("PauseTimer");
		}
		else if (isPlayersTurn && !Singleton<TutorialManager>.Instance.IsTutorialComplete("match3_second_shot") && !mIsmatch3secondshotDone && mIsAbilityTutorialDone)
		{
			Singleton<TutorialManager>.Instance.StartTutorial("match3_second_shot");
			mIsmatch3secondshotDone = true;
		}
	}

	/// <summary>
	/// Resets the static scenario index to 0. If "Congrats" is complete it becomes -1 and the
	/// tutorial match is torn down instead of initialized.
	/// </summary>
	void CheckForCompletedTutsAndStartAccordingly()
	{
		scenarioToLoad = 0;

		if (Singleton<TutorialManager>.Instance.IsTutorialComplete("Congrats"))
		{
			scenarioToLoad = -1;
			DeInit();
			return;
		}

		if (Instance._BasicsTutorialData != null)
		{
			Instance._MatchLogic.Initialize(Instance._BasicsTutorialData, string.Empty, true);
		}
	}

	/// <summary>
	/// Keeps the hand over the ghost ball by projecting it to screen space with the main camera and
	/// back into the UI camera's world, with z flattened to 0. Without a main camera the screen
	/// origin is used.
	/// </summary>
	void Update()
	{
		if (_TutorialPanel.pHandSwipeSimulator.activeSelf)
		{
			Vector3 posiInScreen = Camera.main == null ? Vector3.zero : Camera.main.WorldToScreenPoint(_MatchLogic.scenarioLogic.player.GhostBallPosition);
			Vector3 posInWorld = UICamera.mainCamera.ScreenToWorldPoint(posiInScreen);
			_TutorialPanel.pHandSwipeSimulator.transform.position = new Vector3(posInWorld.x, posInWorld.y, 0.0f);
		}
	}

	/// <summary>
	/// Finishes "SwipeUp_PVP" if active, hides the hand, starts goal recording and unhooks itself.
	/// </summary>
	void OnKick()
	{
		if (Singleton<TutorialManager>.Instance.IsTutorialActive && Singleton<TutorialManager>.Instance.pActiveTutorialName == "SwipeUp_PVP")
		{
		    Singleton<TutorialManager>.Instance.FinishTutorial("SwipeUp_PVP",true);
		}

		_TutorialPanel.pHandSwipeSimulator.SetActive(false);
		_GoalRecap.StartRecording();
		ScenarioLogic.OnKick -= OnKick;
	}

	/// <summary>
	/// During "shoot_first_shot-2", the kick hides the first-shot texture and hand and shows the
	/// reticle animation. It watches this shot's goal or miss. An incomplete "ReticleInformation"
	/// freezes time until it finishes.
	/// </summary>
	void OnKick(KickData data)
	{
		if (Singleton<TutorialManager>.Instance.pActiveTutorialName == "shoot_first_shot-2")
		{
			FindObjectOfType<BasicTutorialSwipeRestriction>().pTexFirstShot.gameObject.SetActive(false);
			_TutorialPanel.pHandSwipeSimulator.SetActive(false);

			mAnimReticle.enabled = true;

			if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("ReticleInformation"))
			{
				Time.timeScale = 0.0f;
				Singleton<TutorialManager>.Instance.StartTutorial("ReticleInformation");
			}

			Goal.OnMiss += OnMiss;
			Goal.OnGoal += OnGoal;
		}

		// Unhooks after one kick; OnScenarioStart and OnTutorialStarted hook it again.
		ScenarioLogic.OnKick -= OnKick;
	}

	/// <summary>
	/// Goal and miss watchers are one-shot and remove each other.
	/// </summary>
	void OnGoal(Rigidbody obj)
	{
		Goal.OnMiss -= OnMiss;
		Goal.OnGoal -= OnGoal;
	}

	void OnMiss()
	{
		Goal.OnMiss -= OnMiss;
		Goal.OnGoal -= OnGoal;
		// A miss restarts "shoot_first_shot-2", whose start handler shows the hand and hooks the
		// kick again.
		Singleton<TutorialManager>.Instance.StartTutorial("shoot_first_shot-2");
	}

	/// <summary>
	/// Dispatches on the finished tutorial's name; only the first matching branch runs.
	/// </summary>
	void OnTutorialFinished(Tutorial inTutorial)
	{
		if (inTutorial.name == "welcome_msg")
		{
			if (_MatchLogic)
			{
				_MatchLogic.scenarioLogic.StartApproach();
			}
		}
		else if (inTutorial.name == "shoot_first_shot" || inTutorial.name == "curve_intruction-1"
		         || inTutorial.name == "curve_intruction-RemindCurvedLine" || inTutorial.name == "shoot_first_shot-RemindStraightLine")
		{
			_MatchLogic.scenarioLogic.AcceptingSwipes = true;
		}
		else if (inTutorial.name == "Congrats")
		{
			// Marks "equip_new_balls3" complete, saves the restart key, and leaves the tutorial
			// match.
			Data.Persistent.MarkTutorialComplete("equip_new_balls3", true);

			UserData.AddData(_RestartBasicsTutorialKey, true);
			UserData.Save();

			DeInit();
		}
		else if (inTutorial.name == "TutorialvsBot" || inTutorial.name == "match3_start")
		{
			BullyFSM.pInstance.ChangeState("TurnBased");

			if (inTutorial.name == "match3_start")
			{
				mMatch3startDone = true;
			}
		}
		else if (inTutorial.name == "TimeIsRunning")
		{
			if (!string.IsNullOrEmpty(_LastActiveTutorial))
			{
				Singleton<TutorialManager>.Instance.StartTutorial(_LastActiveTutorial);
				_LastActiveTutorial = string.Empty;
			}
		}
		else if (inTutorial.name == "observer_shot2-2")
		{
			// Plays the target's animator events and audible, then waits for the match result to
			// reset the PvP tutorials.
			Audible audible = Singleton<TutorialManager>.Instance.GetTutorial("observer_shot2-2").target.gameObject.GetComponent<Audible>();
			Singleton<TutorialManager>.Instance.GetTutorial("observer_shot2-2").target.gameObject.GetComponent<AnimatorEvents>().TriggerEvents();

			audible.ShowAudibleDescription();
			AudibleManager.Instance.TriggerAudible(audible.pType.Value,false);

			TurnbasedMatchManager.OnMachResultRecieved += OnMatchComplete;
		}
		else if (inTutorial.name == "activate_ability")
		{
			// Releases the swipe lock set at "ability_start", then selects the ball template two
			// parents above the target, which "ability_start" set to loadout slot 0's collider. It
			// also stops the timer pause loop.
			mNeedToDisableSwipe = false;
			ScenarioLogic.OnAcceptingSwipes -= OnAcceptingSwipes;
			_MatchLogic.scenarioLogic.AcceptingSwipes = true;

			Singleton<TutorialManager>.Instance.GetTutorial("activate_ability").target.transform.parent.parent.GetComponent<BallTemplate>().OnSelect();
			mIsAbilityTutorialDone = true;
			StopCoroutine("PauseTimer");
		}
		else if (inTutorial.name == "goal_areas")
		{
			StopCoroutine("ShowGoalVisual");
		}
		else if (inTutorial.name == "shoot_second_shot")
		{
			StopCoroutine("HighlightCorners");
		}
		else if (inTutorial.name == "AccuracyTutorial" || inTutorial.name == "SpeedTutorial" || inTutorial.name == "CurveTutorial")
		{
			// Swaps in the ball chosen by StartBallStatsTutorial, restores the three animations
			// and ends the swipe lock.
			mNeedToDisableSwipe = false;
			_MatchLogic.scenarioLogic.AcceptingSwipes = true;

			_UIBallLoadOuts.SwapBall(selectedBall);

			mAnimCurve.gameObject.SetActive(true);
			mAnimAccuracy.gameObject.SetActive(true);
			mAnimSpeed.gameObject.SetActive(true);

			ScenarioLogic.OnAcceptingSwipes -= OnAcceptingSwipes;

			// Offers "draw_back_pvp" only within the local player's first two shots. With more
			// than 2 seconds left it shows no instructions or mini window. Otherwise, for example
			// at 1.5 seconds, it uses "hurry_up" with the mini window, which makes the start
			// handler show the hand.
			if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("draw_back_pvp"))
			{
				KOTournamentPlayer localPlayer = PlayerManager.GetPlayersAs<KOTournamentPlayer>().Find(p => p.IsLocal);
				if (localPlayer != null && localPlayer.TotalShots <= 2)
				{
					if (_TurnbasedManager.pRemainingTime > 2f)
					{
						Singleton<TutorialManager>.Instance.GetTutorial("draw_back_pvp").Instructions = string.Empty;
						Singleton<TutorialManager>.Instance.GetTutorial("draw_back_pvp")._ShowMiniWindow = false;
					}
					else
					{
						Singleton<TutorialManager>.Instance.GetTutorial("draw_back_pvp").Instructions = "hurry_up";
						Singleton<TutorialManager>.Instance.GetTutorial("draw_back_pvp")._ShowMiniWindow = true;
					}
					Singleton<TutorialManager>.Instance.StartTutorial("draw_back_pvp");
				}
			}
		}
		else if (inTutorial.name == "ReticleInformation")
		{
			// Undoes the time freeze applied when "ReticleInformation" started.
			Time.timeScale = 1.0f;
			mAnimReticle.enabled = false;
		}
	}

	/// <summary>
	/// After the match result, these five tutorials are marked with a false flag and saved, and the
	/// handler unhooks itself.
	/// </summary>
	void OnMatchComplete(BRADADEX.WebService.Rewards reward, bool isLocalPlayerWon)
	{
		Data.Persistent.MarkTutorialComplete("draw_back_pvp", false);
		Data.Persistent.MarkTutorialComplete("TimeIsRunning", false);
		Data.Persistent.MarkTutorialComplete("SwipeUp_PVP", false);
		Data.Persistent.MarkTutorialComplete("observer_shot1", false);
		Data.Persistent.MarkTutorialComplete("observer_shot2-2", false);
		
		UserData.Save();
		TurnbasedMatchManager.OnMachResultRecieved -= OnMatchComplete;
	}

	/// <summary>
	/// Dispatches on the started tutorial's name and then raises OnTutorialStart for every
	/// tutorial.
	/// </summary>
	void OnTutorialStarted(Tutorial inTutorial)
	{
		if (inTutorial.name == "shoot_first_shot" ||
		    inTutorial.name == "curve_intruction-1"
		    || inTutorial.name == "curve_intruction-RemindCurvedLine" ||
		    inTutorial.name == "shoot_first_shot-RemindStraightLine")
		{
			_MatchLogic.scenarioLogic.AcceptingSwipes = false;
		}
		else if (inTutorial.name == "shoot_first_shot-2" || inTutorial.name == "shoot_second_shot")
		{
			// The shooting tutorials show the hand with animation 1 or 2 and hook the kick handler
			// that ends them.
			_TutorialPanel.pHandSwipeSimulator.SetActive(true);

			if (inTutorial.name == "shoot_first_shot-2")
			{
				_TutorialPanel.pHandAnimator.SetInteger("SetTutorial", 1);
				_BasicTutAnimIndex = 1;
			}
			else
			{
				_TutorialPanel.pHandAnimator.SetInteger("SetTutorial", 2);
				_BasicTutAnimIndex = 2;
			}

			ScenarioLogic.OnKick += OnKick;
		}
		else if (inTutorial.name == "curve_intruction-2")
		{
			_TutorialPanel.pHandSwipeSimulator.SetActive(true);
			_TutorialPanel.pHandAnimator.SetInteger("SetTutorial", 3);
			_BasicTutAnimIndex = 3;
		}
		else if (inTutorial.name == "draw_back_pvp")
		{
			if (inTutorial.instructions == "hurry_up")
			{
				_TutorialPanel.pHandSwipeSimulator.SetActive(true);
				_TutorialPanel.pHandAnimator.SetInteger("SetTutorial", 1);
			}
		}
		else if (inTutorial.name == "goal_areas")
		{
			StartCoroutine("ShowGoalVisual");
		}
		else if (inTutorial.name == "match3_second_shot")
		{
			// Finished and marked complete as soon as it starts.
			Singleton<TutorialManager>.Instance.FinishTutorial("match3_second_shot",true);
			Data.Persistent.MarkTutorialComplete("match3_second_shot", true);
		}
		else if (inTutorial.name == "ability_start")
		{
			// Locks swipes and points "activate_ability" at loadout slot 0, which its finish
			// handler selects.
			mNeedToDisableSwipe = true;
			ScenarioLogic.OnAcceptingSwipes += OnAcceptingSwipes;
			_MatchLogic.scenarioLogic.AcceptingSwipes = false;

			Singleton<TutorialManager>.Instance.GetTutorial("activate_ability").target = _UIBallLoadOuts.pLoadOuts[0].pCollider;
		}
		else if (inTutorial.name == "shoot_second_shot")
		{
			StartCoroutine("HighlightCorners");
		}
		else if (inTutorial.name == "goal_areas" || inTutorial.name == "activate_ability")
		{
			mNeedToDisableSwipe = true;
			_MatchLogic.scenarioLogic.AcceptingSwipes = false;
			ScenarioLogic.OnAcceptingSwipes += OnAcceptingSwipes;
		}

		if (OnTutorialStart != null)
		{
			OnTutorialStart();
		}
	}

	/// <summary>
	/// Runs per scenario: clears the recap, hooks the kick handler and records the id.
	/// </summary>
	void OnScenarioStart(string scenarioId, bool inClimaxShot)
	{
		_GoalRecap.Reset();
		ScenarioLogic.OnKick += OnKick;
		mCurScenarioId = scenarioId;

		if (scenarioId == Const_ScenarioFlick)
		{
			mCanBasicTutFirstMatchStart = true;
			if (OnTutorialStart != null)
			{
				OnTutorialStart();
			}
		}
		else if (scenarioId == Const_ScenarioGoal2)
		{
			Singleton<TutorialManager>.Instance.FinishTutorial("shoot_second_shot",true);
		}

		// Until "Congrats", aim values are forced to curve 0.99, accuracy 100 and speed 0.6.
		if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("Congrats"))
		{
            AimControlManager.OnCurveSliderValueChange(0.99f);
            AimControlManager.OnAccuracySliderValueChange(100);
            AimControlManager.OnSpeedValueChanged(0.6f);
		}
	}

	/// <summary>
	/// Replays only when the recap captured something, using a slow-motion transition toward the
	/// goalie's predicted point.
	/// </summary>
	void StartReplay()
	{
		if (_GoalRecap.pCanReplay)
		{
			_Transition.StartSlowMotionTransition(_GoalRecap._Ball.transform, _MatchLogic.scenarioLogic.goalieController.pPredictedPoint);
			_GoalRecap.StartRecap();
		}
	}

	/// <summary>
	/// Waits until the lobby flag is set, then joins or creates a room with these properties and
	/// the arena's player count.
	/// </summary>
	IEnumerator JoinTournament(CGMatchArenaSettings.CGMatchAreana inArena)
	{
		yield return new WaitUntil(() => CGMultiplayerManager.mIsInLobby);

		MatchLogic._StageName = "Street";

		Dictionary<string, object> roomProps = new Dictionary<string, object> { { "MNSL", -1 }, { "MXSL", -2 }, { "SI", inArena._Id }, { "PlayerId", UserData.pPlayer.playerId } };
		CGMultiplayerManager.JoinOrCreateRoom(roomProps, inArena._PlayersCount);
	}

	/// <summary>
	/// Shows each goal visual for one second in order, forever; it is stopped by name when
	/// "goal_areas" finishes.
	/// </summary>
	IEnumerator ShowGoalVisual()
	{
		while (true)
		{
			for (int i = 0; i < _GoalVisual.Length; i++)
			{
				_GoalVisual[i].SetActive(true);
				yield return new WaitForSeconds(1.0f);
				_GoalVisual[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Toggles the corner visual every second until "shoot_second_shot" finishes.
	/// </summary>
	IEnumerator HighlightCorners()
	{
		while (true)
		{
			_GoalVisual[0].SetActive(!_GoalVisual[0].activeSelf);
			yield return new WaitForSeconds(1.0f);
		}
	}

	/// <summary>
	/// After one second, locks swipes and aim controls and starts "welcome_msg"; finishing it
	/// starts the player's approach.
	/// </summary>
	IEnumerator ShowFirstTut()
	{
		yield return new WaitForSeconds(1.0f);
		if (_MatchLogic != null && _MatchLogic.scenarioLogic != null)
		{
			_MatchLogic.scenarioLogic.AcceptingSwipes = false;
		}
		AimControlManager.DisableControlsAndCurveCone();
		Singleton<TutorialManager>.Instance.StartTutorial("welcome_msg");
		_TutMatchAnim.gameObject.SetActive(true);
	}

	/// <summary>
	/// Re-pauses the turn timer at the end of every frame until "activate_ability" finishes.
	/// </summary>
	IEnumerator PauseTimer()
	{
		while (true)
		{
			yield return new WaitForEndOfFrame();
			if (_TurnbasedManager != null)
			{
				_TurnbasedManager.SetTimerPauseState(true);
			}
		}
	}


	/// <summary>
	/// Index of the current basic-tutorial scenario: 0 after PrepareMatch, -1 when skipped, and
	/// raised by one after each goal.
	/// </summary>
	public static int scenarioToLoad = -1;

	/// <summary>
	/// After the delay, a goal picks the next tutorial from scenarioToLoad (0 gives
	/// "shoot_second_shot", 1 gives "curve_intruction-2", 2 gives "Congrats") and loads the
	/// following scenario. For example, a goal at 0 loads scenario 1 and sets the index to 1. A
	/// miss loads nothing.
	/// </summary>
	protected IEnumerator WaitAndStartShotReplay(float waitDelay,bool isGoal)
	{
		yield return new WaitForSeconds(waitDelay);

		if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("Congrats"))
		{
			if (isGoal)
			{
				_TutMatchAnim.SetTrigger("Goal");
				StartReplay();
				_MatchLogic.pScenarioComplete = false;
				if (scenarioToLoad == 0)
				{
					mNextBasicTutToStart = "shoot_second_shot";
				}
				else if (scenarioToLoad == 1)
				{
					mNextBasicTutToStart = "curve_intruction-2";
				}
				else if (scenarioToLoad == 2)
				{
					mNextBasicTutToStart = "Congrats";
				}

				// Starts at -1, so an empty score setup makes every shot count as the top score.
				int highestPointInScoreSetUp = -1;

				for (int i = 0; i < _ScoringSetUp._ScorePoints.Length; i++)
				{
					if (highestPointInScoreSetUp < _ScoringSetUp._ScorePoints[i]._Points)
					{
						highestPointInScoreSetUp = _ScoringSetUp._ScorePoints[i]._Points;
					}
				}

				// A shot scoring at least the top point value gets 2 extra seconds before loading
				// and 1.5 after.
				if (StageManager.matchStateData.GetLastShotScore() >= highestPointInScoreSetUp)
				{
					yield return new WaitForSeconds(2);
				}

				_MatchLogic.LoadScenario(scenarioToLoad + 1);
				scenarioToLoad++;
				if (StageManager.matchStateData.GetLastShotScore() >= highestPointInScoreSetUp)
				{
					yield return new WaitForSeconds(1.5f);
				}
			}

			if (!string.IsNullOrEmpty(mNextBasicTutToStart))
			{
				// Other tutorials clear the slow-motion cameras and recap; "Congrats" instead
				// hides the tutorial match animator.
				if (mNextBasicTutToStart != "Congrats")
				{
					_Transition.DeInitSlowMotionCams();
					_GoalRecap.Reset();
				}
				else
				{
					_TutMatchAnim.gameObject.SetActive(false);
				}
				yield return new WaitForSeconds(0.5f);
				Singleton<TutorialManager>.Instance.StartTutorial(mNextBasicTutToStart);
				mNextBasicTutToStart = string.Empty;
			}
		}
	}
}
