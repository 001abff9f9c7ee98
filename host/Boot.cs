using System;
using System.Collections.Generic;
using BRADADEX.WebService;
using SelneRa;
using SelneRa.SoccerHeroes.Gameplay.Avatar;
using SelneRa.SoccerHeroes.Gameplay.MedalSystem;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	/// <summary>
	/// Plays the Unity player's part: the start-up scene and its missing controller (device login, configuration, user
	/// data, then the level load through "Transition" into "mainscene"), the main scene's objects and its FSM, and the
	/// frames stepped until the FSM shows the main menu.
	/// </summary>
	public static partial class Boot
	{
		public const string StartupLevel = "Startup";
		public const string TransitionLevel = "Transition";
		public const string MainLevel = "mainscene";

		/// <summary>What the start-up path reached; Failure is set when the game took its own failure path.</summary>
		public static string Failure { get; private set; }

		/// <summary>Runs the start until the FSM is in "MainMenu" with the home screen and both bars shown (a new player: the
		/// first-time tutorial match is under way), a failure, or the frame limit; true when either is reached.</summary>
		public static bool Run(int maxFrames)
		{
			Failure = null;
			EngineLoop.Reset();
			PrefabFile.fill = SceneWiring.WirePrefab;
			SceneManager.sceneLoaded -= OnSceneLoaded;
			SceneManager.sceneLoaded += OnSceneLoaded;
			SceneManager.LoadScene(StartupLevel);
			EngineLoop.Step();
			CreateStartupScene();
			EngineLoop.Step();
			// Start-up calls that nothing in the game makes: the quality table (its manager has run Start now) and
			// the medal rule set.
			QualityManager.Init();
			MedalSystemManager.Init();
			Login();
			bool reached = EngineLoop.RunUntil(() => Failure != null || MenuShown || InTutorialMatch, maxFrames) && Failure == null;
			if (Failure != null)
				// The game's failure popup is queued; GuiManager shows it on the next frame.
				EngineLoop.RunUntil(() => Popup != null, 10);
			// The start is over: later scene loads are the game's own.
			SceneManager.sceneLoaded -= OnSceneLoaded;
			return reached;
		}

		/// <summary>The text of the game's popup when one is showing, else null.</summary>
		public static string Popup
		{
			get
			{
				GuiManager gui = Singleton<GuiManager>.Instance;
				if (gui == null || gui.popupPanel == null || !gui.popupPanel.gameObject.activeInHierarchy || gui.popupPanel.lblInfo == null)
					return null;
				return gui.popupPanel.lblInfo.text;
			}
		}

		public static bool InMainMenu
		{
			get { return BullyFSM.pInstance != null && BullyFSM.pInstance.current != null && BullyFSM.pInstance.current.name == States.MainMenu; }
		}

		/// <summary>A new player's first launch: the FSM stays in "Home" while the first-time tutorial match plays, its stage
		/// loaded and the loading screen gone.</summary>
		public static bool InTutorialMatch
		{
			get
			{
				return BullyFSM.pInstance != null && BullyFSM.pInstance.current != null && BullyFSM.pInstance.current.name == States.Home
					&& StageManager.CurrentMatchType == MatchData.Type.FTUE && MatchLogic.pIsMatchOngoing && ResourceManager.pUiLoadingScreen == null;
			}
		}

		/// <summary>The FSM is in "MainMenu" with the home screen and both bars shown.</summary>
		public static bool MenuShown
		{
			get
			{
				return InMainMenu && GuiSingleton<UiMainMenu>.HasInstance() && GuiSingleton<UiMainMenu>.Instance._MainMenu.gameObject.activeInHierarchy
					&& Shown<UiTopBar>() && Shown<UiBottomBar>();
			}
		}

		static bool Shown<T>() where T : GuiSingleton<T>
		{
			T bar = GuiSingleton<T>.Instance;
			return bar != null && bar.gameObject.activeInHierarchy;
		}

		static void CreateStartupScene()
		{
			SceneWiring.Open(StartupLevel, scene =>
			{
				scene.Add<ConnectivityMonitor>("ConnectivityMonitor");
				AddGui(scene);
				// The loading screen fades out once the main menu is shown, then takes itself away.
				UiLoadingScreen loading = scene.Add<UiLoadingScreen>("LoadingScreen");
				loading._Anim3D = scene.Add<Anim3D>("Fade", loading.transform);
				loading._Anim3D._Anims = new List<AnimBase> { new AnimBase { _Name = "FadeIn", _AlphaDuration = 0.5f, _Alpha = AnimationCurve.Linear(0f, 0f, 1f, 1f), _FromAlpha = 1f, _ToAlpha = 0f } };
				loading._Anim3D._OnAnimationDone = new CGAnim3DEvent();
				loading._Anim3D._OnAnimationDone.AddListener((anim, name) => loading.OnAnimComplete(anim));
				scene.Add<QualityManager>("QualityManager");
			});
		}

		/// <summary>GuiManager with its popup and transition panels; the other panels it names are filled in when the scene opens.</summary>
		static void AddGui(SceneWiring.Scene scene)
		{
			GuiManager gui = scene.Add<GuiManager>("[UI]");
			gui.popupPanel = scene.Add<PopupPanel>("PopupPanel", gui.transform);
			gui._TransitionPanel = scene.Add<UiTransitionPanel>("TransitionPanel", gui.transform);
		}

		/// <summary>The start-up controller: login (then the connectivity check), then configuration, then user data, then
		/// the level load.</summary>
		static void Login()
		{
			GSAuthentication.DeviceLogin(loggedIn =>
			{
				if (!loggedIn)
				{
					Failure = "authentication_failed";
					return;
				}
				// Signed in: the periodic check that the server can still be reached.
				ConnectivityMonitor.StartMonitor();
				GSConfiguration.GetConfiguration(configured =>
				{
					if (!configured)
					{
						Failure = "configuration_failed";
						return;
					}
					// The default avatar of a new player is drawn from the article catalogue, so it is built first.
					ArticleCatalogue.Load();
					UserData.Load();
					ResourceManager.LoadLevel(MainLevel);
				});
			});
		}

		static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			if (scene.name == TransitionLevel)
				SceneWiring.Open(TransitionLevel, transition => transition.Add<Transition>("Transition"));
			else if (scene.name == MainLevel)
				SceneWiring.Open(MainLevel, CreateMainScene);
		}

		static void CreateMainScene(SceneWiring.Scene scene)
		{
			// The FSM first: the scene's other objects refer to it.
			BullyFSM fsm = scene.Add<BullyFSM>("FSM");
			HomeLogic home = State<HomeLogic>(scene, fsm, States.Home);
			home.gameObject.AddComponent<WaitList>();
			home._LoginUI = scene.Add<GenericGuiPanel>("LoginUI", home.transform, 0);
			State<MainMenuLogic>(scene, fsm, States.MainMenu);
			LockerRoomLogic lockerRoom = State<LockerRoomLogic>(scene, fsm, States.LockerRoom);
			lockerRoom.lockerRoomCamera = scene.Add<LockerRoomCamera>("LockerRoomCamera", lockerRoom.transform, 0);
			State<CareerMapLogic>(scene, fsm, States.CareerMap);
			State<SinglePlayerLogic>(scene, fsm, States.SinglePlayer);
			PostMatchLogic postMatch = State<PostMatchLogic>(scene, fsm, States.PostMatch);
			postMatch.postMatchPanel = scene.Add<PostMatchPanel>("PostMatchPanel", postMatch.transform, 0);
			State<PostMatchFailLogic>(scene, fsm, States.PostMatchFail);
			State<BlitzLogic>(scene, fsm, States.Blitz);
			State<BlitzPreMatchLogic>(scene, fsm, States.BlitzPreMatch);
			State<MatchSelectLogic>(scene, fsm, States.MatchSelect);
			State<KOTournamentLogic>(scene, fsm, States.KOTournament);
			State<TurnBasedStateLogic>(scene, fsm, States.TurnBased);
			State<PlayWithFriendsStateLogic>(scene, fsm, States.PlayWithFriends);
			State<TurnbasedTargetShootingLogic>(scene, fsm, "TurnbasedTargetShooting");

			AddGui(scene);
			scene.Add<LevelInit>("LevelInit");
			scene.Add<PlayerIOManager>("PlayerIOManager");
			scene.Add<TutorialManager>("TutorialManager");
			scene.Add<StageManager>("StageManager");
			scene.Add<PowerupManager>("PowerupManager", null, 0);
			scene.Add<GachaManager>("GachaManager");
			scene.Add<DailyBagManager>("DailyBagManager");
			scene.Add<CGNotificationManager>("CGNotificationManager");
			scene.Add<FriendManager>("FriendManager");
			// The avatar: the content root that the player world is put under, its managers, and the challengers'
			// prefabs that the challenger mannequin links.
			scene.Add<Transform>("[CONTENT]");
			scene.Add<CatalogueManager>("CatalogueManager");
			scene.Add<JerseyManager>("JerseyManager");
			scene.Add<AvatarManager>("AvatarManager");
			scene.Add<AvPhotoManager>("AvPhotoManager");
			AudioGameplayController audio = scene.Add<AudioGameplayController>("AudioGameplayController");
			// Its background music: a looping source of a blank clip that plays once the scene opens (playOnAwake), silent
			// until the menu fades it in.
			AudioSource music = scene.Add<AudioSource>("BackGroundMusic", audio.transform);
			music.clip = Resources.Load<AudioClip>("audio/BackGroundMusic");
			music.loop = true;
			music.volume = 0f;
			audio._BackGroundMusicObj = music.gameObject;
			scene.Add<UserNotifyManager>("UserNotifyManager");
			scene.Add<SpecialOfferPopupManager>("SpecialOfferPopupManager");
			scene.Add<SalePromoManager>("SalePromoManager");
			// Its renderers are the current player's, found when the player is picked.
			scene.Add<Mannequin>("Mannequin", null, 0);
			ChallengerMannequin challengers = scene.Add<ChallengerMannequin>("ChallengerMannequin");
			challengers._MaleChallengerPrefab = Resources.Load<GameObject>("challenger/Challenger_Male");
			challengers._FemaleChallengerPrefab = Resources.Load<GameObject>("challenger/Challenger_Female");
			PlayerModelAligner aligner = scene.Add<PlayerModelAligner>("PlayerModelAligner");
			aligner._WinAnims = new[] { "Win" };
			aligner._LostAnims = new[] { "Lose" };
			UiMainMenu mainMenu = scene.Add<UiMainMenu>("UiMainMenu");
			// The store page is a widget: the menu's grid takes its cell width from it.
			mainMenu._StoreTransform = scene.Add<UIWidget>("StoreTransform", mainMenu.transform).transform;
			// The home screen is the one shown when the scene opens.
			mainMenu._MainMenu = scene.Add<MainScreen>("MainScreen", mainMenu.transform);
			mainMenu._MainMenu.isShown = true;
			mainMenu._Store = scene.Add<UIStore>("Store", mainMenu.transform);
			mainMenu._Store._CardPrefab = CardTemplate(scene, mainMenu._Store.transform);
			mainMenu._Inventory = scene.Add<UIInventory>("Inventory", mainMenu.transform);
			mainMenu._Inventory._CardPrefab = CardTemplate(scene, mainMenu._Inventory.transform);
			scene.Add<UiTopBar>("UiTopBar");
			UiBottomBar bottomBar = scene.Add<UiBottomBar>("UiBottomBar");
			// Its notification badges show their count in a label inside the badge.
			bottomBar._BallNotification = Badge(scene, bottomBar.transform, "BallNotification");
			bottomBar._LockeroomNotification = Badge(scene, bottomBar.transform, "LockeroomNotification");

			// The objects of each part of the game, in a file of its own (Boot.<part>.cs).
			AddHome(scene);
			AddCareer(scene);
			AddVersus(scene);
			AddStore(scene);
			AddSocial(scene);
			AddSingle(scene);
		}

		static partial void AddHome(SceneWiring.Scene scene);
		static partial void AddCareer(SceneWiring.Scene scene);
		static partial void AddVersus(SceneWiring.Scene scene);
		static partial void AddStore(SceneWiring.Scene scene);
		static partial void AddSocial(SceneWiring.Scene scene);
		static partial void AddSingle(SceneWiring.Scene scene);

		/// <summary>A card template as the store and the inventory carry it: one settings entry per kind of card (every
		/// option off) and one colour entry per rarity.</summary>
		static UICard CardTemplate(SceneWiring.Scene scene, Transform parent)
		{
			UICard card = scene.Add<UICard>("CardPrefab", parent);
			card._CardData = new List<UICard.CardData>();
			foreach (UICard.CardName kind in Enum.GetValues(typeof(UICard.CardName)))
				card._CardData.Add(new UICard.CardData { _Name = kind });
			card._CardColorData = new List<UICard.CardColorData>();
			foreach (Rarity rarity in Enum.GetValues(typeof(Rarity)))
				card._CardColorData.Add(new UICard.CardColorData { _Rarity = rarity });
			return card;
		}

		static UISprite Badge(SceneWiring.Scene scene, Transform parent, string name)
		{
			UISprite badge = scene.Add<UISprite>(name, parent);
			scene.Add<UILabel>("Count", badge.transform);
			return badge;
		}

		static T State<T>(SceneWiring.Scene scene, BullyFSM fsm, string name) where T : Component
		{
			return scene.Add<T>(name, fsm.transform, 0);
		}
	}
}
