/*
 * Drives the career-map heads-up panel: it copies currency, energy, sale-promo, tournament and
 * free-kick state into NGUI labels and widgets, and turns button presses into game-state changes.
 * Start subscribes to manager events for energy, currency, tutorials, the free-kick timer and
 * purchases, and wires the click handlers. Update then ticks the promo and tournament labels and
 * watches for presses outside the open free-reward widget. Navigation buttons show a loading panel
 * and go through the ShowTransition coroutine, which waits, changes state or starts a free kick,
 * then hides this panel. Free-reward buttons play a rewarded video, grant the reward on collect,
 * and store a per-day date and count in UserData that decide whether each button stays enabled.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;
using SelneRa;
using SelneRa.Facebook;

/// <summary>
/// Extends GuiPanel; Awake, Update, OnShown and Show call the base version first. Start
/// dereferences _SalePromoButton, _CrownsBtn, _CashBtn, _LivesBtn, _ClashBtn, _MultiplayerBtn,
/// _LockerBtn, _FreekKickBtn and _TournamentTimerText without null checks, so these must be
/// assigned before it runs.
/// </summary>
public class CareerMapHUD : GuiPanel
{
	//Text elements
	public UILabel _CrownsText;
	public UILabel _CashText;
	public UILabel _BallsText;
	public UILabel _LivesText;
	public UILabel _LivesRefillTimerTxt;
	public UILabel _UnlimitedTimer;
	public UILabel _UnlimitedBoosterTxt;
	public UILabel _TournamentTimerText;
	public UILabel _TournamentRankText;
	public GameObject _TournamentHighlight;
	public UIGrid _PromoGrid;
	public UISprite _UnlimitedSprite;

	// Top Bar
	public CGWidget _CrownsBtn;
	public CGWidget _CashBtn;
	public UIButton _SalePromoButton;
	public UILabel _SalePromoOffer;
	public UILabel _SalePromoTimer;

	// Bottom Bar
	public UIButton _LivesBtn;
	public UIButton _ChallengeFriends;
	public UIButton _GiftsBtn;
	public UIButton _ClashBtn;
	public UIButton _MultiplayerBtn;
	public UIButton _LockerBtn;
	public CGWidget _LockerRoomNotifications;
	public CGWidget _FreekKickBtn;
	public CGWidget _FreeKickTimer;

	//PlayAnimation
	public Anim3D _FreeKickHighlight;
	public Anim3D _MultiplayerHighlight;

	/// <summary>
	/// Period, in completed stages, of the multiplayer highlight. Once the stage count reaches this
	/// value, Show overwrites it with _RepeaterLevel, and the change lasts for the life of this
	/// component. With the defaults, stage 6 switches the period from 6 to 3, so stages 6, 9, 12
	/// and so on highlight.
	/// </summary>
	public int _InitialRepeatLevel = 6;
	public int _RepeaterLevel = 3;

	// Lives/EnergyManager timer
	private EnergyManager mEnergyManager;
	/// <summary>
	/// Seconds between refreshes of the sale-promo countdown label; mRefreshTimer counts down from
	/// this value.
	/// </summary>
	public float _RefreshTimer = 1.0f;

	public GameObject _DummyMask;

	// Lives refill panel
	public LivesRefillPanel _BuyLivesPanel;

	//Member varibles
	bool mSetKickState;
	/// <summary>
	/// Result of the last CheckCurrentUserLevel call: true when the stage count is a positive
	/// multiple of _InitialRepeatLevel.
	/// </summary>
	bool mPlayMultiplayerHighlight;
	bool mPlayingTournamentHighlight;
	/// <summary>
	/// Set when multiplayer is opened on a highlight stage, which keeps the highlight hidden. Show
	/// clears it once the stage count is no longer a multiple of the period, so the next multiple
	/// can highlight again.
	/// </summary>
	bool mMultiplayerClicked;
	/// <summary>
	/// Filled by Show; until then it stays 0, and 0 never highlights.
	/// </summary>
	int mCurrentLevel;

	/// <summary>
	/// Adds up frame time so the tournament label is rewritten about once per second instead of
	/// every frame.
	/// </summary>
	float mTournamentTimer;
	/// <summary>
	/// Starts at 0, so the first Update with an active promo item fills the promo timer label at
	/// once.
	/// </summary>
	float mRefreshTimer = 0.0f;

	/// <summary>
	/// Gifting sign-in flags. OnGetFriendsEvent and OnReadRequestEvent open the gifting UI only
	/// when all four are true; OnClickConnectToFB sets mCallBackReeived.
	/// </summary>
	bool mFriendListLoaded;
	bool mRequestListLoaded;
	bool mReadGiftsState;
	bool mCallBackReeived;

	// Lives Refill
	const string mLastVideoEnergyRefillTime = "LastVidEnergyRefill";
	const string mVideoEnergyRefillCount = "VidEnergyRefillCount";

	// Coins Free Reward
	const string mCoinsLastVideoRewardTime = "CoinsLastVidReward";
	const string mCoinsVideoRewardCount = "CoinsVidRewardCount";

	// Cash Free Reward
	const string mCashVideoRewardCount = "CashVidRewardCount";
	const string mCashLastVideoRewardTime = "CashLastVidReward";

	/// <summary>
	/// Today's video count for each reward type. The two status checks reset these to 0 and reload
	/// them from UserData. OnCollectRewards increments and stores them, and writes the matching
	/// date key only when the count was 0.
	/// </summary>
	int mFreeEnergyVidCount;
	int mFreeCoinsVidCount;
	int mFreeCashVidCount;

	/// <summary>
	/// Remembers which free button started the ad, so VideoAdStateHandler and OnCollectRewards
	/// grant that type; another click before the ad closes replaces it.
	/// </summary>
	SelneRa.VideoRewardTypes mLastRewardTypeClicked;
	/// <summary>
	/// OnFreeButtonClick toggles this flag; while it is true, Update closes the widget on any press
	/// outside its bounds.
	/// </summary>
	bool mIsFreeRewardOpened = false;

	// Animation & GameObject references
	public GameObject _FreeRewardWidget;
	public Anim3D _FreeRewardAnim;

	// Buttons
	public UIButton _FreeEnergyButton;
	public UIButton _FreeCoinsButton;
	public UIButton _FreeCashButton;

	public GameObject _FreeEnergyButtonShiner;
	public GameObject _FreeCoinsButtonShiner;
	public GameObject _FreeCashButtonShiner;
	public UIWidget _DownArrow;
	public UIWidget _UpArrow;


	protected override void Awake ()
	{
		base.Awake ();
		// Hidden on wake, so Playhighlights sees the timer as inactive three seconds after Start
		// and plays the free-kick highlight, unless a countdown event has shown the timer in the
		// meantime.
		if(_FreeKickTimer != null)
			_FreeKickTimer.gameObject.SetActive(false);
	}

	// Use this for initialization
	void Start () 
	{
		// CheckFreeEnergyButtonStatus also fetches the manager if this field is still null.
		mEnergyManager = EnergyManager.GetInstance();
		mEnergyManager.OnEnergyUpdate += OnEnergyUpdate;

		SalePromoManager.AddListener(OnPromoSaleEvent);

		// With unlimited energy on, the count label is swapped for the unlimited widgets;
		// otherwise the count and the refill-timer visibility are drawn from the current values.
		if(mEnergyManager.pIsUnlimitedEnergyOn)
			HandleUnlimitedEnergyUpdate(true);
		else
			OnEnergyUpdate(mEnergyManager.EnergyCount, mEnergyManager.MaxEnergy);

		// Assign button delegates
		UIEventListener.Get(_SalePromoButton.gameObject).onClickBegin += (GameObject go) => { OnClickSalePromo(); };
		UIEventListener.Get(_CrownsBtn.gameObject).onClickBegin += (GameObject go) => { OnClickCrowns(); };
		UIEventListener.Get(_CashBtn.gameObject).onClickBegin += (GameObject go) => { OnClickCash(); };
		UIEventListener.Get(_LivesBtn.gameObject).onClickBegin += (GameObject go) => { OnClickLives(); };
		UIEventListener.Get(_ClashBtn.gameObject).onClickBegin += (GameObject go) => { OnClickTournament(); };
		UIEventListener.Get(_MultiplayerBtn.gameObject).onClickBegin += (GameObject go) => { OnClickMultiplayer(); };
		UIEventListener.Get(_LockerBtn.gameObject).onClickBegin += (GameObject go) => { OnClickLocker(); };
		UIEventListener.Get(_FreekKickBtn.gameObject).onClickBegin += (GameObject go) => { OnClickHandleFreeKick(); };
		// The challenge and gift buttons are optional. All handlers are anonymous lambdas that
		// ignore the clicked GameObject.
		if(_ChallengeFriends != null)
		UIEventListener.Get(_ChallengeFriends.gameObject).onClickBegin += (GameObject go) => { OnChallengeClicked(); };
		if(_GiftsBtn != null)
		UIEventListener.Get(_GiftsBtn.gameObject).onClickBegin += (GameObject go) => { OnClickHandleGift(); };

		// After subscribing, HandleCurrencyUpdate runs once directly, so the crowns and cash
		// buttons show values from the start.
		PlayerIOManager.UserData.OnCurrencyUpdate += HandleCurrencyUpdate;
		
		// Trigger first currency load
		HandleCurrencyUpdate();

		Singleton<TutorialManager>.Instance.OnTutorialFinsihed += HandleOnTutorialFinsihed;
		FreeKickManager.Instance.onFreeKickTimerUpdate += HandleonFreeKickTimerUpdate;
		FreeKickManager.Instance.OnActivateFreeKick += HandleOnActivateFreeKick;

		// Waits 3 seconds, then sets the free-kick highlight from the timer's visibility and
		// evaluates the multiplayer highlight.
		StartCoroutine(Playhighlights(3.0f));

		_TournamentTimerText.gameObject.SetActive(true);

		ProductVersionController.Init();

		// OnItemPurchased removes itself after the first purchase, and OnShown removes it for
		// paying users, so it hides the widget at most once.
		CGPurchaseManager.OnItemPurchased += OnItemPurchased;
	}

	private void OnItemPurchased(UnityEngine.Purchasing.Product inItem, string inText)
	{
		// Any completed purchase hides the free-reward widget and its up arrow, then the promo
		// grid is laid out again.
		_UpArrow.gameObject.SetActive(false);
		_FreeRewardWidget.transform.gameObject.SetActive(false);
		if(_PromoGrid != null)
			_PromoGrid.Reposition();

		CGPurchaseManager.OnItemPurchased -= OnItemPurchased;
	}
	
	// Called when the promo sale event starts or stops.
	private void OnPromoSaleEvent(bool isSaleActive)
	{
		// Toggling the parent makes the whole sale entry appear or disappear. The offer text is
		// the discount, then "% ", then the localized "off", so a discount of 30 reads "30% "
		// followed by that word.
		_SalePromoButton.transform.parent.gameObject.SetActive(isSaleActive);
		
		if(SalePromoManager.pSalePromoItem != null)
			_SalePromoOffer.text = SalePromoManager.pSalePromoItem._Discount.ToString() + "% " + Localization.Get("off");

		if(_PromoGrid != null)
			_PromoGrid.Reposition();
	}
	
	private void OnClickSalePromo()
	{
		SalePromoPanel.ShowSalePromoPanel(false);
	}
	
	// Update is called once per frame
	public override void Update () 
	{
		base.Update();

		mRefreshTimer -= Time.deltaTime;

		// The label refreshes only while a promo item exists. The countdown keeps falling below
		// zero while there is none, so the first frame after one appears refreshes at once; after
		// that, with _RefreshTimer at 1.0, the label updates roughly every second.
		if(SalePromoManager.pInstance != null && SalePromoManager.pSalePromoItem != null && mRefreshTimer < 0.0f)
		{
			_SalePromoTimer.text = TimeUtilities.GetTimerStringShort(SalePromoManager.pInstance.pTimeRemaining);
			mRefreshTimer = _RefreshTimer;
		}

		mTournamentTimer += Time.deltaTime;

		// Resetting to 0 instead of subtracting 1 drops the leftover fraction of a second.
		if(mTournamentTimer >= 1.0f)
		{
			mTournamentTimer = 0;

			_TournamentTimerText.text = TimeUtilities.GetTimerString(BRADADEX.WebService.GSConfiguration.pDailyLBReset);
		}

		// Until the highlight is active, this check runs every frame. Once the highlight shows,
		// the check stops here and only Show runs it again.
		if(mPlayingTournamentHighlight == false && _TournamentHighlight != null)
			CheckForTournamentHighlight();


		// Dismiss frame's childs when clicked anywhere on screen
		if(mIsFreeRewardOpened)
		{
			if(Input.GetMouseButtonDown(0))
			{
				// The widget bounds and the press position are compared in world space through the
				// UI camera. A press outside the rectangle calls OnFreeButtonClick, which toggles
				// the widget closed; a press inside leaves it open.
				Bounds bound = NGUIMath.CalculateAbsoluteWidgetBounds(_FreeRewardWidget.transform);
				Vector3 touchPosition = Input.mousePosition;
				touchPosition = UICamera.currentCamera.ScreenToWorldPoint(touchPosition);

				if(touchPosition.x < bound.min.x || touchPosition.x > bound.max.x || touchPosition.y > bound.max.y || touchPosition.y < bound.min.y)
					OnFreeButtonClick();
			}
		}
	}
	
	protected override void OnShown()
	{
		base.OnShown();

		// The sale entry is re-evaluated every time the panel is shown, not only on promo events.
		OnPromoSaleEvent(SalePromoManager.IsSalePromoAvailable());

		// If user is a paying user hide free offers wigdet component
		bool isPayingUser = UserData.IsPayingUser(); 

		_UpArrow.gameObject.SetActive(false);
		// Paying users never see the free-reward widget. The purchase handler is dropped because
		// it would only hide the widget again.
		if(isPayingUser == true)
		{
			_FreeRewardWidget.transform.gameObject.SetActive(false);
			CGPurchaseManager.OnItemPurchased -= OnItemPurchased;
		}

		if(_PromoGrid != null)
			_PromoGrid.Reposition();
	}
	IEnumerator Playhighlights(float inDelay)
	{
		yield return new WaitForSeconds(inDelay);
		// The free-kick highlight plays only while the timer is hidden, that is, while no
		// countdown is showing.
		PlayFreeKickHighlightsOnReady(!_FreeKickTimer.gameObject.activeSelf);
		CheckCurrentUserLevel();
	}
	void HandleOnActivateFreeKick (bool inStatus)
	{
		// true disables the free-kick button and shows its timer; false reverses both.
		if(_FreekKickBtn!=null)
		{
			_FreekKickBtn.SetDisabled(inStatus,true);
		}
		if(_FreeKickTimer!=null)
		{
			_FreeKickTimer.gameObject.SetActive(inStatus);
		}
	}
	/// <summary>
	/// When true, the highlight is shown and played; when false, it is hidden and stopped. Without
	/// an assigned highlight, nothing happens.
	/// </summary>
	void PlayFreeKickHighlightsOnReady(bool inFreeKickStatus)
	{
		if(_FreeKickHighlight!=null)
		{
			_FreeKickHighlight.gameObject.SetActive(inFreeKickStatus);
			if(inFreeKickStatus)
				_FreeKickHighlight.PlayDefaultAnim();
			else
				_FreeKickHighlight.Stop();
		}
	}
	/// <summary>
	/// The highlight shows only when requested and multiplayer has not been opened since the
	/// highlight stage began; after a click it stays hidden.
	/// </summary>
	void PlayMultiplayerHighlightsOnReady(bool inMultiplayerStatus)
	{
		if(_MultiplayerHighlight!=null)
		{
			if(!mMultiplayerClicked)
			{
				_MultiplayerHighlight.gameObject.SetActive(inMultiplayerStatus);
				if(inMultiplayerStatus)
					_MultiplayerHighlight.PlayDefaultAnim();
				else
					_MultiplayerHighlight.Stop();
			}
			else
			{
				_MultiplayerHighlight.gameObject.SetActive(false);
			}
		}
	}
	private void OnChallengeClicked()
	{
		PopupData pupData = new PopupData();
		pupData.title = Localization.Get("city_coming_soon").ToUpper()+" !";
		pupData.message = "challenge_frnds_coming_soon";
		pupData.showOk = true;

		if(Singleton<GuiManager>.Instance!=null)
			Singleton<GuiManager>.Instance.popupPanel.ShowPanel(pupData,true);
	}

	void CheckCurrentUserLevel()
	{
		// With period 3, a count of 9 gives 9 % 3 == 0 and highlights, while 10 gives 1 and does
		// not. A count of 0 is excluded by the first test even though 0 % n is 0.
		if(mCurrentLevel>0&&mCurrentLevel%_InitialRepeatLevel==0)
		{
			mPlayMultiplayerHighlight=true;
		}
		else
		{
			mPlayMultiplayerHighlight=false;
		}
		PlayMultiplayerHighlightsOnReady(mPlayMultiplayerHighlight);
	}
	void HandleonFreeKickTimerUpdate (double obj)
	{
		if(_FreeKickTimer!=null)
		{
			// obj is the number of seconds left. The first positive value after start or after a
			// zero runs this branch once, guarded by mSetKickState: the button is disabled, the
			// timer shown and the highlight stopped.
			if(!mSetKickState && obj > 0)
			{
				HandleOnActivateFreeKick(true);
				mSetKickState = true;
				if(_FreeKickTimer!=null)
				_FreeKickTimer.gameObject.SetActive(true);
				PlayFreeKickHighlightsOnReady(false);
			}
			else if(obj <=0)
			{
				// Zero or below clears the guard so the next positive value activates the branch
				// above again; it also hides the timer and shows the highlight.
				mSetKickState = false;
				if(_FreeKickTimer!=null)
				_FreeKickTimer.gameObject.SetActive(false);
				PlayFreeKickHighlightsOnReady(true);
			}
			// The timer sprite is the inverse of the countdown: it is visible only at zero or
			// below.
			if(_FreeKickTimer._Sprite!=null)
			_FreeKickTimer._Sprite.gameObject.SetActive(obj <= 0);
			// The label shows the hour, minute and second components, so 3725 seconds reads
			// 01:02:05. TimeSpan.Hours excludes whole days, so 90000 seconds reads 01:00:00.
			TimeSpan time = TimeSpan.FromSeconds(obj);
			_FreeKickTimer.SetText(string.Format("{0:00}:{1:00}:{2:00}", time.Hours,time.Minutes,time.Seconds), true);
		}
	}
	void OnClickHandleFreeKick()
	{
		PlayFreeKickHighlightsOnReady(false);
		if(ConnectivityMonitor.pIsInternetAvailable)
		{
			if(Singleton<GuiManager>.Instance!=null)
			{
				GuiManager.ShowTransitionPanel("loading");
				// The loading panel appears first, then the coroutine waits _TransitionDeay before
				// starting the free kick. Without a GuiManager, there is no panel and the wait is
				// zero seconds.
				StartCoroutine(ShowTransition(Singleton<GuiManager>.Instance._TransitionDeay,"FreeKick"));
			}
			else
			{
				StartCoroutine(ShowTransition(0,"FreeKick"));
			}
		}
		else
		{
			GuiManager.ShowNoInternetPopUp();
		}
	}

	void HandleOnHiddenGatePanel()
	{
		// Calls Show only when the panel is hidden.
		if(!isShown) Show(true);
	}
	
	private void HandleCurrencyUpdate()
	{
		if(_CrownsBtn != null)
			_CrownsBtn.SetText(UserData.GetSoftcurrency().ToString(), true);

		if(_CashBtn != null)
			_CashBtn.SetText(UserData.GetHardcurrency().ToString(), true);
	}

	private void HandleEnergyRefillCountdown(double inCountdownDuration)
	{
		// Negative durations are clamped to 0, so the label reads 00:00.
		if(inCountdownDuration < 0)
			inCountdownDuration = 0;
				
		TimeSpan time = TimeSpan.FromSeconds(inCountdownDuration);
		// Only minutes and seconds are shown: 125 seconds reads 02:05, and 3725 seconds also reads
		// 02:05 because the hour component is dropped.
		_LivesRefillTimerTxt.text = string.Format("{0:00}:{1:00}", time.Minutes,time.Seconds);
	}
	
	private void OnEnergyUpdate(int inCurrentEnergy, int inMaxEnergy)
	{
		// For 3 of 5 the label reads "3/5" and the refill timer shows; at 5/5 the timer hides, and
		// with unlimited energy it stays enabled.
		_LivesText.text = inCurrentEnergy + "/" + inMaxEnergy;

		if(mEnergyManager.pIsUnlimitedEnergyOn)
			_LivesRefillTimerTxt.enabled = true;
		else
			_LivesRefillTimerTxt.enabled = inCurrentEnergy < inMaxEnergy;
	}
	
	private void HandleUnlimitedEnergyUpdate(bool inTurnedOn)
	{		
		// Swaps which group of widgets is active. Turning unlimited energy off restores the count
		// widgets and redraws them from the manager, so the refill-timer visibility matches the
		// current count.
		if(inTurnedOn)
		{
			_LivesText.gameObject.SetActive(false);
			_LivesRefillTimerTxt.gameObject.SetActive(false);
			_UnlimitedBoosterTxt.gameObject.SetActive(true);
			_UnlimitedTimer.gameObject.SetActive(true);
			_UnlimitedSprite.gameObject.SetActive(true);
		}
		else
		{
			_UnlimitedBoosterTxt.gameObject.SetActive(false);
			_UnlimitedTimer.gameObject.SetActive(false);
			_UnlimitedSprite.gameObject.SetActive(false);
			_LivesText.gameObject.SetActive(true);
			_LivesRefillTimerTxt.gameObject.SetActive(true);
			OnEnergyUpdate(mEnergyManager.EnergyCount, mEnergyManager.MaxEnergy);
		}
	}

	private void HandleUnlimitedEnergyCountdown(double inCountdownTime)
	{
		// A negative time is clamped to 0 and also disables the refill timer label. 5400 seconds
		// reads 01:30:00.
		if(inCountdownTime < 0)
		{
			_LivesRefillTimerTxt.enabled = false;
			inCountdownTime = 0;
		}
				
		TimeSpan time = TimeSpan.FromSeconds(inCountdownTime);
		_UnlimitedTimer.text = string.Format("{0:00}:{1:00}:{2:00}", time.Hours,time.Minutes,time.Seconds);
	}
	
	private void OnClickBegin()
	{
		// Shows the loading cursor; OnBuyLivesPanelLoaded hides it on both completion and failure.
		UiLoadingCursor.Show(true);
	}
	
	private void OnClickGifts()
	{
		Debug.LogError("OnClickGifts : IMPLEMENT ME");	
	}
	
	public void OnClickLives()
	{ 
		// The first press loads the prefab asynchronously, and OnBuyLivesPanelLoaded keeps the
		// instance, so later presses only show it. A failed load leaves the field null, so the
		// next press tries again.
		if(_BuyLivesPanel == null)
		{
			ResourceManager.Load("buylives/Panel - BuyLives", OnBuyLivesPanelLoaded);	
		}
		else
		{
			_BuyLivesPanel.Show();
		}
	}

	public override void Show (bool animate = true)
	{
		base.Show(animate);

		_CrownsText.text = UserData.GetSoftcurrency().ToString();
		if(_BallsText != null)
			_BallsText.text = StageManager.Instance.GetBallsEarned().ToString();

		PlayerIOManager.UserData.RefreshData();

		// The stage count drives both the period switch below and CheckCurrentUserLevel.
		mCurrentLevel = StageManager.CurrentStageMatchInfo.Length;

		if(mCurrentLevel >= _InitialRepeatLevel)
		_InitialRepeatLevel = _RepeaterLevel;

		// Away from a highlight stage the clicked flag is cleared. With period 3, a count of 10
		// clears it and a count of 12 keeps it.
		if(mCurrentLevel % _InitialRepeatLevel != 0)
			mMultiplayerClicked = false;

		CheckCurrentUserLevel();

		CheckForNotifications();
		// The sprite shows when the timer is hidden, the same rule as in
		// HandleonFreeKickTimerUpdate.
		if(_FreeKickTimer != null && _FreeKickTimer._Sprite != null)
		{
			_FreeKickTimer._Sprite.gameObject.SetActive(!_FreeKickTimer.gameObject.activeSelf);
		}

		if(_TournamentHighlight != null)
			CheckForTournamentHighlight();
	}

	void CheckForTournamentHighlight()
	{
		// dt starts at the current server time; a stored NextPlayTime replaces it, and the
		// highlight turns on once that time has passed.
		DateTime dt = ServerTime.pCurrentTime;

		// DateTime.Parse reads the stored string with the current culture and throws if it cannot
		// read it.
		if(UserData.HasKey("NextPlayTime"))
			dt = DateTime.Parse((string)UserData.GetData("NextPlayTime"));

		mPlayingTournamentHighlight = dt < ServerTime.pCurrentTime;
		_TournamentHighlight.SetActive(mPlayingTournamentHighlight);
	}
	
	void OnGetUserRank (WebServiceEvent inEvent, string inData, object inUserData)
	{
		if(inEvent == WebServiceEvent.COMPLETE)
		{
			if(_TournamentRankText != null)
			{
				int rank = 0;
				// Non-numeric replies are ignored. A rank of 12345 is shown as "# 12,345" because
				// of the en-US group separator.
				if(int.TryParse(inData, out rank))
					_TournamentRankText.text = "# "+ rank.ToString("N0", CultureInfo.CreateSpecificCulture("en-US"));
			}
		}
	}

	private void HandleOnTutorialFinsihed(Tutorial obj)
	{
		// The tournament and store branches unsubscribe before navigating, so each acts once. The
		// multiplayer branch keeps the subscription and opens multiplayer every time that tutorial
		// finishes.
		if(obj.name.Equals("TutorialTournament"))
		{
			Singleton<TutorialManager>.Instance.OnTutorialFinsihed -= HandleOnTutorialFinsihed;
			OnClickTournament();
		}
		else if(obj.name.Equals("TutorialMultiplayer"))
		{			
				OnClickMultiplayer();
		}
		else if(obj.name.Equals("TutorialStore"))
		{			
			Singleton<TutorialManager>.Instance.OnTutorialFinsihed -= HandleOnTutorialFinsihed;
			OnClickCash();
		}
	}
	
	void OnClickLocker()
	{

			// There is no connectivity check here. The coroutine starts before the loading panel
			// is shown, and both happen in the same frame.
			if(Singleton<GuiManager>.Instance!=null)
			{
					StartCoroutine(ShowTransition(Singleton<GuiManager>.Instance._TransitionDeay,"Locker Room"));
					GuiManager.ShowTransitionPanel("loading");
			}
			else
			{
					StartCoroutine(ShowTransition(0,"Locker Room"));
			}
		}
	public void OnClickMultiplayer()
	{
		// Uses the live stage count and the current period. On a highlight stage, the click marks
		// multiplayer as visited and hides the highlight.
		if(StageManager.CurrentStageMatchInfo.Length%_InitialRepeatLevel==0)
		{
			mMultiplayerClicked = true;
			if(mPlayMultiplayerHighlight)
			{
				PlayMultiplayerHighlightsOnReady(false);	
			}
		}
		if(ConnectivityMonitor.pIsInternetAvailable)
		{
			if(Singleton<GuiManager>.Instance!=null)
			{
				// The player model is put in home position before the loading panel and the
				// transition.
				Singleton<PlayerModelAligner>.Instance.SetPositionMode(PositionMode.Home);
				GuiManager.ShowTransitionPanel("loading");
				StartCoroutine(ShowTransition(Singleton<GuiManager>.Instance._TransitionDeay,"Multiplayer"));
			}
			else
			{
				StartCoroutine(ShowTransition(0,"Multiplayer"));
			}
		}
		else
		{
			GuiManager.ShowNoInternetPopUp();
		}
	}
	
	IEnumerator ShowTransition(float inDelay,string inState)
	{
		yield return new WaitForSeconds(inDelay);
		// "FreeKick" is a marker rather than a state name: it starts the free kick. Any other
		// string is passed to BullyFSM as a state. The panel hides after either.
		if(inState!="FreeKick")
		{
			BullyFSM.pInstance.ChangeState(inState);
		}
		else
		{
			FreeKickManager.Instance.InitializeFreeKick();
		}
		Hide(true);
	}
	void CheckForNotifications()
	{
		// The sprite is hidden first, so a null or empty article list leaves it hidden; three
		// articles show "3".
		_LockerRoomNotifications._Sprite.gameObject.SetActive(false);
		if(Data.Persistent._Articles!=null)
		{
			if(Data.Persistent._Articles.Count>0)
			{
				_LockerRoomNotifications._Sprite.gameObject.SetActive(true);
				_LockerRoomNotifications.SetText(Data.Persistent._Articles.Count.ToString(),true);
			}
		}		
	}
	void OnClickTournament()
	{
		LoadTournament();		
	}
	void LoadTournament ()
	{
		if(ConnectivityMonitor.pIsInternetAvailable)
		{
			// Stores the realtimeSinceStartup value under "LeagueEnteredTime" before the
			// transition delay starts.
			PlayerPrefs.SetFloat("LeagueEnteredTime", Time.realtimeSinceStartup);
			if(Singleton<GuiManager>.Instance!=null)
			{
				GuiManager.ShowTransitionPanel("loading");
				StartCoroutine(ShowTransition(Singleton<GuiManager>.Instance._TransitionDeay,"Blitz Pre Match"));
			}
			else
			{
				StartCoroutine(ShowTransition(0,"Blitz Pre Match"));
			}
		}
		else
			GuiManager.ShowNoInternetPopUp();
	}
	
	private void OnClickCash()
	{
		Singleton<PurchaseManager>.Instance.ShowPurchaseUI(CurrencyType.HardCurrency);
	}
	private void OnClickCrowns()
	{ 		
		Singleton<PurchaseManager>.Instance.ShowPurchaseUI(CurrencyType.SoftCurrency);
	}
	

	private void OnBuyLivesPanelLoaded(ResourceEvent inEvent, string inUrl, object inObject, object inData)
	{
		if(inEvent.Equals(ResourceEvent.COMPLETE))
		{
			// The instance is parented under "[UI]/Anchor/StatePanels". Setting transform.parent
			// keeps the world position and scale, so local position and scale are reset to center
			// it at unit size.
			GameObject go = UnityEngine.Object.Instantiate((GameObject) inObject) as GameObject;

			// Find popup anchor
			GameObject root = GameObject.Find("[UI]/Anchor/StatePanels").transform.gameObject;

			// Remap parent
			go.transform.parent = root.transform;

			// Set position to center
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;

			_BuyLivesPanel = go.GetComponent<LivesRefillPanel>();
			_BuyLivesPanel.Show();

			// Hide loading cursor
			UiLoadingCursor.Show(false);
		}
		else if(inEvent.Equals(ResourceEvent.FAILED))
		{
			// On failure only the cursor is hidden, and _BuyLivesPanel stays null.
			UiLoadingCursor.Show(false);
		}
	}
	
	void OnClickHandleGift()
	{
		if(ConnectivityMonitor.pIsInternetAvailable)
		{
			// Logged-in users go straight to gifting. Other users subscribe to the requests and
			// friends events and get the connect panel, whose callbacks either mark the connection
			// or drop those subscriptions.
			if(FacebookManager.pIsLoggedIn)
			{
				LoadGiftingUI(true);
			}
			else
			{
				FacebookManager.Instance.OnReadRequests+= OnReadRequestEvent;
				FacebookManager.Instance.OnGetFriends+= OnGetFriendsEvent;
				FacebookConnectPanel.Show(OnClickConnectToFB, OnCancelConnectToFB);
			}
		}
		else
		{
			GuiManager.ShowNoInternetPopUp();
		}
	}

	void OnClickConnectToFB ()
	{
		// Marks that connect was chosen and opens gifting right away, regardless of the friends
		// and requests flags.
		mCallBackReeived = true;
		LoadGiftingUI(true);
	}

	void OnCancelConnectToFB ()
	{
		FacebookManager.Instance.OnReadRequests-= OnReadRequestEvent;
		FacebookManager.Instance.OnGetFriends-= OnGetFriendsEvent;
	}
	
	void OnGetFriendsEvent(bool status)
	{
		// Each of these handlers removes itself after its first call, ignores status, sets its own
		// flag, and opens gifting only when all four flags are set.
		FacebookManager.Instance.OnGetFriends-= OnGetFriendsEvent;
		mFriendListLoaded=true;
		if(mCallBackReeived&&mFriendListLoaded&&mRequestListLoaded&&mReadGiftsState)
		{
			LoadGiftingUI(true);
		}
	}
	void OnReadRequestEvent(bool status)
	{
		FacebookManager.Instance.OnReadRequests-= OnReadRequestEvent;
		mRequestListLoaded=true;
		if(mCallBackReeived&&mFriendListLoaded&&mRequestListLoaded&&mReadGiftsState)
		{
			LoadGiftingUI(true);
		}
	}
	
	void LoadGiftingUI(bool status)
	{
		// false shows only the failure popup. true shows the connected message, then instantiates
		// the gifting prefab under the overlay panels at the local origin and unit scale; if the
		// prefab is missing, only the message appears.
		if(status)
		{
			GuiManager.ShowConnectedToFBMessage();			
		}
		else 
		{
			Singleton<GuiManager>.Instance.popupPanel.ShowPanel(Localization.Get("fb_conn_failed"),false);
		}
		if(status)
		{
			GameObject go = ResourceManager.LoadFromResources<GameObject>("Panel - Gifting");
			if(go!=null)
			{
				GameObject goL = UnityEngine.Object.Instantiate(go) as GameObject;
				goL.transform.parent = Singleton<GuiManager>.Instance._OverlayPanels;
				goL.transform.localPosition = Vector3.zero;
				goL.transform.localScale = Vector3.one;
				goL.GetComponent<GiftsPanel>().Show(true);
			}
		}
		
	}

	public void OnFreeButtonClick()
	{
		// Each call toggles the widget. Opening shows the up arrow, refreshes all three button
		// states and plays "OnClick_In"; closing shows the down arrow and plays "OnClick_Out".
		mIsFreeRewardOpened = !mIsFreeRewardOpened;
		string animName = mIsFreeRewardOpened ? "OnClick_In" : "OnClick_Out";

		_UpArrow.gameObject.SetActive(mIsFreeRewardOpened == true);
		_DownArrow.gameObject.SetActive(mIsFreeRewardOpened == false);

		if(mIsFreeRewardOpened == true)
		{
			CheckFreeEnergyButtonStatus ();
			SetWatchAdButtonStatus();
		}

		_FreeRewardAnim.Play(animName);
	}

	// ========================================== Widget unlimited lives callbacks =======================================
	public void OnFreeHeartClick()
	{
		// Only the reward type and a placement string are passed here. The grant happens in
		// OnCollectRewards after VideoAdStateHandler sees the ad close.
		if(ConnectivityMonitor.pIsInternetAvailable)
		{
			mLastRewardTypeClicked = VideoRewardTypes.Energy;
			RenbevikAdManager.ShowRewardAds(mLastRewardTypeClicked, VideoAdStateHandler, "CareerMapFreeEnergyButton");
		}
		else
			ShowNoInternetPopUp();
	}

	// ========================================== Widget watch an ad callbacks =======================================
	public void OnFreeCoinsClick()
	{
		// Same flow as the energy button, with the coins type; the placement string is passed as
		// it stands.
		if(ConnectivityMonitor.pIsInternetAvailable)
		{
			mLastRewardTypeClicked = VideoRewardTypes.Coins;
			RenbevikAdManager.ShowRewardAds(mLastRewardTypeClicked, VideoAdStateHandler, "CareerMapFreeCashButton");
		}
		else
			ShowNoInternetPopUp();
	}

	/// <summary>
	/// Same flow, with the cash type, which OnCollectRewards grants as hard currency.
	/// </summary>
	public void OnFreeCashClick()
	{
		if(ConnectivityMonitor.pIsInternetAvailable)
		{
			mLastRewardTypeClicked = VideoRewardTypes.Cash;
			RenbevikAdManager.ShowRewardAds(mLastRewardTypeClicked, VideoAdStateHandler, "CareerMapFreeGoldButton");
		}
		else
			ShowNoInternetPopUp();
	}

	private void CheckFreeEnergyButtonStatus()
	{
		bool isEnabled = false;
		// Enabled only when energy is not full and either no video date is stored or the stored
		// date falls on an earlier server day. Full energy disables the button in every case.
		string lastEnergyRefillDate = (string)UserData.GetData(mLastVideoEnergyRefillTime, string.Empty);
		mFreeEnergyVidCount = 0;
		
		if(mEnergyManager == null)
			mEnergyManager = EnergyManager.GetInstance();
		
		if(mEnergyManager.pHasFullEnergy == false)
		{
			// User didn't watch any videos so far
			if(string.IsNullOrEmpty(lastEnergyRefillDate))
			{
				isEnabled = true;
			}
			else
			{
				// An unparsable stored date, e.g. one written under another culture, counts as an
				// earlier day.
				DateTime refillTime;
				if(!DateTime.TryParse(lastEnergyRefillDate, out refillTime))
					refillTime = DateTime.MinValue;
				// Counts whole calendar days between the stored date and today. A date from
				// yesterday gives 1 and enables the button. A date from today gives 0, loads
				// today's count and leaves the button disabled. A later date gives a negative
				// value and also leaves it disabled.
				TimeSpan timeSpan = ServerTime.pCurrentTime.Date.Subtract(refillTime.Date);
				
				// Check if energy was already refilled for today
				if(timeSpan.Days == 0)
				{
					mFreeEnergyVidCount = (int)UserData.GetData(mVideoEnergyRefillCount, 0);
				}
				else if(timeSpan.Days > 0)
				{
					isEnabled = true;
				}
			}
		}
		
		if(_FreeEnergyButton != null)
		{
			_FreeEnergyButton.isEnabled = isEnabled;
			if(_FreeEnergyButtonShiner != null && isEnabled == false)
			{
				_FreeEnergyButtonShiner.gameObject.SetActive(false);
			}
			
			else if(_FreeEnergyButtonShiner != null)
			{
				_FreeEnergyButtonShiner.gameObject.SetActive(true);
			}
		}
	}
	
	private void VideoAdStateHandler(object inSender, AdState inState)
	{
		// Only AdCloseFinish acts: it shows the reward popup with the amount for the remembered
		// type, and OnCollectRewards runs on collect.
		if(inState == AdState.AdCloseFinish)
		{
			int rewardValue = CGAdManager.GetRewardValueForType(mLastRewardTypeClicked);
			Singleton<GuiManager>.Instance._VideoRewardPopupPanel.ShowRewardPopup(mLastRewardTypeClicked, rewardValue, Localization.Get(CGAdManager.pVideoRewardsText), OnCollectRewards);

		}
	}

	private void OnCollectRewards()
	{
		if(mLastRewardTypeClicked == VideoRewardTypes.Energy)
		{
			VideoRewardTypes type = VideoRewardTypes.Energy;
			int rewardValue = CGAdManager.GetRewardValueForType(type);
			
			mEnergyManager.AddEnergy(rewardValue,true,true);
			
			// Only the first video of a day writes the date, because the status check resets the
			// count to 0 whenever the stored date is from an earlier day.
			if(mFreeEnergyVidCount == 0)
				UserData.AddData(mLastVideoEnergyRefillTime, ServerTime.pCurrentTime.ToString());
			
			// Example: the first energy video of a new day finds a count of 0, stores today's date
			// and a count of 1, then the recheck sees 0 days and disables the button. While the
			// widget gates access, this allows one video per server day.
			mFreeEnergyVidCount++;
			UserData.AddData(mVideoEnergyRefillCount,mFreeEnergyVidCount);
			
			CheckFreeEnergyButtonStatus();
		}
		else if(mLastRewardTypeClicked == VideoRewardTypes.Coins)
		{
			VideoRewardTypes type = VideoRewardTypes.Coins;
			int rewardValue = CGAdManager.GetRewardValueForType(type);
			PlayerIOManager.UserData.AddCurrency(CurrencyType.SoftCurrency,rewardValue);
			
			// Coins follow the same date and count rule, and SetWatchAdButtonStatus then rechecks
			// both coins and cash.
			if(mFreeCoinsVidCount == 0)
				UserData.AddData(mCoinsLastVideoRewardTime, ServerTime.pCurrentTime.ToString());
			
			mFreeCoinsVidCount++;
			UserData.AddData(mCoinsVideoRewardCount,mFreeCoinsVidCount);
			
			SetWatchAdButtonStatus();
		}
		else if(mLastRewardTypeClicked == VideoRewardTypes.Cash)
		{
			VideoRewardTypes type = VideoRewardTypes.Cash;
			int rewardValue = CGAdManager.GetRewardValueForType(type);
			PlayerIOManager.UserData.AddCurrency(CurrencyType.HardCurrency,rewardValue);
			
			if(mFreeCashVidCount == 0)
				UserData.AddData(mCashLastVideoRewardTime, ServerTime.pCurrentTime.ToString());
			
			mFreeCashVidCount++;
			UserData.AddData(mCashVideoRewardCount,mFreeCashVidCount);
			
			SetWatchAdButtonStatus();
		}
	}
	
	private void ShowNoInternetPopUp()
	{
		// Closes any popup already showing before the no-internet popup opens.
		if(Singleton<GuiManager>.Instance.popupPanel.isShown)
			Singleton<GuiManager>.Instance.popupPanel.HidePanel(true);
		
		GuiManager.ShowNoInternetPopUp();
	}

	private void SetWatchAdButtonStatus()
	{
		// Applies the same day rules as the energy button to coins and cash, without an energy
		// condition; each type keeps its own date and count keys.
		bool coinsEnabled = false;
		bool cashEnabled = false;
		
		string lastCoinsRewardDate = string.Empty;
		string lastCashRewardDate = string.Empty;

		lastCoinsRewardDate = (string)UserData.GetData(mCoinsLastVideoRewardTime, string.Empty);
		lastCashRewardDate = (string)UserData.GetData(mCashLastVideoRewardTime, string.Empty);
		
		// Both counts are reset here, so a type whose stored date is not today keeps 0, and its
		// next collect writes a fresh date.
		mFreeCoinsVidCount = 0;
		mFreeCashVidCount = 0;
		
		// COINS CHECK
		// User didn't watch any videos so far
		if(string.IsNullOrEmpty(lastCoinsRewardDate))
		{
			coinsEnabled = true;
		}
		else
		{
			// An unparsable stored date counts as an earlier day.
			DateTime rewardTime;
			if(!DateTime.TryParse(lastCoinsRewardDate, out rewardTime))
				rewardTime = DateTime.MinValue;
			TimeSpan timeSpan = ServerTime.pCurrentTime.Date.Subtract(rewardTime.Date);
			
			// Check if coins were already rewarded for today
			if(timeSpan.Days == 0)
			{
				mFreeCoinsVidCount = (int)UserData.GetData(mCoinsVideoRewardCount, 0);
			}
			else if(timeSpan.Days > 0)
			{
				coinsEnabled = true;
			}
		}
		
		// CASH CHECK
		// User didn't watch any videos so far
		if(string.IsNullOrEmpty(lastCashRewardDate))
		{
			cashEnabled = true;
		}
		else
		{
			// An unparsable stored date counts as an earlier day.
			DateTime rewardTime;
			if(!DateTime.TryParse(lastCashRewardDate, out rewardTime))
				rewardTime = DateTime.MinValue;
			TimeSpan timeSpan = ServerTime.pCurrentTime.Date.Subtract(rewardTime.Date);
			
			// Check if cash was already rewarded for today
			if(timeSpan.Days == 0)
			{
				mFreeCashVidCount =(int)UserData.GetData(mCashVideoRewardCount, 0);
			}
			else if(timeSpan.Days > 0)
			{
				cashEnabled = true;
			}
		}

		// Each shiner follows its button's enabled state.
		if(_FreeCoinsButton != null)
		{
			_FreeCoinsButton.isEnabled = coinsEnabled;
			if(_FreeCoinsButtonShiner != null && coinsEnabled == false)
			{
				_FreeCoinsButtonShiner.SetActive(false);
			}
			else if(_FreeCoinsButtonShiner != null)
			{
				_FreeCoinsButtonShiner.SetActive(true);
			}
		}

		if(_FreeCashButton != null)
		{
			_FreeCashButton.isEnabled = cashEnabled;
			if(_FreeCashButtonShiner != null && cashEnabled == false)
			{
				_FreeCashButtonShiner.SetActive(false);
			}
			else if(_FreeCashButtonShiner != null)
			{
				_FreeCashButtonShiner.SetActive(true);
			}
		}
	}
	// ========================================== Widget real time tournament callbacks =======================================
	public void OnRealTimeTournamentClick()
	{
		// Switches to the "KOTournament" state after a zero-second wait, with no connectivity
		// check and no loading panel.
		StartCoroutine(ShowTransition(0,"KOTournament"));
	}
}
