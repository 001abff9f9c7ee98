/*
 * Runs the main menu panel, which lays out the store, inventory, main menu, locker room and league
 * screens as cells of one horizontal grid. Switching screens slides the grid with a spring,
 * cross-fades a background material between two textures, shows or hides the player mannequin and
 * fires camera animator triggers. mEndScreenType holds the target screen as soon as ShowScreenType
 * picks it, and mStartScreenType only takes that value in OnSpringEffectFinish, once the slide
 * ends. At startup, Awake subscribes to services and Start parents the screens; when configuration
 * arrives, OnMainSceneLoaded is queued through AddListener. Each OnShown refreshes badges,
 * streaks, achievements and the bag icon, then walks the tutorial chain in CheckForTutorials.
 * Update keeps the grid laid out, alternates the bag and free-cash icons, and eases the player
 * back after a swipe.
 */
using static Data;
using BRADADEX.WebService;
using System;
using System.Collections;
using System.Collections.Generic;
using SelneRa;
using SelneRa.Facebook;
using SelneRa.Gameplay.Achievements;
using SelneRa.Networking;
using SelneRa.SoccerHeroes.BagSlot.UI;
using UnityEngine;
using UnityEngine.Events;

public class UiMainMenu : GuiSingleton<UiMainMenu>
{
	/// <summary>
	/// ShowScreenType raises OnScreenChanged as soon as the target is chosen. OnScreenLoaded fires
	/// later, when the spring slide finishes, or from Show when the panel object is still inactive.
	/// </summary>
	public Action<MainScreenType> OnScreenChanged;
	public Action<MainScreenType> OnScreenLoaded;
	/// <summary>
	/// Static, so callers can queue callbacks before an instance exists. OnSpringEffectFinish
	/// invokes the queued callbacks once and then clears the whole queue.
	/// </summary>
	private static Action OnShownUI = null;

	public UIStore _Store;
	
	public MainScreen _MainMenu;
	
	public UIInventory _Inventory;
	public LockerRoomPanel _LockerRoomPanel;
	public UILeagueLeaderBoard _LeaderBoard;

	public Transform _StoreTransform;
	public Transform _MainMenuTransform;
	public Transform _InventoryTransform;
	public Transform _LockerRoomPanelTransform;
	public Transform _LeaguePanelTransform;

	public UIGrid _Grid;

	public Texture2D _BlurredBackgroundTexture;
	public Texture2D _BackgroundTexture;
	public Texture2D _LockerRoomTexture;

	public Texture2D _BackgroundGroundTexture;
	public Texture2D _LockerRoomGroundTexture;

	public MeshRenderer _BottomGroundShadow;
	public MeshRenderer _BackgroundMesh;

	/// <summary>
	/// Seconds between flips of mShowBagForCurrentVisit in Update; with 5, the bag and the
	/// free-cash button swap every 5 s. A value of 0 or less stops the flipping entirely.
	/// </summary>
	public float _BonusBagIntervalCheck = 5;
	/// <summary>
	/// The two swipe fields below are read by CheckForSwipeReset: the first is how long the player
	/// must stay still before the rotation resets, the second is the lerp rate of that reset.
	/// </summary>
	public float _ResetDelayForSwipe = 2f;
	public float _ResetSwipeSpeed = 2f;
	public float _RefreshTime = 1f;

	public UILabel _CareerProgress;

	public UIProgressBar _SagaBar;

	public GameObject _FriendsDefaultSubText;

	public Anim3D _KOTournamentLockedAnim;
	public Anim3D _KOTournamentUnlockedAnim;
	public UISprite _KOTournamentUnlocked;
	public UILabel _KOTournamentDescText;

	public Anim3D _CareerLockedAnim;
	public Anim3D _CareerUnlockedAnim;
	public UISprite _CareerUnlocked;
	public UILabel _CareerDescText;

	public UILabel _LBTimerWidget;

	public ModeUnlockPopUp _ModeUnlockPopUp;

	public UIButton _FreeCashVideoAdBtn;

	public CGWidget _MiniGameNotification;
	public CGWidget _TournamentNotificationWidget;
	public CGWidget _OpenChallengesWidget;
	public CGWidget _KOTournamentLocked;
	public CGWidget _CareerLocked;

	public Anim3D _ChallengeFriendsActiveAnim;
	public Anim3D _MiniGameActiveAnim;
	public Anim3D _vsFrindsBtnAnim;
	public Anim3D _CareerModeBtnAnim;
	public Anim3D _BagAnim3D;

	public CGWidget _SpecialOffersCount;

	public UIModeSelect _ModeSelect;

	public UiTieredSpender _TieredSepnder;

	public Transform _PlayerPosition_9_16;
	public Transform _PlayerPosition_3_4;
	public Transform _PlayerPosition_iPhoneX;

	/// <summary>
	/// NONE means no screen is settled. Start, Hide and OnPlayImmediateClick set it, so the next
	/// ShowScreenType to any real screen never takes its same-screen early return.
	/// </summary>
	public enum MainScreenType
	{
		STORE,
		INVENTORY,
		MAINMENU,
		LOCKERROOM,
		LEAGUE,
		NONE
	}

	/// <summary>
	/// Live countdown for the bag flip. It restarts from _BonusBagIntervalCheck after each flip and
	/// on every OnShown.
	/// </summary>
	private float mBonusBagIntervalCheck;

	public bool _ModeChangedInSession;

	[HideInInspector]
	public bool _LastShownVsStageUI = false;

	[HideInInspector]
	public bool _LastShownTournamentUI = false;

	[HideInInspector]
	public bool updatePic = false;

	/// <summary>
	/// Read from PlayerPrefs with int.MaxValue as the default, so int.MaxValue means no rank has
	/// been stored yet.
	/// </summary>
	private int mPlayerLBRank = int.MaxValue;

	private float mRefreshTIme;

	public MainScreenType pStartScreenType
	{
		get
		{
			return mStartScreenType;
		}
	}

	public MainScreenType pEndScreenType
	{
		get
		{
			return mEndScreenType;
		}
	}

	private UiModeSelection mModeSelection;

	public bool _IsFreeSpinAvailable;

	private bool mFreeKickAvailable;

	private CGTournamentsList mTournamentsSetting;

	private ParticleSystem dailyRewardVFX;

	private Transform mCurrentScreenTransform;

	private MainScreenType mStartScreenType;

	private MainScreenType mEndScreenType;

	/// <summary>
	/// Set by Show and consumed once by ShowMainMenuAnimation, so the top and bottom bars animate
	/// in only once per Show.
	/// </summary>
	private bool mShowTopBottomAnim;

	/// <summary>
	/// True shows the bag icon and false shows the free-cash button. It is set back to true on an
	/// animated Hide and when the out-animation completes, so every visit starts with the bag.
	/// </summary>
	private bool mShowBagForCurrentVisit = true;

	/// <summary>
	/// Starts true, so the mini-game active animation cannot play until HandleOnMiniGameActivated
	/// reports that the cooldown has ended.
	/// </summary>
	private bool mIsInCooldown = true;

	/// <summary>
	/// Records the last bag animation played, so CheckBagStatus does not restart the same animation
	/// on every flip.
	/// </summary>
	private string mLastAnimPlayedOnBagIcon = string.Empty;

	/// <summary>
	/// If the menu already exists and is shown, the callback runs at once; otherwise it waits in
	/// OnShownUI for the next spring finish. A null callback is ignored.
	/// </summary>
	public static void AddListener(Action callback)
	{
		if (callback == null)
		{
			return;
		}

		if (GuiSingleton<UiMainMenu>.HasInstance() && GuiSingleton<UiMainMenu>.Instance.isShown)
		{
			callback();
		}
		else
		{
			OnShownUI += callback;
		}
	}

	public static void RemoveListener(Action callback)
	{
		OnShownUI -= callback;
	}

	/// <summary>
	/// Hooks the panel into localization, friends, notifications, login, ads, the state machine and
	/// platform sign-in, and seeds the countdowns from their inspector values.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		// Delegate.Combine appends OnLanguageChange to the existing localization notifications
		// instead of replacing them.
		Localization.onLocalize = (Localization.OnLocalizeNotification)Delegate.Combine(Localization.onLocalize, new Localization.OnLocalizeNotification(this.OnLanguageChange));

		mBonusBagIntervalCheck = _BonusBagIntervalCheck;
		MultiplayerBotManager.pInstance.Init();

		FriendManager.OnFriendStatusChangedEvent += OnFriendStatusChange;
		mPlayerLBRank = PlayerPrefs.GetInt("PlayerLBRank", int.MaxValue);
		// With no stored rank and zero medals, posts a medal count of 0 to the all-time
		// leaderboard.
		if (mPlayerLBRank == int.MaxValue && UserData.pInstance.CurrentMedals == 0)
	    {
	        WSLeague.PostToGlobalLeaderboard(null, WSLeague.pAllTimeLeaderboard, UserData.pInstance.CurrentMedals);
	    }

		Singleton<CGNotificationManager>.Instance.OnUpdateChallengesCount += HandelOnChallengesCountUpdated;
		// The login handler is an anonymous lambda, so it cannot be removed later by reference.
		// Only a successful login re-initialises multiplayer.
		FacebookManager.Instance.OnLogin += ( bool loggedIn) =>
	    {
	        if (loggedIn)
        		CGMultiplayerManager.ReInit();
	    };
		CGAdManager.OnRewardingFromOfferwall += OnOfferwallRewards;
		RenbevikAdManager.OnInterstitialsClosed += HandleOnInterstitialClosed; 
		CGSocialPlayServices.Activate();
		// Android always authenticates. iPhone authenticates only when the stored
		// DidPlayerLoggedIntoGC flag is 1.
		if ((Application.platform == RuntimePlatform.IPhonePlayer && PlayerPrefs.GetInt("DidPlayerLoggedIntoGC", 0) == 1)
				|| Application.platform == RuntimePlatform.Android)
		{
			CGSocialPlayServices.Authenticate(OnGooglePlayServiceAuthenticated);
		}
		QualityManager._CanChangeQuality = true;

		BullyFSM.pInstance.OnStateChange += OnChangingState;

		mResetDelayForSwipe = _ResetDelayForSwipe;
	}

	private void HandleOnInterstitialClosed(AdState inState)
	{
		UiLoadingCursor.Show(false);
	}

	/// <summary>
	/// Parents each screen under its grid slot and resets its scale. The four main screens get a
	/// local position of Vector3.one, while the locker room is zeroed.
	/// </summary>
	private void Start()
	{
		mUIGameInfoNotification.Initialize();
		_Store.transform.parent = _StoreTransform;
		_Inventory.transform.parent = _InventoryTransform;
		_MainMenu.transform.parent = _MainMenuTransform;
		_LeaderBoard.transform.parent  = _LeaguePanelTransform;
		if (_LockerRoomPanel != null)
		{
			_LockerRoomPanel.transform.parent = _LockerRoomPanelTransform;
			_LockerRoomPanel.transform.localPosition = Vector3.zero;
			_LockerRoomPanel.transform.localScale = Vector3.one;
		}
		_Store.transform.localScale = Vector3.one;
		_Inventory.transform.localScale = Vector3.one;
		_MainMenu.transform.localScale = Vector3.one;
		_LeaderBoard.transform.localScale = Vector3.one;
		_Store.transform.localPosition = Vector3.one;
		_Inventory.transform.localPosition = Vector3.one;
		_MainMenu.transform.localPosition= Vector3.one;
		_LeaderBoard.transform.localPosition= Vector3.one;

		// Set to NONE so the first ShowScreenType compares against no settled screen.
		mStartScreenType = MainScreenType.NONE;

		GachaManager.pInstance.OnGachaTutorialComplete += OnGachaTutorialComplete;
		GSConfiguration.AddConfigLoadedListener(OnConfigLoaded);

		UserData.OnFacebookLinkedWithGamesparks += OnFacebookLinkedWithGamesparks;
	}

	/// <summary>
	/// Reapplies the mannequin outfit after the account link, then unsubscribes itself so it runs
	/// only once.
	/// </summary>
	private void OnFacebookLinkedWithGamesparks()
	{
		_Inventory.OnLeaveInventory();
		if (Singleton<Mannequin>.Instance != null)
		{
			Singleton<Mannequin>.Instance.LoadQueuedOutfit(Singleton<Mannequin>.Instance.GetOutfitData(), null);
		}

		UserData.OnFacebookLinkedWithGamesparks -= OnFacebookLinkedWithGamesparks;
	}

	/// <summary>
	/// A null catalog does nothing. While a tutorial is active, the store and inventory are not
	/// preloaded here.
	/// </summary>
	private void OnConfigLoaded(Catalog catalog)
	{
		if (catalog != null)
		{
			AddListener(OnMainSceneLoaded);
			if (Singleton<TutorialManager>.Instance.IsTutorialActive == false)
			{
				_Store.LoadStoreWithType(StoreType.NONE);
				_Inventory.Initialize();
			}
			
		}
	}

	/// <summary>
	/// Reached through AddListener, so it runs only after the menu is shown or the first spring
	/// slide finishes.
	/// </summary>
	private void OnMainSceneLoaded()
	{
		StartGachaWaitApiTut();
		_LockerRoomPanel.gameObject.SetActive(true);
		AdjustGridAfterSomeDelay();

		BotNames.GetBotNames(BotNamesReceived);
	}
	/// <summary>
	/// Refreshes the anchors of every widget under the grid, inactive ones included, and then sets
	/// the cell width to the store slot's width, so each screen fills exactly one cell.
	/// </summary>
	private void AdjustGridAfterSomeDelay()
	{
		var widgets = _Grid.GetComponentsInChildren<UIWidget>(true);
		if (widgets != null && widgets.Length > 0)
		{
			for (int _i = 0; _i < widgets.Length; _i++)
			{
				(widgets[_i] as UIWidget).ResetAndUpdateAnchors();
			}
		}

		_Grid.cellWidth = _StoreTransform.GetComponent<UIWidget>().width;
		// OnGridReposition is a one-shot handler. repositionNow makes the grid lay out its cells
		// again, which then triggers it.
		_Grid.onReposition += OnGridReposition;
		_Grid.repositionNow = true;

		PlacePlayerOnMarker();
	}

	/// <summary>
	/// Outside tutorials the grid springs onto the main menu at strength 100. During a tutorial the
	/// slide is skipped and the finish logic runs directly.
	/// </summary>
	private void OnGridReposition()
	{
		if (Singleton<TutorialManager>.Instance.IsTutorialActive == false)
		{
			StartSpringEffect(_MainMenu.transform, 100);
		}
		else
		{
			OnSpringEffectFinish();
		}
		_Grid.onReposition -= OnGridReposition;
	}

	/// <summary>
	/// Computes the grid offset that centres the given screen. The screen is briefly reparented to
	/// this panel so its localPosition is in this panel's space, and the offset is the negated
	/// position plus the grid's current x. For example, a screen at x 720 with the grid at x 0
	/// gives a target of x -720. y is zeroed so the slide is purely horizontal.
	/// </summary>
	private void StartSpringEffect(Transform _transform, float strength)
	{
		Transform _saveParent = _transform.parent;
		_transform.parent = transform;
		Vector3 _saveEffectPosition = Vector3.zero;
		_saveEffectPosition = Vector3.zero - _transform.localPosition;
		_saveEffectPosition += Vector3.right * _Grid.transform.localPosition.x;
		_saveEffectPosition.y = 0;
		SpringPanel.Begin(_Grid.gameObject, _saveEffectPosition, strength);
		// Picks up the SpringPanel that Begin placed on the grid, so this method runs when the
		// slide ends.
		GetComponentInChildren<SpringPanel>().onFinished = OnSpringEffectFinish;
		_transform.parent = _saveParent;
	}

	/// <summary>
	/// Settles the transition. It reports the loaded screen and then copies the target into
	/// mStartScreenType; the leave hooks in ShowScreenType compare against this settled value.
	/// </summary>
	private void OnSpringEffectFinish()
	{
		if (OnScreenLoaded != null)
		{
			OnScreenLoaded(mEndScreenType);
		}
		mStartScreenType = mEndScreenType;

		// Queued listeners force both screen types to MAINMENU before they run, so they always see
		// the menu as the current screen.
		if (OnShownUI != null)
		{
			AchievementProgress.GetAchievementProgress();
			mStartScreenType = MainScreenType.MAINMENU;
			mEndScreenType = MainScreenType.MAINMENU;
			OnShownUI();
			_MainMenu.RefreshScreen();
			_Inventory.OnLeaveInventory();
		}

		OnShownUI = null;
		if (mStartScreenType == MainScreenType.INVENTORY || mStartScreenType == MainScreenType.STORE)
		{
			Singleton<Mannequin>.Instance.player.gameObject.SetActive(false);
		}

		if (ResourceManager.pUiLoadingScreen != null)
		{
			// Defers the top and bottom bar animation until the loading screen is destroyed.
			// OnShown calls it directly when no loading screen exists.
			ResourceManager.pUiLoadingScreen._OnLoadingScreenDestroyed += ShowMainMenuAnimation;
		}

		// During a tutorial the grid is laid out one extra time, guarded by mIsRepositioningDone
		// so this happens only once.
		if (Singleton<TutorialManager>.Instance.IsTutorialActive
			&& mIsRepositioningDone == false)
		{
			mIsRepositioningDone = true;
			_Grid.repositionNow = true;
		}
	}

	/// <summary>
	/// Background music starts on every call. The bars are shown only on the first call after Show.
	/// </summary>
	private void ShowMainMenuAnimation()
	{
		AudioGameplayController.pInstance.PlayBackGroundMusic();

		if (!mShowTopBottomAnim)
		{
			return;
		}

		mShowTopBottomAnim = false;

		if (GuiSingleton<UiTopBar>.Instance != null)
		{
			GuiSingleton<UiTopBar>.Instance.Show(true);
		}

		if (GuiSingleton<UiBottomBar>.Instance != null)
		{
			GuiSingleton<UiBottomBar>.Instance.Show(true);
		}
	}

	/// <summary>
	/// Walks the tutorials in a fixed order and starts or waits on the first incomplete step,
	/// mostly by returning there. The go_to_inventory branch does not return, so it falls through
	/// to the name-change check.
	/// </summary>
	private void CheckForTutorials()
	{
		if (Singleton<TutorialManager>.Instance.IsTutorialComplete("gacha_slot_instruction_description") == false)
		{
			return;
		}
		if (Singleton<TutorialManager>.Instance.IsTutorialComplete("go_to_inventory") == false)
		{
			Singleton<TutorialManager>.Instance.StartTutorial("go_to_inventory");
			_Inventory.OnLeaveInventory();
			// Removing the handler before adding it keeps OntutoralFinshed subscribed only once,
			// however often this runs.
			Singleton<TutorialManager>.Instance.OnTutorialFinsihed -= OntutoralFinshed;
			Singleton<TutorialManager>.Instance.OnTutorialFinsihed += OntutoralFinshed;
		}

		if (Singleton<TutorialManager>.Instance.IsTutorialComplete("PlayerNameChange") == false)
		{
			// Does not restart the name-change tutorial while it is already running, but still
			// returns, so the later steps keep waiting.
			if (Singleton<TutorialManager>.Instance.pActiveTutorialName != "PlayerNameChange")
			{
				Singleton<TutorialManager>.Instance.StartTutorial("PlayerNameChange");
				UiPlayerNamePopup.ShowUi();
			}
			return;
		}

		if (Singleton<TutorialManager>.Instance.IsTutorialComplete("observer_shot2-2") == false)
		{
			TutorialMatchManager.Instance.SubscribeForEvents();
			// this method call will reload all quests in DataStore from DataController to pick the observer_shot2-2 onward quests
			Persistent.reloadAllCompletedTuts();
			Singleton<TutorialManager>.Instance.StartTutorial("TutorialvsBot");
			return;
		}

		// Waits while the slot instruction is incomplete and the first gacha entry has an id.
		if (Singleton<TutorialManager>.Instance.IsTutorialComplete("gacha_slot_instruction") == false
			&& GachaManager.pInstance.pGachaContentList != null
			&& GachaManager.pInstance.pGachaContentList[0].gachaId != string.Empty )
		{
			return;
		}

		if (Singleton<TutorialManager>.Instance.IsTutorialComplete("go_to_inventory2") == false)
		{
			Singleton<TutorialManager>.Instance.StartTutorial("go_to_inventory2");
			Singleton<TutorialManager>.Instance.OnTutorialFinsihed -= OntutoralFinshed;
			Singleton<TutorialManager>.Instance.OnTutorialFinsihed += OntutoralFinshed;
			return;
		}

		if (Singleton<TutorialManager>.Instance.IsTutorialComplete("match3_second_shot") == false )
		{
			TutorialMatchManager.Instance.SubscribeForEvents();
			Persistent.reloadAllCompletedTuts();
			Singleton<TutorialManager>.Instance.StartTutorial("match3_start");
			return;
		}

		if (Singleton<TutorialManager>.Instance.IsTutorialComplete("GearGachaTut") == false)
		{
			// mIsGearGachaApiCalled keeps repeated OnShown or ShowScreenType calls from sending a
			// second gear gacha request.
			if (mIsGearGachaApiCalled)
			{
				return;
			}
			mIsGearGachaApiCalled = true;
			UiLoadingCursor.Show(true);
			GSGearGacha.GetGearGacha(OnGearGachaRewarded);
			return;
		}

		// Starts the locker room and explore steps only once the gear tutorial is done and no bag
		// is currently open.
		if (Singleton<TutorialManager>.Instance.IsTutorialComplete("Tut_GoToLockerRoom") == false 
				&& Singleton<TutorialManager>.Instance.IsTutorialComplete("GearGachaTut") == true
				&& GachaManager.pInstance.pCurrentBagOpen == null)
		{
			Singleton<TutorialManager>.Instance.StartTutorial("Tut_GoToLockerRoom");
            return;
		}

		if (Singleton<TutorialManager>.Instance.IsTutorialComplete("Tutorial_Explore") == false 
				&& Singleton<TutorialManager>.Instance.IsTutorialComplete("GearGachaTut") == true
				&& GachaManager.pInstance.pCurrentBagOpen == null)
		{
		    // The completion analytics event is sent only when no other tutorial is running at
		    // that moment.
		    if (!Singleton<TutorialManager>.Instance.IsTutorialActive)
		    {
                CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.CompletedFtue);
		    }
			Singleton<TutorialManager>.Instance.StartTutorial("Tutorial_Explore");
            return;
		}
	}

	/// <summary>
	/// A reward is added to the user without saving (false), wrapped in a GachaContent so the
	/// normal bag-opening flow can present it, and then the gear tutorial starts. A null reward
	/// sends the request again, and each further null does the same.
	/// </summary>
	private void OnGearGachaRewarded(Rewards reward)
	{
		UiLoadingCursor.Show(false);
		if (reward != null)
		{
			UserData.pInstance.AddRewards(reward, false);
			var gachaContent = new GachaContent(null, "gearBagGacha", true, 0.0, null, reward);
			GachaManager.pInstance.HandleOnClickBag(gachaContent);
			Singleton<TutorialManager>.Instance.StartTutorial("GearGachaTut");
		}
		else
		{
			UiLoadingCursor.Show(true);
			GSGearGacha.GetGearGacha(OnGearGachaRewarded);
		}
	}

	/// <summary>
	/// Marks the gear tutorial complete, then chains into the locker room tutorial if that is still
	/// pending.
	/// </summary>
	public void OnGearGachaTutorialFinished()
	{
		Persistent.MarkTutorialComplete("GearGachaTut", false);
		if (Singleton<TutorialManager>.Instance.IsTutorialComplete("Tut_GoToLockerRoom") == false)
		{
			Singleton<TutorialManager>.Instance.StartTutorial("Tut_GoToLockerRoom");
		}
	}

	private void OnGachaTutorialComplete()
	{
		// Invoke looks up the method by its name string, so renaming StartInventoryTuts would
		// silently stop this delayed call.
		Invoke("StartInventoryTuts", 0.5f);
		Singleton<TutorialManager>.Instance.OnTutorialFinsihed -= OntutoralFinshed;
		Singleton<TutorialManager>.Instance.OnTutorialFinsihed += OntutoralFinshed;
	}

	private void StartInventoryTuts()
	{
		if (Singleton<TutorialManager>.Instance.IsTutorialComplete("go_to_inventory") == false)
		{
			_Inventory.OnLeaveInventory();
			Singleton<TutorialManager>.Instance.StartTutorial("go_to_inventory");
		}
		else if (Singleton<TutorialManager>.Instance.IsTutorialComplete("go_to_inventory2") == false)
		{
			Singleton<TutorialManager>.Instance.StartTutorial("go_to_inventory2");
		}
	}

	/// <summary>
	/// Returns early when the target is already the current target. If a store tab is given, it
	/// only reloads that tab and points mCurrentScreenTransform at the store. Because
	/// mStartScreenType updates only when the slide ends, rapid switches compare against the last
	/// settled screen.
	/// </summary>
	public void ShowScreenType(MainScreenType type, StoreType storeType = StoreType.NONE)
	{
		StartGachaWaitApiTut();
		if (mEndScreenType == type && storeType != StoreType.NONE)
		{
			mCurrentScreenTransform = _Store.transform;
			_Store.LoadStoreWithType(storeType);
			return;
		}

		if (mEndScreenType == type && storeType == StoreType.NONE)
		{
			return;
		}

		mEndScreenType = type;

		// The leave hooks run only when moving away from the locker room or the inventory,
		// respectively.
		if (mStartScreenType == MainScreenType.LOCKERROOM && mEndScreenType != MainScreenType.LOCKERROOM)
		{
			_LockerRoomPanel.OnMoveFromLockerRoom();
		}

		if (mStartScreenType == MainScreenType.INVENTORY && mEndScreenType != MainScreenType.INVENTORY)
		{
			_Inventory.OnLeaveInventory();
		}

		// The ground shadow is visible only on the locker room and main menu, the screens where
		// the player stands.
		_BottomGroundShadow.gameObject.SetActive(type == MainScreenType.LOCKERROOM || type == MainScreenType.MAINMENU);
		if (type == MainScreenType.STORE)
		{
			mCurrentScreenTransform = _Store.transform;
			_Store.LoadStoreWithType(storeType);
			
			Singleton<Mannequin>.Instance.player.gameObject.SetActive(false);
		}
		else if (type == MainScreenType.INVENTORY)
		{
			_Inventory.Initialize();
			mCurrentScreenTransform = _Inventory.transform;
			Singleton<Mannequin>.Instance.player.gameObject.SetActive(false);
		}
		else if (type == MainScreenType.MAINMENU)
		{
			// Interstitial ads are shown only after the explore tutorial is complete.
			if (Singleton<TutorialManager>.Instance.IsTutorialComplete("Tutorial_Explore"))
			{
				RenbevikAdManager.ShowInterstitials(AdsPlacementType.MainMenu);
			}
			Singleton<Mannequin>.Instance.player.gameObject.SetActive(true);

			CheckForTutorials();
			mCurrentScreenTransform = _MainMenu.transform;
			_MainMenu.Show(false);

			// Coming from the locker room fires camhome; any other origin fires camLockerStatic.
			if (mStartScreenType == MainScreenType.LOCKERROOM)
			{
				mainAnimator.SetTrigger("camhome");
			}
			else
			{
				mainAnimator.SetTrigger("camLockerStatic");
			}

			if (BullyFSM.pInstance != null && !BullyFSM.pInstance.current.name.Equals("MainMenu"))
 		    {
 		        BullyFSM.pInstance.ChangeState("MainMenu");
 		    }

		}
		else if (type == MainScreenType.LOCKERROOM)
		{
			Singleton<Mannequin>.Instance.player.gameObject.SetActive(true);
			if (_LockerRoomPanel != null)
				mCurrentScreenTransform = _LockerRoomPanel.transform;
			BullyFSM.pInstance.ChangeState("Locker Room");

			// Coming from the main menu fires camlocker; any other origin fires camothers.
			if (mStartScreenType == MainScreenType.MAINMENU)
			{
				mainAnimator.SetTrigger("camlocker");
			}
			else
			{
				mainAnimator.SetTrigger("camothers");
			}

		}
		else if (type == MainScreenType.LEAGUE)
		{
			_LeaderBoard.Show(true);
			if (_LockerRoomPanel != null)
				mCurrentScreenTransform = _LeaderBoard.transform;
			Singleton<Mannequin>.Instance.player.gameObject.SetActive(false);
		}

		if (OnScreenChanged != null)
		{
			OnScreenChanged(type);
		}
		// The league screen opens on its league table, its first tab; after the screen change, which
		// clears the table.
		if (type == MainScreenType.LEAGUE)
		{
			_LeaderBoard.OnClickLeagueLeaderBoard();
		}
		// Starts the background fade and then the slide at strength 10, which is gentler than the
		// initial strength of 100.
		FadeBackgroundAnimation();
		StartSpringEffect(mCurrentScreenTransform, 10);
	}

	/// <summary>
	/// Runs only when no tutorial is active and the explore tutorial is incomplete. It starts the
	/// wait tutorial inside either of two windows: after exit_inventory but before
	/// unlock_gacha_description, or after TutorialvsBot but before gacha_show_final_reward.
	/// </summary>
	private void StartGachaWaitApiTut()
	{
		if (!Singleton<TutorialManager>.Instance.IsTutorialActive && !Singleton<TutorialManager>.Instance.IsTutorialComplete("Tutorial_Explore"))
		{
			var isGachaApiWaitTut = false;
			if (Singleton<TutorialManager>.Instance.IsTutorialComplete("exit_inventory") && !Singleton<TutorialManager>.Instance.IsTutorialComplete("unlock_gacha_description"))
			{
				isGachaApiWaitTut = true;
			}
			else if (Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialvsBot") && !Singleton<TutorialManager>.Instance.IsTutorialComplete("gacha_show_final_reward"))
			{
				isGachaApiWaitTut = true;
			}

			if (isGachaApiWaitTut)
			{
				Singleton<TutorialManager>.Instance.StartTutorial("GachaApiWaitTut");
			}
		}
	}

	/// <summary>
	/// Reacts only to the two inventory tutorials: it opens the inventory through the bottom bar
	/// and unsubscribes after the first of them.
	/// </summary>
	private void OntutoralFinshed(Tutorial tutorial)
	{
		if (tutorial.name == "go_to_inventory" || tutorial.name == "go_to_inventory2")
		{
			GuiSingleton<UiBottomBar>.Instance.OnClickBallIcon();
			_Inventory.StartInventoryTutorial();
			Singleton<TutorialManager>.Instance.OnTutorialFinsihed -= OntutoralFinshed;
		}
	}

	/// <summary>
	/// Maps the settled screen to the start texture and the target screen to the end texture. The
	/// main menu uses the background, the locker room uses the locker room texture, and the other
	/// screens use the blurred one; NONE leaves the texture null. The ground texture follows the
	/// end texture only.
	/// </summary>
	private void FadeBackgroundAnimation()
	{
		Texture2D _startTexture = null;
		Texture2D _endTexture = null;
		if (mStartScreenType == MainScreenType.MAINMENU)
		{
			_startTexture = _BackgroundTexture;
		}
		else if (mStartScreenType == MainScreenType.LOCKERROOM)
		{
			_startTexture = _LockerRoomTexture;
		}
		else if (mStartScreenType == MainScreenType.STORE)
		{
			_startTexture = _BlurredBackgroundTexture;
		}
		else if (mStartScreenType == MainScreenType.INVENTORY)
		{
			_startTexture = _BlurredBackgroundTexture;
		}
		else if (mStartScreenType == MainScreenType.LEAGUE)
		{
			_startTexture = _BlurredBackgroundTexture;
		}

		if (mEndScreenType == MainScreenType.MAINMENU)
		{
			_endTexture = _BackgroundTexture;
		}
		else if (mEndScreenType == MainScreenType.LOCKERROOM)
		{
			_endTexture = _LockerRoomTexture;
		}
		else if (mEndScreenType == MainScreenType.STORE)
		{
			_endTexture = _BlurredBackgroundTexture;
		}
		else if (mEndScreenType == MainScreenType.INVENTORY)
		{
			_endTexture = _BlurredBackgroundTexture;
		}
		else if (mEndScreenType == MainScreenType.LEAGUE)
		{
			_endTexture = _BlurredBackgroundTexture;
		}

		if (_endTexture == _LockerRoomTexture)
		{
			_BottomGroundShadow.material.mainTexture = _LockerRoomGroundTexture;
		}
		else
		{
			_BottomGroundShadow.material.mainTexture = _BackgroundGroundTexture;
		}

		_BackgroundMesh.material.SetTexture("_StartTexture", _startTexture);
		_BackgroundMesh.material.SetTexture("_EndTexture", _endTexture);

		// Unity cannot start a coroutine on an inactive object, so the panel is activated before
		// the blend begins.
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}

		StartCoroutine(BlendTexture());
	}

	[SerializeField]
	private Color mStartColor = new Color();
	[SerializeField]
	private Animator mainAnimator;
	[SerializeField]
	private Transform cameraSetup;
	/// <summary>
	/// Duration in seconds of the background blend in BlendTexture.
	/// </summary>
	[SerializeField]
	private float animationTime = 1.0f;

	[SerializeField]
	private UIGameInfoNotification mUIGameInfoNotification = null;

	/// <summary>
	/// Drives _LerpValue from 0 toward 1 over animationTime. With animationTime 1, the value is 0.5
	/// after 0.5 s. Mathf.Lerp clamps its result at 1 on the final frame, once currentTime passes
	/// animationTime.
	/// </summary>
	private IEnumerator BlendTexture()
	{
		float speed = 1 / animationTime;
		float currentTime = 0;
		while (currentTime <= animationTime)
		{
			currentTime = currentTime + Time.deltaTime;
			float lerpValue = Mathf.Lerp(0, 1, currentTime * speed);
			_BackgroundMesh.material.SetFloat("_LerpValue", lerpValue);
			yield return null;
		}
	}
	private void OnGooglePlayServiceAuthenticated(bool success)
	{
		if (success)
		{
			CGGooglePlayAchievementManager.Init();
		}
	}

	/// <summary>
	/// Records the cooldown state. The active animation still needs mIsPlayedIn, which is set one
	/// second after the mini-game button is pressed.
	/// </summary>
	private void HandleOnMiniGameActivated(bool inCooldown)
	{
		mIsInCooldown = inCooldown;
		PlayedActiveAnim();
		mFreeKickAvailable = !inCooldown;
	}

	/// <summary>
	/// Counts the free spin and the free kick, giving 0 to 2; the badge is hidden at 0.
	/// </summary>
	public void UpdateCount()
	{
		int _count = 0;
		if (_IsFreeSpinAvailable)
		{
			_count += 1;
		}
		if (mFreeKickAvailable == true)
		{
			_count += 1;
		}
		_MiniGameNotification.gameObject.SetActive(_count > 0);
		_MiniGameNotification.SetText(_count.ToString(), true);
	}

	public void OnPlayedInOnMiniGameButton()
	{
		// Invoke calls CheckForMiniGameActivated by name after 1 s.
		Invoke("CheckForMiniGameActivated", 1);
	}

	public void OnClickVIP()
	{
		VIPPurchase.ShowUi();
	}
	private void CheckForMiniGameActivated()
	{
		mIsPlayedIn = true;
		PlayedActiveAnim();
	}
	public void OnClickBallIcon()
	{
	}

	/// <summary>
	/// The active animation plays only when the mini-game is out of cooldown and the player has
	/// already pressed the button.
	/// </summary>
	private void PlayedActiveAnim()
	{
		if (!mIsInCooldown && mIsPlayedIn)
		{
			_MiniGameActiveAnim.PlayDefaultAnim();
		}
	}

	/// <summary>
	/// The challenges badge is hidden when the count is 0.
	/// </summary>
	private void HandelOnChallengesCountUpdated(int inCount)
	{
		if (_OpenChallengesWidget != null)
		{
			_OpenChallengesWidget.gameObject.SetActive(inCount > 0);
			_OpenChallengesWidget.SetText(inCount.ToString(), true);

		}

	}

	public override void Update()
	{
		base.Update();

		// Lays out the grid again whenever the store and inventory slots come within 50 world
		// units of each other on x, meaning the cells have collapsed together.
		if (Mathf.Abs(_StoreTransform.position.x - _InventoryTransform.position.x) < 50)
		{
			_Grid.Reposition();
		}

		mRefreshTIme -= Time.deltaTime;
		if (mRefreshTIme < 0)
		{
			mRefreshTIme = _RefreshTime;
		}

		// When the countdown crosses 0, it flips the bag and free-cash state, refreshes the icons
		// and restarts the countdown.
		if(mBonusBagIntervalCheck > 0)
		{
			mBonusBagIntervalCheck -= Time.deltaTime;
			if(mBonusBagIntervalCheck <= 0)
			{
				mShowBagForCurrentVisit = !mShowBagForCurrentVisit;
				CheckBagStatus();
				mBonusBagIntervalCheck = _BonusBagIntervalCheck;
			}
		}

		CheckForSwipeReset();
	}

	/// <summary>
	/// Clears mIsPlayedIn so the active animations wait for a new button press. Swiping on the
	/// player is disabled unless the state machine is in the locker room.
	/// </summary>
	private void OnDisable()
	{
		mIsPlayedIn = false;
		if (PlayerModelAligner.HasInstance())
		{
			if (BullyFSM.pInstance.current.name != "Locker Room")
			{
				Singleton<PlayerModelAligner>.Instance.SetSwipingOnPlayer(false);
			}
		}
	}

	/// <summary>
	/// The default subtext shows only when no friends are online. The challenge animation changes
	/// only after the player has pressed the mini-game button.
	/// </summary>
	private void OnFriendStatusChange()
	{
		bool online = FriendManager.pInstance.pOnlineFriends > 0;
		_FriendsDefaultSubText.SetActive(!online);
		if (mIsPlayedIn)
		{
			if (online)
			{
				_ChallengeFriendsActiveAnim.PlayDefaultAnim();
			}
			else
			{
				_ChallengeFriendsActiveAnim.Play("Idle");
			}
		}
	}
	/// <summary>
	/// Counts achievements that the manager does not yet mark complete and that have at least one
	/// reward. For example, with three entries, one complete and one without rewards, the count is
	/// 1. The count travels in _ChallengeID as text, at priority 64.
	/// </summary>
	private void OnCompleatedAchievementsReady(CGAchievementData[] data)
	{
		if (data == null || data.Length == 0)
		{
			return;
		}
		int _count = 0;
		Notification _notify = new Notification();
		for (int i = 0; i < data.Length; i++)
		{
			if (CGAchievementManager.pInstance.IsComplete(data[i]))
			{
				continue;
			}
			if (data[i].rewards == null || data[i].rewards.Length == 0)
			{
				continue;
			}
			++_count;
		}
		if (_count > 0)
		{
			_notify._ChallengeID = _count.ToString();
			_notify._Type = NotificationType.PENDING_ACHIVEMENTS_NOTIFICATION;
			_notify._Priority = 64;
			Singleton<CGNotificationManager>.Instance.AddToNotificationQueue(_notify);
		}
	}

	/// <summary>
	/// Clears mShowingMainMenu first, so Hide calls made later in this method, such as the one in
	/// OnAcceptChallenge, are no longer ignored.
	/// </summary>
	protected override void OnShown()
	{
		mShowingMainMenu = false;
		mStartScreenType = MainScreenType.MAINMENU;
		UiStageSelection.pShowInterstitials = false;
		UiBagSlots.ShowUi("MainMenu",false);
		base.OnShown();

		// The social container shows only when SessionCountKey exists and its value is at most the
		// configured limit, which defaults to 15. A value of 10 shows it, while 16 or a missing
		// key hides it.
		_MainMenu._ContainerFB.SetActive(UserData.pPlayer.publicData.ContainsKey("SessionCountKey") && !(int.Parse(UserData.pPlayer.publicData["SessionCountKey"].ToString()) 
                > CommonData.GetInt("max_session_for_showing_fbButton", 15) ));

		if (GSFBProfilePicData._URLs == null)
		{
			GSFBProfilePicData.GetProfilePicURLs();
		}

		// Completed achievements are fetched from the second session onward.
		if (UserData.pPlayer.publicData.ContainsKey("SessionCountKey") && int.Parse(UserData.pPlayer.publicData["SessionCountKey"].ToString()) > 1 )
		{
			CGAchievementManager.GetCompletedAchievements(GuiSingleton<UiMainMenu>.Instance.OnCompleatedAchievementsReady);
		}

		if (!UiFriendChallengeNotification.pAcceptedChallenge)
			GuiManager.HideTransitionPanel();

		ProductVersionController.Init(HandleOnProductVersionReady);
		Singleton<PlayerModelAligner>.Instance.SetSwipingOnPlayer(false);
		if (BullyFSM.pInstance != null)
		{
			// The player is sent home unless the previous state was the locker room, and placed on
			// the marker only when the previous state exists and is not MainMenu.
			if (BullyFSM.pInstance.pPreviousState == null
			    || (BullyFSM.pInstance.pPreviousState != null && BullyFSM.pInstance.pPreviousState.name != "Locker Room"))
			{
				if (Singleton<PlayerModelAligner>.Instance.pCurrentPositionMode != PositionMode.Home)
				{
					Singleton<PlayerModelAligner>.Instance.SetPositionMode(PositionMode.Home);
				}

				if (BullyFSM.pInstance.pPreviousState != null && BullyFSM.pInstance.pPreviousState.name != "MainMenu")
				{
					PlacePlayerOnMarker();
				}
			}
		}

		if (updatePic == true)
		{
			StartCoroutine(UserData.TakePlayerPic());
			updatePic = false;
		}

		UpdateCount();

		Singleton<ChallengerMannequin>.Instance.ResetChallengers();

		// An accepted friend challenge hides the menu again after a short delay and joins the
		// room.
		if(UiFriendChallengeNotification.pAcceptedChallenge)
		{
			StartCoroutine(OnAcceptChallenge());
		}

		// Restarts the bag countdown so each visit starts a fresh interval.
		mBonusBagIntervalCheck = _BonusBagIntervalCheck;
		CheckBagStatus();
		GuiSingleton<UiTopBar>.Instance.OnCarrierMapLoadedUnloaded(false);
		EvaluateWinStreaks();

		UpdateSplOffersCount();

		CheckForTutorials();

		// The rule list holds comma-separated match counts. With rules 5,20,50, a total of 20
		// matches and a last-shown value of 5, the popup is queued at priority 40 and 20 is
		// stored, so it will not repeat at 20.
		if (CommonData.GetBool("show_rateus") && Singleton<TutorialManager>.Instance.IsTutorialComplete("Tutorial_Explore") && !UserData.pPlayer.publicData.ContainsKey("appReviewed"))
		{
			string[] strings = GSConfiguration.mCatalog.common["rate_me_show_rules"].attribute.Split(',');
			for (int i = 0; i < strings.Length; i++)
			{
				if (strings[i] == UserData.pPlayer.totalMatches.ToString() && UserData.pPlayer.totalMatches > PlayerPrefs.GetInt("LastRateMePopupShowedAt"))
				{
					PlayerPrefs.SetInt("LastRateMePopupShowedAt",UserData.pPlayer.totalMatches);
					PlayerPrefs.Save();
					UserNotifyManager.pInstance.AddUserNotifyActionList(LoadRateMePopUp, 40);
					break;
				}
			}
		}

		// With no loading screen there is nothing to wait for, so the bars animate now.
		if (ResourceManager.pUiLoadingScreen == null)
		{
			ShowMainMenuAnimation();
		}

		if (GuiSingleton<UiBottomBar>.Instance.inputBlocker != null)
		{
			GuiSingleton<UiBottomBar>.Instance.inputBlocker.SetActive(false);
		}
		CGAchievementManager.pInstance.OnMainScreenLoaded();
	}

	private void LoadRateMePopUp()
	{
		ResourceManager.Load("rateus/Panel - Popup rate us", OnPopUpPanelLoaded, ResourceManager.ResourceType.Object, null, true);
	}

	/// <summary>
	/// If the player has left the main menu when the load completes, the loaded object is dropped
	/// and the popup is queued again for later.
	/// </summary>
	private void OnPopUpPanelLoaded(ResourceEvent inEvent, string inUrl, object inObject, object inData)
	{
		if (GuiSingleton<UiMainMenu>.Instance.pEndScreenType != MainScreenType.MAINMENU)
		{
			UserNotifyManager.pInstance.DisableShowiningPopup();
			UserNotifyManager.pInstance.AddUserNotifyActionList(LoadRateMePopUp, 40);
			return;
		}

		if (inEvent == ResourceEvent.COMPLETE)
		{
			UIRateMe somePrefab = Utilities.Instantiate<UIRateMe>(inObject, "RateGame", Singleton<GuiManager>.Instance._Root.transform);

			somePrefab.Show(true);
		}
	}

	/// <summary>
	/// Each stored flag that is true zeroes its matching streak. The flags themselves are not
	/// cleared here.
	/// </summary>
	private void EvaluateWinStreaks()
	{
		if (Utilities.GetPrefBool("TotalStreakKey", false))
		{
			UserData.pInstance.TotalStreak = 0;
		}
		if (Utilities.GetPrefBool("KOTournament_Streak", false))
		{
			UserData.pInstance.TournamentWinStreak = 0;
		}
		if (Utilities.GetPrefBool("ChallengeFriends_Streak", false))
		{
			UserData.pInstance.PWFWinStreak = 0;
		}
		if (Utilities.GetPrefBool("OneVsOne_Streak", false))
		{
			UserData.pInstance.VsGlobalWinStreak = 0;
		}
	}

	private void OnLanguageChange()
	{
	}

	protected override void OnHidden()
	{
		base.OnHidden();
		
		if (GuiSingleton<UiBagSlots>.HasInstance())
		{
			
			GuiSingleton<UiBagSlots>.Instance.Hide(true);
		}
	}

	/// <summary>
	/// Pausing the app ends the session, so the mode-changed flag is cleared.
	/// </summary>
	private void OnApplicationPause(bool isPaused)
	{
		if (isPaused)
		{
			_ModeChangedInSession = false;
		}
	}

	/// <summary>
	/// Waits 0.2 s, then hides the menu and joins the challenged room.
	/// </summary>
	IEnumerator OnAcceptChallenge()
	{
		yield return new WaitForSeconds (0.2f);

		Hide (true);
		GuiManager.HideTransitionPanel();
		PWFModeManager.pInstance.JoinRoom (UiFriendChallengeNotification.mChallengedRoomInfo);
		
	}

	private void HandleOnProductVersionReady()
	{

	}

	/// <summary>
	/// With soft currency above the threshold (default 3000) during the hidden phase, nothing
	/// changes. Otherwise the free-cash button is shown in the hidden phase. The bag plays Appear
	/// when entering the showing phase and Disappear when entering the hidden phase, each only if
	/// it was not the last animation played.
	/// </summary>
	private void CheckBagStatus()
	{
		if (UserData.GetSoftcurrency() > GameDataConfig.GetInt("BelowCashToShowFreeCashButton", (3000)) && !mShowBagForCurrentVisit)
		{
			return;
		}

		bool _showBagForCurrentVisit = mShowBagForCurrentVisit;

		if (_FreeCashVideoAdBtn != null)
		{
			_FreeCashVideoAdBtn.gameObject.SetActive(!_showBagForCurrentVisit);
		}

		if (_BagAnim3D != null)
		{
			if ((mShowBagForCurrentVisit == true || _showBagForCurrentVisit == true)
				&& mLastAnimPlayedOnBagIcon != "Appear")
			{
				_BagAnim3D.Play("Appear");
				mLastAnimPlayedOnBagIcon = "Appear";
			}
			else if (mShowBagForCurrentVisit == false && _showBagForCurrentVisit == false
				&& mLastAnimPlayedOnBagIcon != "Disappear")
			{
				_BagAnim3D.Play("Disappear");
				mLastAnimPlayedOnBagIcon = "Disappear";
			}
			else if (_showBagForCurrentVisit == false)
			{
				_BagAnim3D.Play("Appear");
				mLastAnimPlayedOnBagIcon = "Appear";
			}
		}

	}

	private void HandleOnUnavailBagClick()
	{

	}

	/// <summary>
	/// Sets mShowingMainMenu so Hide does nothing until OnShown clears it. If the main menu is
	/// already the target, only OnShown runs. Otherwise both screen types become MAINMENU and the
	/// bar animation is armed.
	/// </summary>
	public override void Show (bool animate=true)
	{
		mShowingMainMenu = true;
		if (_MainMenu != null)
		{
			_MainMenu.RefreshScreen();
		}
		if (!this.gameObject.activeSelf && OnScreenLoaded != null)
		{
			OnScreenLoaded(MainScreenType.MAINMENU);
		}
		if (mEndScreenType == MainScreenType.MAINMENU)
		{
			OnShown();
			return;
		}

		mStartScreenType = MainScreenType.MAINMENU;
		mEndScreenType = MainScreenType.MAINMENU;

		mShowTopBottomAnim = true;

		AudioController.StopCategory("SFX");
		_MainMenu.UpdateLeagueReward();
		base.Show (animate);
		_Inventory.OnLeaveInventory();
	}

	/// <summary>
	/// Ignored while the panel is inactive or a Show is in progress. An animated hide resets the
	/// bag to its showing phase. Both screen types become NONE so the next ShowScreenType runs in
	/// full.
	/// </summary>
	public override void Hide (bool animate = true)
	{
		if (GuiSingleton<UiMainMenu>.Instance.gameObject.activeInHierarchy == false)
		{
			return;
		}
		if (mShowingMainMenu == true)
		{
			return;
		}
		base.Hide (true);
		// OnPanelHidden removes itself on its first call.
		OnDidHide += OnPanelHidden;
		if (animate)
		{
			mShowBagForCurrentVisit = true;
		}

		mStartScreenType = MainScreenType.NONE;
		mEndScreenType = MainScreenType.NONE;
	}

	protected override void OnAnimOutComplete()
	{
		base.OnAnimOutComplete();
		mShowBagForCurrentVisit = true;
	}

	private void OnPanelHidden (GuiPanel obj)
	{
		OnDidHide -= OnPanelHidden;
	}

	public void OnPlayImmediateClick()
	{
		mStartScreenType = MainScreenType.NONE;
		mEndScreenType = MainScreenType.NONE;
	}

	/// <summary>
	/// Career Map changes state only after its stage data loads, in OnStageDataLoaded. The session
	/// flags mark that a mode was picked.
	/// </summary>
	public void OnModeSelect(string inState)
	{
		if (inState != "TurnBased") //TurnBased is Play Button, plays matches immediately, so it should not be closed
		{
			Hide(true);
		}

		if (inState != "Career Map") // this is to change to home pos if user select other then career map modes
		{
			BullyFSM.pInstance.ChangeState(inState);
		}

		if (Singleton<PlayerModelAligner>.Instance != null)
		{
			Singleton<PlayerModelAligner>.Instance.SetSwipingOnPlayer(false);
		}
		_ModeChangedInSession = true;
		UiBagSlots._ModesChanged = true;
		switch (inState)
		{
			case "Career Map":
				OnLevelLBReady();
				break;
			case "OneVsOne":
				StageManager.SetMode(StageManager.Mode.PvP);
				UiLeaderboard.UpdatePreviousRanks();
				_LastShownVsStageUI = true;
				UiStageSelection.ShowStageSelection(inState);
				break;
			case "KOTournament":
				StageManager.SetMode(StageManager.Mode.Tournament);
				UiLeaderboard.UpdatePreviousRanks();
				_LastShownTournamentUI = true;
				UiTournamentSelection.ShowTournamentSelection();
				UiModeSelection.HideModeSelection ();
				break;
			case "ChallengeFriends":
				
				// The first visit marks the highlight tutorial and opens the inbox. Later visits
				// open Friends when anyone is online, and World otherwise.
				if(!Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialHighlightvsFriends"))
				{
					Persistent.MarkTutorialComplete("TutorialHighlightvsFriends",false);
					UiPlayWithFriends.ShowUI("Inbox");
				}
				else
				{
					if(SelneRa.FriendManager.pInstance.pOnlineFriends > 0)
					{
						UiPlayWithFriends.ShowUI("Friends");
					}
					else
					{
						UiPlayWithFriends.ShowUI("World");
					}
				}
				
				break;
		}
	}

	private void OnLevelLBReady()
	{
		UiLoadingCursor.Show(true);
		StageManager.Instance.LoadStage(OnStageDataLoaded);
	}
	
	/// <summary>
	/// On failure only the cursor is hidden. The menu has already been hidden by OnModeSelect.
	/// </summary>
	private void OnStageDataLoaded(bool loadedSuccessfully)
	{
        UiLoadingCursor.Show(false);
	    if (loadedSuccessfully)
	    {
	        BullyFSM.pInstance.ChangeState("Career Map");
	        StageManager.SetMode(StageManager.Mode.Saga);

	        GuiSingleton<UiBottomBar>.Instance.Hide(true);
	        GuiSingleton<UiTopBar>.Instance.OnCarrierMapLoadedUnloaded(true);
	    }
	}

	private void ShowTransition()
	{
		Hide(true);
		if (GuiSingleton<UiBottomBar>.Instance != null)
		{
			GuiSingleton<UiBottomBar>.Instance.Hide(true);
		}
	}

	public void ShowTieredSpender()
	{
	}
	
	public void OnClickingLB()
	{
		// Resets PlayersFirstWin to 0 only if the key already exists.
		if (UnityEngine.PlayerPrefs.HasKey("PlayersFirstWin"))
		{
			UnityEngine.PlayerPrefs.SetInt("PlayersFirstWin", 0);
			UnityEngine.PlayerPrefs.Save();
		}
		UiLeaderboard.ShowUI();
	}

	/// <summary>
	/// Confirming the popup calls HandleBackQuitConfirm, which quits the application.
	/// </summary>
	public void OnBack()
	{
		Singleton<GuiManager>.Instance.popupPanel.ShowPanel(Localization.Get("quit_confirmation"), "yes", HandleBackQuitConfirm,
				string.Empty, null, true, false, true, null, false, "exit_tournament_title");
	}

	public void OnFreeCashClicked()
	{
		// The loading panel stays up until VideoAdStateHandler reports an ad state.
		GuiManager.ShowTransitionPanel("loading", UiTransitionPanel.TextPriority.Overridable);
		RenbevikAdManager.ShowRewardAds(VideoRewardTypes.Coins, VideoAdStateHandler, "MainMenu");
	}

	/// <summary>
	/// Every ad state hides the loading panel. A finished ad shows a reward popup, and the coins
	/// are added only when that popup calls OnCollectRewards. Reaching the limit shows an info
	/// popup instead.
	/// </summary>
	private void VideoAdStateHandler(object inSender, AdState inState)
	{
		
		GuiManager.HideTransitionPanel();
		if (inState == AdState.AdCloseFinish)
		{
			int _rewardsValue = CGAdManager.GetRewardValueForType(VideoRewardTypes.Coins);
			Singleton<GuiManager>.Instance._VideoRewardPopupPanel.ShowRewardPopup(VideoRewardTypes.Coins, _rewardsValue,
					Localization.Get(CGAdManager.pVideoRewardsText), OnCollectRewards);
		}
		else if (inState == AdState.ReachedMaxLimit)
		{
			Singleton<GuiManager>.Instance.popupPanel.ShowPanel(string.Format(Localization.Get("video_limit_reached"), Localization.Get(StorePurchaseCurrencyType.SoftCurrency.ToString().ToLower()).ToLower()), string.Empty, null, string.Empty, null, false, false, true, null, false, "tournament_title_info");
		}
	}

	private void OnCollectRewards()
	{
		// The reward value is looked up again at collect time, not carried over from the popup.
		int _rewardsValue = CGAdManager.GetRewardValueForType(VideoRewardTypes.Coins);
		UserData.pInstance.AddSoftCurrency(_rewardsValue);
	}
	
	public void OnSalePromoIconClicked()
	{
		SalePromoPanel.ShowSalePromoPanel();
	}
	
	void HandleBackQuitConfirm()
	{
		Application.Quit();
	}

#region TUTORIAL

	/// <summary>
	/// Plays the highlight 1.7 s after starting and marks the tutorial complete.
	/// </summary>
	IEnumerator HighlightvsFriendsButton()
	{
		yield return new WaitForSeconds(1.7f);

		_vsFrindsBtnAnim.Play("Show");
		Persistent.MarkTutorialComplete("TutorialHighlightvsFriends",false);
	}

	IEnumerator HighlightSagaButton()
	{
		yield return new WaitForSeconds(1.7f);

		Persistent.MarkTutorialComplete("TutorialHighlightSaga",false);

	}

	/// <summary>
	/// Starts the named tutorial after inDelay seconds.
	/// </summary>
	IEnumerator StartTutorial(string inName, float inDelay)
	{
		yield return new WaitForSeconds(inDelay);
		Singleton<TutorialManager>.Instance.StartTutorial(inName);
	}

	/// <summary>
	/// Routes each highlight tutorial to the screen it introduces, then unsubscribes so it runs
	/// once.
	/// </summary>
	private void HandleOnTutorialFinished(Tutorial inTutorial)
	{
		if (inTutorial.name == "TutorialHighlightvsFriends")
		{
			UiPlayWithFriends.ShowUI("Inbox");
		}
		else if (inTutorial.name == "TutorialHighlightKOT")
		{
			OnModeSelect("KOTournament");
		}
		else if (inTutorial.name == "TutorialIntroduceLockerRoom")
		{
			GuiSingleton<UiBottomBar>.Instance.OnClickLockerRoom();
		}
		else if (inTutorial.name == "TutorialHighlightSaga")
		{
			OnModeSelect("Career Map");
		}

		Singleton<TutorialManager>.Instance.OnTutorialFinsihed -= HandleOnTutorialFinished;
	}

	/// <summary>
	/// Marks the skipped highlight complete so it is not offered again. A skipped friends highlight
	/// also opens the social connect panel.
	/// </summary>
	private void HandleOnTutorialSkipped(Tutorial inTutorial)
	{
		if (inTutorial.name == "TutorialHighlightvsFriends")
		{
			Persistent.MarkTutorialComplete("TutorialHighlightvsFriends",false);

			int _prefValue = PlayerPrefs.GetInt("FBPopupShownAfterHostChallenge",2);
			PlayerPrefs.Save();
			FacebookConnectPanel.Show(null, null);
		}
		else if (inTutorial.name == "TutorialHighlightKOT")
		{
			Persistent.MarkTutorialComplete("TutorialHighlightKOT",false);
		}
		else if (inTutorial.name == "TutorialHighlightMiniGame")
		{
			Persistent.MarkTutorialComplete("TutorialHighlightMiniGame",false);
		}
		else if (inTutorial.name == "TutorialHighlightSaga")
		{
			Persistent.MarkTutorialComplete("TutorialHighlightSaga",false);
		}

		Singleton<TutorialManager>.Instance.OnTutorialFinsihed -= HandleOnTutorialSkipped;
	}

#endregion

	/// <summary>
	/// Set by CheckForMiniGameActivated and cleared in OnDisable. It gates the active animations.
	/// </summary>
	private bool mIsPlayedIn;

	/// <summary>
	/// True from Show until OnShown runs. While true, Hide returns without doing anything.
	/// </summary>
	private bool mShowingMainMenu;

	private string mModePopupDisplayed;
	/// <summary>
	/// Works in two steps: it stores the mode and hides the popup, and OnHideAnimationDone selects
	/// that mode once the hide animation ends.
	/// </summary>
	public void OnModePlayclick(string mode)
	{
		mModePopupDisplayed = mode;
		_ModeUnlockPopUp.Hide(true);
	}

	public void OnHideAnimationDone()
	{
		// An empty mode means no popup selection is pending, so nothing is selected.
		if (!string.IsNullOrEmpty(mModePopupDisplayed))
		{
			_ModeUnlockPopUp.gameObject.SetActive(false);
			OnModeSelect(mModePopupDisplayed);
			mModePopupDisplayed = string.Empty;
		}
	}

	private void OnOfferwallRewards(string currencyId, int inRewardAmount)
	{
		// gold maps to coins and soft currency; any other id maps to cash and hard currency. The
		// popup gets no collect callback because the currency is added directly below.
		VideoRewardTypes _rewardType = currencyId == "gold" ? VideoRewardTypes.Coins : VideoRewardTypes.Cash;
		Singleton<GuiManager>.Instance._VideoRewardPopupPanel.ShowRewardPopup(_rewardType, inRewardAmount,
					Localization.Get(CGAdManager.pVideoRewardsText), null);

		var currency = _rewardType == VideoRewardTypes.Cash ? CurrencyType.HardCurrency : CurrencyType.SoftCurrency;
		UserData.pInstance.AddCurrency(currency, inRewardAmount);
	}

	public void HandleDailyBagsRewardsClicked()
	{
		if (DailyBagManager.pInstance == null)
		{
			return;
		}
	}

	/// <summary>
	/// Counts the two special offers not yet purchased, from 0 to 2, and hides the badge at 0.
	/// </summary>
	public void UpdateSplOffersCount()
	{
		int _count = 0;
		if (PlayerPrefs.GetInt("SOPurchased", 0) == 0)
		{
			_count += 1;
		}
		if (PlayerPrefs.GetInt("SOBPurchased", 0) == 0)
		{
			_count += 1;
		}

		if (_SpecialOffersCount != null)
		{
			_SpecialOffersCount.gameObject.SetActive(_count > 0);
			_SpecialOffersCount.SetText(_count.ToString(), true);
		}
	}

	public void ToggleStages(string name)
	{
		MatchLogic._StageName = name;
	}

	public void OnClickPlay()
	{
		// When Show_Stages is above 0 the stage picker opens; otherwise TurnBased plays at once
		// and leaves the menu visible.
		if (PlayerPrefs.GetInt("Show_Stages", 0) > 0)
		{
			_ModeSelect.Show(true);
		}
		else
		{
			OnModeSelect("TurnBased");
		}
	}

	/// <summary>
	/// The rest rotation recorded by PlacePlayerOnMarker. CheckForSwipeReset compares the player's
	/// rotation against it.
	/// </summary>
	private Vector3 mCurrentRotation = Vector3.zero;

	/// <summary>
	/// Does nothing without a mannequin or a player. When the 9:16 marker is assigned, the player
	/// is moved onto it after the camera rig is rescaled.
	/// </summary>
	private void PlacePlayerOnMarker()
	{
		if (Singleton<Mannequin>.Instance == null)
		{
			return;
		}
		if (Singleton<Mannequin>.Instance.player == null)
		{
			return;
		}

		if (_PlayerPosition_9_16 != null)
		{
			UpdateCameraSetupScaleFor_9_19();
			Singleton<Mannequin>.Instance.player.transform.position = _PlayerPosition_9_16.position;
			Singleton<Mannequin>.Instance.player.transform.rotation = _PlayerPosition_9_16.rotation;
		}
		else if (MobileUtilities.IsIPhoneX() && _PlayerPosition_9_16 != null)
		{
			Singleton<Mannequin>.Instance.player.transform.position = _PlayerPosition_9_16.position;
			Singleton<Mannequin>.Instance.player.transform.rotation = _PlayerPosition_9_16.rotation;
		}
		// Stores the resulting rotation as the rest pose for the swipe reset.
		mCurrentRotation = Singleton<Mannequin>.Instance.player.transform.rotation.eulerAngles;

	}

	/// <summary>
	/// WARNING: HACK
	/// We need to scale camera setup to adjust playing area in 9:19
	/// because of some wierd positioning problems
	/// </summary>
	private void UpdateCameraSetupScaleFor_9_19()
	{
		// The scale is set while the rig has no parent, so it is a world scale of one. SetParent
		// then keeps that world scale by default, whatever the parent's scale is.
		CGDebug.Assert(cameraSetup != null, "cameraSetup reference is missing in UiMaimMenu");
		var _parent = cameraSetup.parent;
		cameraSetup.SetParent(null);
		cameraSetup.localScale = Vector3.one;
		cameraSetup.SetParent(_parent);

	}

	/// <summary>
	/// Countdown before the player's rotation starts easing back. It restarts whenever the player
	/// is dragged or is already at rest.
	/// </summary>
	private float mResetDelayForSwipe;

	/// <summary>
	/// Any state change restarts the swipe reset delay.
	/// </summary>
	private void OnChangingState()
	{
		mResetDelayForSwipe = _ResetDelayForSwipe;
	}

	/// <summary>
	/// Applies only when the player is not being dragged, the Euler difference from the rest pose
	/// exceeds 0.05, and the locker room panel is inactive. After the delay the rotation eases
	/// toward the marker; at a speed of 2 and 60 fps it closes about 3.3% of the remaining angle
	/// each frame.
	/// </summary>
	private void CheckForSwipeReset()
	{
		if (Singleton<Mannequin>.Instance == null)
		{
			return;
		}
		if (Singleton<Mannequin>.Instance.player == null)
		{
			return;
		}
		if (UserInput.IsDrag == false && Singleton<Mannequin>.HasInstance() && Singleton<Mannequin>.Instance.player != null
		    && (Singleton<Mannequin>.Instance.player.transform.rotation.eulerAngles - this.mCurrentRotation).magnitude > 0.05f
		    && _LockerRoomPanel.isActiveAndEnabled == false)
		{
			if (mResetDelayForSwipe > 0)
			{
				mResetDelayForSwipe = mResetDelayForSwipe- Time.deltaTime;
			}
			else
			{
				if ( _PlayerPosition_9_16 != null)
				{
					Singleton<Mannequin>.Instance.player.transform.rotation = Quaternion.LerpUnclamped(Singleton<Mannequin>.Instance.player.transform.rotation,
						_PlayerPosition_9_16.rotation, _ResetSwipeSpeed * Time.deltaTime);
				}
			}
		}
		else
		{
			mResetDelayForSwipe = _ResetDelayForSwipe;
		}
	}

	/// <summary>
	/// Stores the received bot names in the loaded catalog.
	/// </summary>
	private void BotNamesReceived(string[] botNames)
	{
		GSConfiguration.mCatalog.SetBotNames(botNames);
	}

	/**
	 * Handle Tutorial Specfic Repositioning
	 */
	private bool mIsRepositioningDone = false;
	/// <summary>
	/// Set before the gear gacha request and never reset in this class, so it is requested at most
	/// once per instance.
	/// </summary>
	private bool mIsGearGachaApiCalled = false;
}
