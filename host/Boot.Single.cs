using System.Linq;
using TalmeVia.GamePlay.RecapCapture;
using TalmeVia.GamePlay.Transition;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// The single-player modes' part of the main scene beside the career's rig: the boosters' effects that need more than
	/// their class, the first-time tutorial match, the free-kick mini game and the goal's replay.
	/// </summary>
	public static partial class Boot
	{
		static partial void AddSingle(SceneWiring.Scene scene)
		{
			MultiBallExtras(Part<PowerupManager>(scene).powerupPrefabs[(int)PowerupType.MultiBall].GetComponent<MultiBall>());
			AddTutorialMatch(scene);
			AddFreeKick(scene);
			// The blitz pre-match's Play button, on its state: off until the pre-match runs.
			BlitzPreMatchLogic preMatch = Part<BlitzPreMatchLogic>(scene);
			preMatch._PlayBtn = scene.Add<UIButton>("PlayButton", preMatch.transform);
			preMatch._PlayBtn.gameObject.AddComponent<BoxCollider>();
			preMatch._PlayBtn.gameObject.SetActive(false);
		}

		/// <summary>
		/// The free-kick mini game: its scenarios, and the currency items its scenarios place, whose pick-up is a child
		/// of the item (as the free kick looks for it).
		/// </summary>
		static void AddFreeKick(SceneWiring.Scene scene)
		{
			Part<FreeKickManager>(scene)._Scenarios = Resources.LoadAll<ScenarioData>("freekick").ToList();
			foreach (QuestItemBundlePath item in Part<QuestManager>(scene)._QuestItemBundlePaths)
				if (item._Type == CollectibleType.GAME_CURRENCY || item._Type == CollectibleType.CASH_CURRENCY)
					item._BundlePath = "collectibles/CurrencyCollectible";
		}

		/// <summary>
		/// The first-time tutorial match: its match data (the basics' three shots on the tutorial stage), the scoring it
		/// reads, the overlay with the hand that shows the swipe, the goal areas it blinks, the lines a shot is to follow,
		/// and the goal's replay.
		/// </summary>
		static void AddTutorialMatch(SceneWiring.Scene scene)
		{
			TutorialMatchManager tutorial = scene.Add<TutorialMatchManager>("TutorialMatchManager");
			// The versus match's manager and ball loadouts are the turn-based rig's (the manager names itself when it wakes).
			scene.Leave(tutorial, "_TurnbasedManager");
			tutorial._UIBallLoadOuts = Part<UITurnbased>(scene)._LoadOutsUI;
			tutorial._BasicsTutorialData = Resources.Load<MatchData>("ftue/BasicsTutorial");
			tutorial._BasicsTutorialData.scenarios = Resources.LoadAll<ScenarioData>("ftue/basics").ToList();
			// The onboarding's two matches against a bot (the bot tutorial, then the ability tutorial) play the bots' scenarios.
			tutorial._BotTutorialData = Resources.Load<MatchData>("ftue/BotTutorial");
			tutorial._AbilityTutorialData = Resources.Load<MatchData>("ftue/AbilityTutorial");
			tutorial._BotTutorialData.scenarios = Resources.LoadAll<ScenarioData>("ftuebotscenarios").ToList();
			tutorial._AbilityTutorialData.scenarios = Resources.LoadAll<ScenarioData>("ftuebotscenarios").ToList();
			tutorial._ScoringSetUp = Resources.Load<ScoringSetup>("configassets/ScoringSystem");
			// The overlay is off until a new player's match shows it; so is the hand inside it.
			tutorial._TutorialPanel = scene.Add<UITutorialPanel>("TutorialPanel", Part<GuiManager>(scene)._StatePanels);
			tutorial._TutorialPanel.gameObject.SetActive(false);
			tutorial._TutorialPanel._HandSwipeSimulator = Node("HandSwipeSimulator", tutorial._TutorialPanel.transform, Vector3.zero).gameObject;
			tutorial._TutorialPanel._HandAnimator = tutorial._TutorialPanel._HandSwipeSimulator.AddComponent<Animator>();
			tutorial._TutorialPanel._HandSwipeSimulator.SetActive(false);
			// The goal areas in the order corner, good, bad.
			tutorial._GoalVisual = new[] { "Corner", "Good", "Bad" }.Select(area => Node(area, tutorial.transform, Vector3.zero).gameObject).ToArray();
			foreach (GameObject area in tutorial._GoalVisual)
				area.SetActive(false);
			tutorial._TutMatchAnim = Node("TutorialMatchAnim", tutorial.transform, Vector3.zero).gameObject.AddComponent<Animator>();
			scene.Add<BasicTutorialSwipeRestriction>("BasicTutorialSwipeRestriction", tutorial._TutorialPanel.transform);
			tutorial._GoalRecap = GoalReplay(scene);
			tutorial._Transition = SlowMotionCameras(scene);

			// The basics tutorial's flow (avatar selection, then the guided match and the bots' first matches), with the
			// same match data; its match logic and wait list are the scene's.
			SHBasicsTutorialFlowManager basics = scene.Add<SHBasicsTutorialFlowManager>("SHBasicsTutorialFlowManager");
			basics._BasicsTutorialData = tutorial._BasicsTutorialData;
			// Its wait list holds no level load back: the first launch's match is the tutorial match manager's.
			basics._TutWait = scene.Add<SHTutorialWaitList>("TutWait", basics.transform);
			basics._TutWait._IsReady = true;

			// Its steps: the welcome shows for a while, then the first shot's lesson with the hand; after the three goals
			// the congratulations show for a while and lead to the menu.
			TutorialManager tutorials = Part<TutorialManager>(scene);
			Tutorial welcome = tutorials.GetTutorial("welcome_msg");
			welcome.time = 2f;
			welcome.nextTutorialName = "shoot_first_shot-2";
			tutorials.GetTutorial("Congrats").time = 2f;

			// The start-up's last step: once the level is ready, a new player's loading screen runs to its end, which
			// starts the tutorial match's first step.
			LevelInit.OnLevelReady -= FinishLoading;
			LevelInit.OnLevelReady += FinishLoading;
		}

		static void FinishLoading(string level)
		{
			LevelInit.OnLevelReady -= FinishLoading;
			if (!InMainMenu && SelneRa.ResourceManager.pUiLoadingScreen != null)
				SelneRa.ResourceManager.pUiLoadingScreen.Destroy();
		}

		/// <summary>The goal's replay: the ball it moves along the recorded flight, kept off until it plays.</summary>
		static GoalRecap GoalReplay(SceneWiring.Scene scene)
		{
			GoalRecap recap = Shared<GoalRecap>(scene, "GoalRecap");
			if (recap._Ball == null)
			{
				GameObject ball = Node("RecapBall", recap.transform, Vector3.zero).gameObject;
				ball.AddComponent<SphereCollider>().radius = 0.11f;
				ball.AddComponent<Rigidbody>().isKinematic = true;
				recap._Ball = ball.AddComponent<MeshRenderer>();
				// The replay's pace in recorded steps (one a frame, 60 a second) a second: the flight at 0.3 of its speed.
				Inspector(recap, "mSlowMoSpeed", 18f);
			}
			return recap;
		}

		/// <summary>The replay's cameras: three rigs round the goal (left, above, right), the one nearest where the ball
		/// lands takes the slow-motion camera and circles the ball.</summary>
		static TurnbasedTransition SlowMotionCameras(SceneWiring.Scene scene)
		{
			TurnbasedTransition transition = Shared<TurnbasedTransition>(scene, "TurnbasedTransition");
			if (transition._SlowMotionTransitionCameras == null || transition._SlowMotionTransitionCameras.Length == 0)
			{
				transition._SlowMotionTransitionCameras = new[] { new Vector3(-6f, 1.5f, -6f), new Vector3(0f, 4f, -8f), new Vector3(6f, 1.5f, -6f) }.Select((at, i) =>
				{
					Transform rig = Node("SlowMotionRig" + (i + 1), transition.transform, at);
					Node("Mount", rig, Vector3.zero);
					rig.gameObject.SetActive(false);
					return rig;
				}).ToArray();
			}
			return transition;
		}

		/// <summary>The multi-ball's two extra balls, which ride small on either side of the ball until the kick, and its
		/// effect.</summary>
		static void MultiBallExtras(MultiBall multi)
		{
			multi.vfxObject = Node("Vfx", multi.transform, Vector3.zero).gameObject;
			multi.ballATarget = Node("BallATarget", multi.transform, new Vector3(-0.4f, 0f, 0f));
			multi.ballBTarget = Node("BallBTarget", multi.transform, new Vector3(0.4f, 0f, 0f));
			multi.extraBallA = ExtraBall("ExtraBallA", multi.transform);
			multi.extraBallB = ExtraBall("ExtraBallB", multi.transform);
		}

		static CollisionAnnouncer ExtraBall(string name, Transform parent)
		{
			GameObject ball = Node(name, parent, Vector3.zero).gameObject;
			ball.AddComponent<SphereCollider>().radius = 0.11f;
			ball.AddComponent<Rigidbody>().isKinematic = true;
			ball.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
			return ball.AddComponent<CollisionAnnouncer>();
		}
	}
}
