using System;
using BRADADEX.WebService;
using SelneRa;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	/// <summary>
	/// Plays the Unity player's part: the start-up scene and its missing controller (device login, configuration, user
	/// data, then the level load through "Transition" into "mainscene"), the main scene's objects and its FSM, and the
	/// frames stepped until the FSM shows the main menu.
	/// </summary>
	public static class Boot
	{
		public const string StartupLevel = "Startup";
		public const string TransitionLevel = "Transition";
		public const string MainLevel = "mainscene";

		/// <summary>What the start-up path reached; Failure is set when the game took its own failure path.</summary>
		public static string Failure { get; private set; }

		/// <summary>Runs the start until the FSM is in "MainMenu", a failure, or the frame limit; true when the menu is reached.</summary>
		public static bool Run(int maxFrames)
		{
			Failure = null;
			EngineLoop.Reset();
			SceneManager.sceneLoaded -= OnSceneLoaded;
			SceneManager.sceneLoaded += OnSceneLoaded;
			SceneManager.LoadScene(StartupLevel);
			EngineLoop.Step();
			CreateStartupScene();
			EngineLoop.Step();
			Login();
			return EngineLoop.RunUntil(() => Failure != null || InMainMenu, maxFrames) && Failure == null;
		}

		public static bool InMainMenu
		{
			get { return BullyFSM.pInstance != null && BullyFSM.pInstance.current != null && BullyFSM.pInstance.current.name == States.MainMenu; }
		}

		static void CreateStartupScene()
		{
			SceneWiring.Create<ConnectivityMonitor>("ConnectivityMonitor");
			CreateGui();
			SceneWiring.Create<UiLoadingScreen>("LoadingScreen");
			SceneWiring.Create<QualityManager>("QualityManager");
		}

		static void CreateGui()
		{
			GameObject root = new GameObject("[UI]");
			root.SetActive(false);
			GuiManager gui = root.AddComponent<GuiManager>();
			gui.popupPanel = SceneWiring.Create<PopupPanel>("PopupPanel", root.transform);
			gui._TransitionPanel = SceneWiring.Create<UiTransitionPanel>("TransitionPanel", root.transform);
			SceneWiring.Wire(gui, 2);
			root.SetActive(true);
		}

		/// <summary>The start-up controller: login, then configuration, then user data, then the level load.</summary>
		static void Login()
		{
			GSAuthentication.DeviceLogin(loggedIn =>
			{
				if (!loggedIn)
				{
					Failure = "authentication_failed";
					return;
				}
				GSConfiguration.GetConfiguration(configured =>
				{
					if (!configured)
					{
						Failure = "configuration_failed";
						return;
					}
					UserData.Load();
					ResourceManager.LoadLevel(MainLevel);
				});
			});
		}

		static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			if (scene.name == TransitionLevel)
				SceneWiring.Create<Transition>("Transition");
			else if (scene.name == MainLevel)
				CreateMainScene();
		}

		static void CreateMainScene()
		{
			CreateGui();
			SceneWiring.Create<PlayerIOManager>("PlayerIOManager");
			SceneWiring.Create<TutorialManager>("TutorialManager");
			SceneWiring.Create<StageManager>("StageManager");
			SceneWiring.Create<PowerupManager>("PowerupManager");
			SceneWiring.Create<GachaManager>("GachaManager");
			SceneWiring.Create<CGNotificationManager>("CGNotificationManager");
			SceneWiring.Create<FriendManager>("FriendManager");
			SceneWiring.Create<UiTopBar>("UiTopBar");
			SceneWiring.Create<UiBottomBar>("UiBottomBar");
			SceneWiring.Create<UiMainMenu>("UiMainMenu");

			GameObject fsm = new GameObject("FSM");
			fsm.SetActive(false);
			fsm.AddComponent<BullyFSM>();
			State<HomeLogic>(fsm, States.Home).gameObject.AddComponent<WaitList>();
			State<MainMenuLogic>(fsm, States.MainMenu);
			State<LockerRoomLogic>(fsm, States.LockerRoom);
			State<CareerMapLogic>(fsm, States.CareerMap);
			State<SinglePlayerLogic>(fsm, States.SinglePlayer);
			State<PostMatchLogic>(fsm, States.PostMatch);
			State<PostMatchFailLogic>(fsm, States.PostMatchFail);
			State<BlitzLogic>(fsm, States.Blitz);
			State<BlitzPreMatchLogic>(fsm, States.BlitzPreMatch);
			State<MatchSelectLogic>(fsm, States.MatchSelect);
			State<KOTournamentLogic>(fsm, States.KOTournament);
			State<TurnBasedStateLogic>(fsm, States.TurnBased);
			State<PlayWithFriendsStateLogic>(fsm, States.PlayWithFriends);
			State<TurnbasedTargetShootingLogic>(fsm, "TurnbasedTargetShooting");
			fsm.SetActive(true);
		}

		static T State<T>(GameObject fsm, string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(fsm.transform, false);
			T state = go.AddComponent<T>();
			SceneWiring.Wire(state, 1);
			return state;
		}
	}
}
