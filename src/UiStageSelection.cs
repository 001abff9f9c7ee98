using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SelneRa;
using SLocalization = SelneRa.Localization;
using SelneRa.Networking; 
using SelneRa.Gameplay;
using SelneRa.Gameplay.Achievements;
using SelneRa.UI;
using SelneRa.SoccerHeroes.Gameplay.MedalSystem;
using GameSparks.Api.Responses;
using GameSparks.Core;
using System;
using SelneRa.Notifications;
using SelneRa.SoccerHeroes.Gameplay;
using BRADADEX;
#if UNITY_ANDROID
using GooglePlayGames.BasicApi;
#endif

public class UiStageSelection : UiStageSelectionBase 
{
    [System.Serializable]
	public class StageSelectionToggle
	{
		public UIToggle    _Toggle;
		public CGWidget    _Widget;
        public GameObject _Locked;
        public Anim3D      _UnLockedAnim3D;
        public Anim3D      _ButtonAnim;
	} 

    public static System.Action<CGMatchArenaSettings.CGMatchAreana> OnStageSelection;
    public static System.Action OnBackButtonClicked;
    public static UiStageSelection Instance;

    CGMatchArenaSettings mOneVsOneArenaSettings;
    CGMatchArenaSettings mOneVsThreeArenaSettings;
    CGMatchArenaSettings m2RoundsTournamentSettings;
    CGMatchArenaSettings m3RoundsTournamentSettings;
    CGMatchArenaSettings mSelectedSettings;
    GameObject mCenterdObject;
    GameObject mStagePool;

    List<UiStageInfo>    mStages = new List<UiStageInfo>();

    public GameObject    _StageTemplate;
    public GameObject    _PWFPreMatch;
    public UIWidget      _RightGroup, _LeftGroup;
    public CGWidget      _LockedToolTip;
    public CGWidget      _Player, _Opponet;
    public UITexture     _PlayerCountry, _OpponetCountry;
    public UIScrollView  _ScrollView;
    public Transform     _MainContainer;
    public StageSelectionToggle _LeftSelection, _RightSelection;
    public UIGrid        _Grid;
    Vector3              mGridStartPos = Vector3.zero;
    public string        _OneVsOneToggleIcon, _OneVsThreeToggleIcon, _Tournament2RoundsToggleIcon, _Tournament3RoundsToggleIcon;
    
    public GameObject    _DisableDrag;
    public GameObject    _DisableTouch;
   
    static int           mSelectedTier = -1;
    static int           mCurrentVsGlobalWins = -1;
    static int           mCurrentKOTWins = -1;

    UICenterOnChild      mCenterOnChild;
    static CGPlayerInfo  mOpponetInfo;
    string               mShowingForState;
    const string         mUnlockedToolTipKey = "unlocked_play_now";

    int                  mCurrentVsGlobalIndex = -1;
    int                  mCurrentVsThreeGlobalIndex;
    int                  mCurrentTournamentIndex = -1;
    int                  mCurrentThreeRoundTournamentIndex;
    int                  mCurrentFriendsIndex = -1;
    UIToggle             mVsGlobalToggleSelection;
    UIToggle             mTournamentToggleSelection;
    CGWidget             mBackBtnCollider;
    bool                 mCanSetIndex = true;
    bool                 mVsGlobalSet = true;
    bool                 mTournamentSet = true;
    
    bool                 mVsThreeGlobalSet = true;
    bool                 mThreeRoundTournamentSet = true;

    bool                 mFriendsSet = true;
    

    bool                 isDraging = false;
    int                  mLBCallbackCount;
    public static bool   pShowInterstitials = false;

    public float         _WaitTime = 1.0f;
    
    public const string  _RefreshTimerKey = "RefreshTimerKey";
    bool                 mFirstVisit = true;

    public static RemotePlayerData mOpponetInfoGS = default(RemotePlayerData);

    protected override void Awake()
	{
		Instance = this;
		base.Awake ();
		SLocalization.onLocalize += OnLanguageChange;
		mBackBtnCollider        = _BackButton.GetComponent<CGWidget>();
		mCenterOnChild          = _ScrollView.GetComponentInChildren<UICenterOnChild>();
		_ScrollView.centerOnChild = mCenterOnChild;
        mStagePool = new GameObject("Pool");
        mStagePool.transform.parent = gameObject.transform;
        mCenterOnChild.onCenter += OnWidgetCenter;
		_ScrollView.onDragStarted += OnDragStarted;
		_ScrollView.onStoppedMoving += OnStopedMoveing;
     
		FourPlayersMatchTie.OnNewMatchButtonClicked = OnNewMatchButtonClicked;
        RenbevikAdManager.OnInterstitialsClosed += HandleOnInterstitialClosed;
	}

  
    
	public static bool HasInstance()
	{
		return Instance != null;
	}

    void OnSettingLoadEvent(ResourceEvent inEvent, string inPath, object inObject, object inUserdata)
	{	
		if(inEvent == ResourceEvent.COMPLETE)
		{
			if(mShowingForState == "OneVsOne")
			{
				if(_LeftSelection._Toggle.value)
				{
					if(mOneVsOneArenaSettings == null)
					{
						mSelectedSettings = mOneVsOneArenaSettings = (inObject as CGMatchArenaSettings);
					}
				}
				else
				{
					if(mOneVsThreeArenaSettings == null)
					{
						mSelectedSettings = mOneVsThreeArenaSettings = (inObject as CGMatchArenaSettings);
					}
				}
			}
			else if(mShowingForState == "KOTournament")
			{
				if(_LeftSelection._Toggle.value)
				{
					if(m2RoundsTournamentSettings == null)
					{
						mSelectedSettings = m2RoundsTournamentSettings = (inObject as CGMatchArenaSettings);
					}
				}
                  else
                  {
                      if(m3RoundsTournamentSettings == null)
                      {
                          mSelectedSettings = m3RoundsTournamentSettings = (inObject as CGMatchArenaSettings);
                      }
                  }
			}
			else if(mShowingForState == "ChallengeFriends")
			{
				if(mOneVsOneArenaSettings == null)
				{
					mSelectedSettings = mOneVsOneArenaSettings = (inObject as CGMatchArenaSettings);
				}
			}
            
            UiLoadingCursor.Show(false);
            PopulateStages();
           

            if (!pShowInterstitials && !mDidWinABag && mSelectedTier == -1)
			{
				CheckForBagReward();
            }

            if (mSelectedTier == -1)
            {
                for (int i = 0; i < mStages.Count; i++)
                {
                    if (mSelectedSettings._Arena[i]._IsAvailableToPlay)
                        CheckTierLockedStatus(i);
                }
            }
		}
		else if(inEvent == ResourceEvent.ERROR)
		{
            UiLoadingCursor.Show(false);
		}
	}

	public override void Show(bool animate = true)
	{
		base.Show (animate);
        if (animate)
        {
            if (mSelectedTier == -1 && Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialvsBot"))
            {
                CheckForPreviousWonBags();
            }
            else if (!pShowInterstitials)
            {
                CheckForBagReward();
            }
        }
	}

    void HandleOnInterstitialClosed(AdState inState)
    {
        UiLoadingCursor.Show(false);
        if (inState == AdState.AdFailedToLoad)
        {
            CheckForBagReward();
        }
        else
        {
            mWaitTime = _WaitTime;
            mCheckServerConnection = true;
        }
    }

    bool  mCheckServerConnection;
    float mWaitTime;
    public override void Update()
    {
        base.Update();

        if (mCheckServerConnection && CGMultiplayerManager.pIsConnected)
        {
            mWaitTime -= Time.deltaTime;
            if (mWaitTime <= 0.0f)
            {
                mCheckServerConnection = false;
                CheckForBagReward();
            }
        }
    }

    public void OnTableInAnimComplete()
    {
		DisableDragAndTouch(false);
		
        if(pShowInterstitials)
        {
            UiLoadingCursor.Show(true);
            pShowInterstitials = false;

            if (mShowingForState == "OneVsOne")
                RenbevikAdManager.ShowInterstitials(SelneRa.AdsPlacementType.MultiplayerMatchEnd);
            else if (mShowingForState == "KOTournament")
                RenbevikAdManager.ShowInterstitials(SelneRa.AdsPlacementType.ClashExit);
            else
                HandleOnInterstitialClosed(AdState.AdFailedToLoad);

        }

    }


    protected override void OnShown ()
	{
		base.OnShown ();
		if(mBackBtnCollider != null)
		{
			DisableDragAndTouch(true);
		}

		_Grid.GetComponent<Anim3D>().PlayDefaultAnim();
		GuiSingleton<UiTopBar>.Instance.Show (true);
		GuiSingleton<UiBottomBar>.Instance.Hide (true);

		_BackButton.gameObject.SetActive(Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialvsBot"));



        if (mGridStartPos == Vector3.zero)
        {
            mGridStartPos = _Grid.transform.localPosition;
        }

		bool showToggle = mShowingForState == "OneVsOne" || mShowingForState == "KOTournament";

        _LeftSelection._Widget.gameObject.SetActive (showToggle);
		_RightSelection._Widget.gameObject.SetActive (showToggle);

		if(showToggle)
		{
			bool oneVsOne = mShowingForState == "OneVsOne";
			_LeftSelection._Widget.SetText(oneVsOne ? SLocalization.Get("onevsone") : SLocalization.Get("2rounds"), true);
			_RightSelection._Widget.SetText(oneVsOne ? SLocalization.Get("onevsthree") : SLocalization.Get("3rounds"), true);
			if(oneVsOne)
			{
				bool unlockVsThree = MedalSystemManager.GetPlayersTotalMedals() >= MedalSystemManager.GetRequiredQuanitityToUnlockMode(GameType.OneVsThree) || MedalSystemManager._OverrideMedalsCountForTiers;
				if(_LeftSelection._Widget._Sprite != null)
				{
					_LeftSelection._Widget._Sprite.spriteName = _OneVsOneToggleIcon;
				}
				if(_RightSelection._Widget._Sprite != null)
				{
					_RightSelection._Widget._Sprite.spriteName = _OneVsThreeToggleIcon;
				}
                if(!unlockVsThree)
                {
                    StartCoroutine(ToggleToolTip(false, GameType.OneVsThree));
                }
                else if (GuiSingleton<UiMainMenu>.Instance != null && GuiSingleton<UiMainMenu>.Instance._LastShownVsStageUI)
                {
                    ToggleToolTipWraper();
                }
			}
			else
			{
				if(_LeftSelection._Widget._Sprite != null)
				{
					_LeftSelection._Widget._Sprite.spriteName = _Tournament2RoundsToggleIcon;
				}
				if(_RightSelection._Widget._Sprite != null)
				{
					_RightSelection._Widget._Sprite.spriteName = _Tournament3RoundsToggleIcon;
				}
				bool unlockThreeRounds = MedalSystemManager.GetPlayersTotalMedals() >= MedalSystemManager.GetRequiredQuanitityToUnlockMode(GameType.ThreeRounds) || MedalSystemManager._OverrideMedalsCountForTiers;
				if(!unlockThreeRounds)
                {
                    StartCoroutine(ToggleToolTip(false, GameType.ThreeRounds));
                }
                else if (GuiSingleton<UiMainMenu>.Instance != null && GuiSingleton<UiMainMenu>.Instance._LastShownTournamentUI)
                {
                    ToggleToolTipWraper();
                }
			}
			UserData.Save();
			if(oneVsOne)
			{
				if(mVsGlobalToggleSelection == null)
				{
					if(!_LeftSelection._Toggle.value)
						_LeftSelection._Toggle.value = true;
				}
				else
				{
					mVsGlobalToggleSelection.value = true;
				}
			}
			else
			{
				if(mTournamentToggleSelection == null)
				{
					if(!_LeftSelection._Toggle.value)
						_LeftSelection._Toggle.value = true;
				}
				else
				{
					mTournamentToggleSelection.value = true;
				}
			}
		}
		_PWFPreMatch.SetActive (mShowingForState == "ChallengeFriends");
        if(mShowingForState == "ChallengeFriends" && _LockedToolTip.isActiveAndEnabled)
        {
            _LockedToolTip.gameObject.SetActive(false);
        }
       

        if (mShowingForState == "ChallengeFriends")
        {
            SetUpPlayerDataGS();
        }
        else
        {
            _Grid.transform.localPosition = mGridStartPos;
        }


        _LeftSelection._Widget.gameObject.SetActive(mShowingForState != "ChallengeFriends");
        _RightSelection._Widget.gameObject.SetActive(mShowingForState != "ChallengeFriends");

        OnUpdatingToggle();
        GuiManager.HideTransitionPanel();
	}

	public void OnClickShowToggleToolTip()
	{
		GameType currentGameType = (mShowingForState == "OneVsOne") ? GameType.OneVsThree : GameType.ThreeRounds;
		StartCoroutine(ToggleToolTip(false, currentGameType));
	}
	
	void OnLanguageChange()
	{
		bool showToggle = mShowingForState == "OneVsOne" || mShowingForState == "KOTournament";
		if(showToggle)
		{
			bool oneVsOne = mShowingForState == "OneVsOne";
			_LeftSelection._Widget.SetText(oneVsOne ? SLocalization.Get("onevsone") : SLocalization.Get("2rounds"), true);
			_RightSelection._Widget.SetText(oneVsOne ? SLocalization.Get("onevsthree") : SLocalization.Get("3rounds"), true);
		}

        if (mSelectedTier == -1)
        {
            for (int i = 0; i < mStages.Count; i++)
            {
                if (mSelectedSettings._Arena[i]._IsAvailableToPlay)
                    CheckTierLockedStatus(i);
            }
        }
	}

	public void OnBack()
	{
		Hide (true);
		if(isShown)
		{
			Hide(true);
		}
        
        if (GuiSingleton<UiPlayWithFriends>.HasInstance ())
        {
            UiLoadingCursor.Show(true);
			BullyFSM.pInstance.ChangeState("ChallengeFriends");
			GuiSingleton<UiPlayWithFriends>.Instance.Show(true);
		}
		else if(UiLeaderboard.pInstance != null)
		{
			UiLeaderboard.ShowUI();
		}
		else if(BullyFSM.pInstance.pPreviousState != null && BullyFSM.pInstance.pPreviousState.name == "Post Match")
		{
			BullyFSM.pInstance.ChangeState("Career Map");
			StageManager.SetMode(StageManager.Mode.Saga);
			GuiSingleton<UiBottomBar>.Instance.Hide (true);
		}
		else
		{
            UiLoadingCursor.Show(true);
            BullyFSM.pInstance.ChangeState("MainMenu");
       	}
		if(OnBackButtonClicked != null)
		{
			 OnBackButtonClicked();
		}
        CGAchievementManager._IsRandomPlayer = false;
        mCurrentVsGlobalWins = -1;
        mCurrentKOTWins = -1;
        UiLoadingCursor.Show(false);
    }

	void OnLBCallback()
	{
		mLBCallbackCount--;
		Debug.Log("OnLBCallback ");
		if(mLBCallbackCount == 0)
		{
			UiLeaderboard.OnFetchingRankFailed -= OnLBCallback;
			UiLBProgressPopup.OnHiding -= OnLBCallback;
			ToggleToolTipWraper();
			CheckForUnlockAnimations();
		}
	}

	public void ToggleToolTipWraper()
	{
		if(CanShowUnlockedToolTip())
		{
			GameType typeOfCurrentSelected = (mShowingForState == "OneVsOne") ? GameType.OneVsThree : GameType.ThreeRounds;
			bool isUnlocked = MedalSystemManager.GetPlayersTotalMedals() >= MedalSystemManager.GetRequiredQuanitityToUnlockMode(typeOfCurrentSelected);
			if(isUnlocked)
			{
				StartCoroutine(ToggleToolTip(true, typeOfCurrentSelected));
			}
		} 
	}

    public void OnToolTipClicked()
    {
        if(_LockedToolTip._Label.text != SLocalization.Get(mUnlockedToolTipKey))
            _LockedToolTip.GetComponent<Anim3D>().PlayDefaultAnim();
    }

	public static void ShowStageSelection (string forState, CGPlayerInfo opponet = null)
	{
		if (opponet != null)
		{
			mOpponetInfo = opponet;
		}
		if (Instance == null)
		{
			GuiManager.ShowTransitionPanel("loading", UiTransitionPanel.TextPriority.Overridable);
			ResourceManager.Load("onevsoneui/Panel-StageSelect", OnStageSelectionLoaded, ResourceManager.ResourceType.Object, forState);
		}
		else
		{
			Instance.mShowingForState = forState;
			Instance.Show(true);
            foreach (UiStageInfo info in Instance.mStages)
            {
                info._ContentTable.Reposition();
            }
            GuiManager.HideTransitionPanel();
		}
	}

	protected override void OnHidden ()
	{
		base.OnHidden ();
		mCheckingUnlockAnimations = false;
        _LockedToolTip.gameObject.SetActive(false);
        if (_Opponet != null)
        {
            _Opponet._Texture.mainTexture = null;
        }
        if (_OpponetCountry != null)
        {
            _OpponetCountry.mainTexture = null;
        }
    }

	public static void HideStageSelection ()
	{
		if (Instance != null)
			Instance.Hide (true);
	}

	static void OnStageSelectionLoaded (ResourceEvent inEvent, string inURL, object inObject, object inUserData)
	{
		if (inEvent == ResourceEvent.COMPLETE)
		{
			UiStageSelection prefab = Utilities.Instantiate<UiStageSelection>(
				inObject, "StageSelection", Singleton<GuiManager>.Instance._OverlayPanels.transform);
			
			if (prefab != null)
			{
				prefab.mCanSetIndex = true;
				prefab.mShowingForState = (string) inUserData;
				prefab.Show(true);
			}

			GuiManager.HideTransitionPanel();
		}
		else if(inEvent == ResourceEvent.ERROR)
		{
			
		}
	}
	
	void PlayCenterAnimations()
	{
        if (mStages[GetIndexByType()] != null)
        {
            for (int i = 0; i < mStages.Count; i++)
            {
                bool disableMode;
                if (mStages[i]._Anim.gameObject == mCenterdObject)
                {
                    mStages[i]._Anim.Play("CenterIn");
                    disableMode = IsTierLocked(mStages[i]._Id);
                }
                else
                {
                    disableMode = true;
                    mStages[i]._Anim.Play("CenterOut");
                }
                if (disableMode)
                {
                    mStages[i]._Texture.color = mStages[i]._DisableColor;
                }
                else
                {
                    mStages[i]._Texture.color = Color.white;
                }
                mStages[i]._Blocker.enabled = disableMode;
                mStages[i]._Blocker.gameObject.SetActive(disableMode);
                mStages[i]._DisableDummy.SetActive(disableMode);
                mStages[i]._BagProgressTemplate._BagButton.isEnabled = mSelectedSettings._Arena[i]._IsAvailableToPlay;
                mStages[i]._BagProgressTemplate._MedalIcon.color = mSelectedSettings._Arena[i]._IsAvailableToPlay ? Color.white : mStages[i]._DisableColor;
                mStages[i]._BagProgressTemplate._ProgressLbl.color = mSelectedSettings._Arena[i]._IsAvailableToPlay ? Color.white : mStages[i]._DisableColor;
            }
        }
	}


	bool CanShowUnlockedToolTip()
	{
		if(mShowingForState == "OneVsOne")
		{
			if(!UserData.pInstance.VsGlobalToggleClicked)
				return true;
		}
		else if (mShowingForState == "KOTournament")
		{
			if(!UserData.pInstance.TournamentToggleClicked)
				return true;
		}
		return false;
			
	}

	IEnumerator ToggleToolTip(bool unlocked, GameType type)
	{
		float delay = GameDataConfig.GetInt("ToolTipDelay", 5);
        UIWidget widget = _LockedToolTip.GetComponent<UIWidget>();
		_LockedToolTip.gameObject.SetActive(true);
        if (widget.alpha == 0.0f)
            widget.alpha = 1.0f;
        if (unlocked)
        {
            _LockedToolTip._Label.text = SLocalization.Get(mUnlockedToolTipKey);
        }
        else
        {
            _LockedToolTip._Label.text = string.Format(SLocalization.Get("win_to_unlock"),
                MedalSystemManager.GetRequiredQuanitityToUnlockMode(type) - MedalSystemManager.GetPlayersTotalMedals());
        }
    
		yield return new WaitForSeconds(delay);
		if(_LockedToolTip.gameObject.activeInHierarchy && !unlocked)
		{
			_LockedToolTip.GetComponent<Anim3D>().PlayDefaultAnim();
		}
	}

	void SetUpPlayerData()
	{
		_Player._Label.text = MedalSystemManager.GetCurrentMedalCount().ToString();
		_Player._Texture.GetComponent<UIProfilePicture2D>().UserID = UserData.GetPlayerID();
		_PlayerCountry.mainTexture = UserData.GetCountryFlag();
		_Opponet.GetComponent<UILabel>().text = mOpponetInfo.Name;
		_Opponet._Label.text = mOpponetInfo._CurrentMedals.ToString();
		_OpponetCountry.mainTexture = UserData.GetCountryFlag(mOpponetInfo._Country);
		UIProfilePicture2D profile2d = _Opponet._Texture.GetComponent<UIProfilePicture2D>();
		if (profile2d.UserID ==  mOpponetInfo._UUID)
		{
			profile2d.UpdatePicture();
		}
		else
		{
			profile2d.UserID = mOpponetInfo._UUID;
        }
    }


	void SetToggleClickedStatus(GameType type)
	{
		if(type == GameType.OneVsThree && !UserData.pInstance.VsGlobalToggleClicked)
		{
			UserData.pInstance.VsGlobalToggleClicked = true;
			UserData.Save();
		}
		
		else if(type == GameType.ThreeRounds && !UserData.pInstance.TournamentToggleClicked)
		{
			UserData.pInstance.TournamentToggleClicked = true;
			UserData.Save();
		}
    }
    
    
	void OnDragStarted()
	{
		isDraging = true;
    }
    
    void OnStopedMoveing()
    {
        isDraging = false;
    }

	void OnWidgetCenter(GameObject centeredObject)
	{
        mCenterdObject = centeredObject;        
        if(isDraging)
        {    
      
            PlayCenterAnimations();           
		}
    }

    void UpdateCenterItem()
    {
        mCenterOnChild.enabled = false;
        Transform trans = mStages[GetIndexByType()]._Anim.transform;
        Vector3 v = new Vector3(Math.Abs(_ScrollView.transform.localPosition.x), 0, 0);
        var dist = trans.localPosition - v;
        _ScrollView.MoveRelative(-dist);

        for (int i = 0; i < mStages.Count; i++)
        {
            if (i == GetIndexByType())
            {
                mStages[i].PlayAnim("ForceCenterIn");
                mStages[i]._Blocker.enabled = false;
                mStages[i]._Blocker.gameObject.SetActive(false);
                mCenterdObject = mStages[i].gameObject;
            }
            else
            {
                mStages[i].PlayAnim("ForceCenterOut");
                mStages[i]._Blocker.enabled = true;
                mStages[i]._Blocker.gameObject.SetActive(true);
            }
        }
        mCenterOnChild.enabled = true;
    }

    void CheckForBagReward()
    {
        if (KOTournamentManager.CurrentGameType == GameType.WithFriends || mDidWinABag)
            return;
        UpdateTierBag();
        

        if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialvsBot") &&
            UserData.GetInt("PMSAFB", -1) > 0)
        {
            ShowBagProgress(KOTournamentManager.CurrentTier, GameType.OneVsOne, "FTUE", true);
        }
        else if (mSelectedTier >= 0)
        {
            int wins = 0;
            string inBagID = UserData.pInstance.GetTierBagForMode(mSelectedTier, KOTournamentManager.CurrentGameType).ID;

            if (KOTournamentManager.CurrentGameType == GameType.OneVsOne || KOTournamentManager.CurrentGameType == GameType.OneVsThree)
            {
                wins = UserData.pInstance.GetTierInfoForMode(mSelectedTier, GameType.OneVsOne).TotalWins +
                       UserData.pInstance.GetTierInfoForMode(mSelectedTier, GameType.OneVsThree).TotalWins;

                if (mCurrentVsGlobalWins < 0)
                    mCurrentVsGlobalWins = wins;

                if (mCurrentVsGlobalWins != wins)
                {
                    mCurrentVsGlobalWins = wins;
                    mLBCallbackCount = 2; //Since we want to callback on UiLeaderboard and UiLBProgressPopup
                    UiLeaderboard.OnFetchingRankFailed += OnLBCallback;
                    UiLBProgressPopup.OnHiding += OnLBCallback;
                    ShowBagProgress(mSelectedTier, KOTournamentManager.CurrentGameType, inBagID);
                }
                else
                {
                    //check for if player has finised the 1v1 match with 2 matches and doesnt have any rank, we will make a call to API to assign rank and show the UI
                    if (SHBasicsTutorialFlowManager.FinishedBotMatches() && !PlayerPrefs.HasKey("LbSnapShotShown") && UserData.pInstance.GetPlayersTotalMatches() > 1)
                    {
                        PlayerPrefs.SetInt("LbSnapShotShown", 1);
                        UiLeaderboard.CheckPlayerRankedUpOrNot();
                    }
                    UpdateBagProgress();
                    CheckForUnlockAnimations();

                }
            }
            else if (KOTournamentManager.CurrentGameType == GameType.TwoRounds ||
                     KOTournamentManager.CurrentGameType == GameType.ThreeRounds)
            {
                wins = UserData.pInstance.GetTierInfoForMode(mSelectedTier, GameType.TwoRounds).TotalWins +
                       UserData.pInstance.GetTierInfoForMode(mSelectedTier, GameType.ThreeRounds).TotalWins;

                if (mCurrentKOTWins < 0) mCurrentKOTWins = wins;

                if (mCurrentKOTWins != wins) 
                {
                    mCurrentKOTWins = wins;
                    ShowBagProgress(mSelectedTier, KOTournamentManager.CurrentGameType, inBagID);
                }
                else
                {
                    UpdateBagProgress();
                }
            }
        }
        else if(!mDidWinABag)
        {
            UpdateBagProgress();
        }
    }

	void CheckForPreviousWonBags()
	{
		if (KOTournamentManager.CurrentGameType == GameType.WithFriends)
			return;
        string currentState = BullyFSM.pInstance.current.name;
        UpdateTierBag();
        if (mSelectedSettings != null)
        {
            for (int i = 0; i < mSelectedSettings._Arena.Length; ++i)
            {
                if(MedalSystemManager.CanRewardBagForState(currentState, mSelectedSettings._Arena[i]._Id))
                {
                    mDidWinABag = true;
                    mSelectedTier = mSelectedSettings._Arena[i]._Id;
                    KOTournamentManager.CurrentTier = mSelectedTier;
                    break;
                }
                mDidWinABag = false;
            }
        }
        if (mDidWinABag)
        {
            string inBagID = UserData.pInstance.GetTierBagForMode(mSelectedTier, KOTournamentManager.CurrentGameType).ID;
            ShowBagProgress(mSelectedTier, KOTournamentManager.CurrentGameType, inBagID);
        }
		else
		{
			CheckForUnlockAnimations();
		}
    }

    GameObject mStageSelected;
    bool mDidWinABag = false;

    public void OnSelectingMode(GameObject go)
    {
        foreach (CGMatchArenaSettings.CGMatchAreana arena in mSelectedSettings._Arena)
        {
            if (go.name == arena._Name && !IsTierLocked(arena._Id))
            {
                if (UserData.GetSoftcurrency() >= arena._BetAmount)
                {
                    mStageSelected = go;
                    mSelectedTier = arena._Id;
                    KOTournamentManager.CurrentTier = arena._Id;
                    if (BullyFSM.pInstance.current.name == "OneVsOne")
                    {
                        mCurrentVsGlobalWins = UserData.pInstance.GetTierInfoForMode(arena._Id, GameType.OneVsOne).TotalWins +
                        UserData.pInstance.GetTierInfoForMode(arena._Id, GameType.OneVsThree).TotalWins;
                        if (GuiSingleton<UiMainMenu>.HasInstance())
                            GuiSingleton<UiMainMenu>.Instance._LastShownVsStageUI = false;
                    }
                    else if (BullyFSM.pInstance.current.name == "KOTournament")
                    {
                        mCurrentKOTWins = UserData.pInstance.GetTierInfoForMode(arena._Id, GameType.TwoRounds).TotalWins +
                        UserData.pInstance.GetTierInfoForMode(arena._Id, GameType.ThreeRounds).TotalWins;

                        if (GuiSingleton<UiMainMenu>.HasInstance())
                            GuiSingleton<UiMainMenu>.Instance._LastShownTournamentUI = false;
                    }
                    mCanSetIndex = true;
                    int index = mStages.IndexOf(mStages.Find (p => { return p._Id == mSelectedTier; }));
                    SetIndexByType(index >= 0 ? index : 0, false);                    
                    mCanSetIndex = false;
                    GuiSingleton<UiTopBar>.Instance.Hide(true);
                    if (OnStageSelection != null)
                    {
                        OnStageSelection(arena);
                    }
                    break;
                }

                mSelectedTier = -1;
                KOTournamentManager.CurrentTier = -1;
            }
        }

    }

    void OnNewMatchButtonClicked()
    {
        OnSelectingMode(mStageSelected);
    }

    public void OnSelectingInfo()
    {
        
    }

    public void OnUpdatingToggle()
    {
        RepositionToggleGroup();

        if(mShowingForState == "OneVsOne")
        {
            mSelectedSettings            = _LeftSelection._Toggle.value ? mOneVsOneArenaSettings : mOneVsThreeArenaSettings;
            mVsGlobalToggleSelection     = _LeftSelection._Toggle.value ? _LeftSelection._Toggle : _RightSelection._Toggle;
            KOTournamentManager.CurrentGameType = _LeftSelection._Toggle.value ? GameType.OneVsOne : GameType.OneVsThree;
            SetToggleClickedStatus(KOTournamentManager.CurrentGameType);
        }
        else if(mShowingForState == "KOTournament")
        {
            mSelectedSettings            = _LeftSelection._Toggle.value ? m2RoundsTournamentSettings : m3RoundsTournamentSettings;
            mTournamentToggleSelection   = _LeftSelection._Toggle.value ? _LeftSelection._Toggle : _RightSelection._Toggle;
            KOTournamentManager.CurrentGameType = _LeftSelection._Toggle.value ? GameType.TwoRounds : GameType.ThreeRounds;
            if(KOTournamentManager.CurrentGameType == GameType.ThreeRounds)
            {
                SetToggleClickedStatus(KOTournamentManager.CurrentGameType);
            }
            GuiSingleton<UiCommonBackground>.Instance.Show(true);
        }
        else if(mShowingForState == "ChallengeFriends")
        {
            mSelectedSettings = mOneVsOneArenaSettings;
            KOTournamentManager.CurrentGameType = GameType.WithFriends;
        }
       
        
        if(_LockedToolTip.gameObject.activeInHierarchy && _RightSelection._Toggle.value == true)
        {
            _LockedToolTip.GetComponent<Anim3D>().PlayDefaultAnim();
        }

        if(_LeftSelection._Toggle.value)
        {
            if(_RightSelection._ButtonAnim.IsPlaying(_RightSelection._ButtonAnim._DefaultAnim))
            {
                _RightSelection._ButtonAnim.Stop();
            }
            _LeftSelection._ButtonAnim.PlayDefaultAnim();
        }
        else
        {
            if (_LeftSelection._ButtonAnim.IsPlaying(_LeftSelection._ButtonAnim._DefaultAnim))
            {
                _LeftSelection._ButtonAnim.Stop();
            }
            _RightSelection._ButtonAnim.PlayDefaultAnim();
        }

        if (mSelectedSettings == null)
        {
            UiLoadingCursor.Show(true);
            if (mShowingForState == "OneVsOne")
            {
                if (_LeftSelection._Toggle.value)
                {
                    ResourceManager.Load("onevsonedata.unity3d/OneVsOne", OnSettingLoadEvent, ResourceManager.ResourceType.Object);
                }
                else
                {
                    ResourceManager.Load("onevsonedata.unity3d/OneVsThree", OnSettingLoadEvent, ResourceManager.ResourceType.Object);
                }
            }
            else if (mShowingForState == "KOTournament")
            {
                if (_LeftSelection._Toggle.value)
                {
                    ResourceManager.Load("tournamentsettings/KOTournament2Rounds", OnSettingLoadEvent, ResourceManager.ResourceType.Object);
                }
                else
                {
                    ResourceManager.Load("tournamentsettings/KOTournament3Rounds", OnSettingLoadEvent, ResourceManager.ResourceType.Object);
                }
            }
            else if (mShowingForState == "ChallengeFriends")
            {
                ResourceManager.Load("onevsonedata.unity3d/OneVsOne", OnSettingLoadEvent, ResourceManager.ResourceType.Object);
            }
        }
        else
        {
            PopulateStages();
        }
    }

	public void RepositionToggleGroup()
	{
		_LeftGroup.transform.localPosition = _LeftSelection._Toggle.value ? _LeftSelection._Toggle.activeSprite.transform.localPosition : _LeftSelection._Toggle.transform.localPosition;
		_RightGroup.transform.localPosition= _RightSelection._Toggle.value ? _RightSelection._Toggle.activeSprite.transform.localPosition : _RightSelection._Toggle.transform.localPosition;
	}

    void PopulateStages()
    {
        // Return all stages to the pool

        for (int i = 0; i < mStages.Count; i++)
        {
            mStages[i].transform.parent = mStagePool.transform;
            mStages[i].gameObject.SetActive(false);
        }
        mStages.Clear();
        bool hasSelectedWonBag = false;
        for (int i = 0; i < mSelectedSettings._Arena.Length; i++)
		{
			UiStageInfo stage = null;
		    // If Stages still in the pool, use the first one in the pool
		    if (mStagePool.transform.childCount == 0)
		    {
		        stage = Utilities.Instantiate<UiStageInfo>(_StageTemplate, mSelectedSettings._Arena[i]._Name, _Grid.transform);
		    }
		    else
		    {
		        var item = mStagePool.transform.GetChild(0);
		        item.transform.parent = _Grid.transform;
		        stage = item.GetComponent<UiStageInfo>();
		    }
			
			stage._Id = mSelectedSettings._Arena[i]._Id;
			mStages.Add(stage);
			stage.SetStageInfo(mSelectedSettings._Arena[i]);
			RefreshOnlinePlayers(mSelectedSettings._Arena[i], stage);
			if(mSelectedSettings._Arena[i]._IsAvailableToPlay)
			{
				stage.name = mSelectedSettings._Arena[i]._Name;
                if (!mDidWinABag)
                {
                    if (UserData.GetSoftcurrency() > mSelectedSettings._Arena[i]._BetAmount ||
                        UserData.GetSoftcurrency() < mSelectedSettings._Arena[0]._BetAmount)

                    {
                        if (!stage._LockedState.activeInHierarchy)
                        {
                            SetIndexByType(i, true);
                        }
                    }
                }
                else if(mSelectedSettings._Arena[i]._Id == mSelectedTier && !hasSelectedWonBag) 
                {
                    SetIndexByType(i, true);
                }
            }
            stage._ComingSoon.SetActive(!mSelectedSettings._Arena[i]._IsAvailableToPlay);
        }
        mFirstVisit = false;
        _StageTemplate.SetActive(false);
        _Grid.Reposition();

        Invoke("UpdateCenterItem", 0.05f);
        UiLoadingCursor.Show(false);
        mCanSetIndex = false;
    }

    public void PlayButtonAnimOnBagSlotShown(bool playAnim)
    {
        if (!playAnim)
        {
            if (_RightSelection._ButtonAnim.IsPlaying(_RightSelection._ButtonAnim._DefaultAnim) || _LeftSelection._ButtonAnim.IsPlaying(_LeftSelection._ButtonAnim._DefaultAnim))
            {
                _RightSelection._ButtonAnim.Stop();
                _LeftSelection._ButtonAnim.Stop();
            }
        }
        else
        {
            if (_RightSelection._Toggle.value)
                _RightSelection._ButtonAnim.PlayDefaultAnim();
            else
                _LeftSelection._ButtonAnim.PlayDefaultAnim();
        }
    }


    public void ShowBagProgress(int inTier, GameType inGameType, string inBagID, bool isFirstBag = false)
    {
        DisableDragAndTouch(true);
        if(KOTournamentManager.CurrentGameType != GameType.WithFriends && mStages.Count > 0 && inTier >= 0)
        {
            var stage = mStages.Find(p => { return p._Id == inTier;});
            if(stage != null)
            {
                stage.ShowBagProgress(inTier, inGameType, inBagID, isFirstBag);
            }
        }
        
    }

    public void DisableDragAndTouch(bool inStatus)
    {
        mBackBtnCollider.SetDisabled(inStatus);
        _DisableTouch.SetActive(inStatus);
        _DisableDrag.SetActive(inStatus);
    }

    public void UpdateBagProgress(bool disableTouch = false)
    {
		mDidWinABag = false; //Just needs to update once the tierbag is claimed
        Instance.DisableDragAndTouch(disableTouch);
        for (int i = 0; i < mStages.Count; i++)
        {
            mStages[i].SetBagProgress(mSelectedSettings._Arena[i]._Id);
        }
    }

    void UpdateTierBag()
    {
        for (int i = 0; i < mStages.Count; i++)
        {
            var tierInfo = UserData.pInstance.GetTierInfoForMode(mSelectedSettings._Arena[i]._Id, GameType.OneVsOne);
            var resetMedals = tierInfo._Bag == null && Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialvsBot");
            if(resetMedals)
            {
                tierInfo.ResetMedals();
            }
            UpdateBag(mSelectedSettings._Arena[i]._Id, KOTournamentManager.CurrentGameType);
            if (resetMedals)
            {
                mStages[i].SetBagProgress(mSelectedSettings._Arena[i]._Id);
            }
        }
    }

    public void UpdateBagTextureFor(int inTier)
    {
        var stage = mStages.Find(p => { return p._Id == inTier; });
        if(stage)
        {
            stage.SetBagTexture(inTier);
        }
    }

    public void StartHighlightTierTutorial()
    {
        StartCoroutine(HighlighTierTutorial());
    }
    
    void RefreshOnlinePlayers(CGMatchArenaSettings.CGMatchAreana inSettings, UiStageInfo stageInfo)
    {
        string currentTimerKey = _RefreshTimerKey + "_" + KOTournamentManager.CurrentGameType + "_" + inSettings._Id;
        if (!PlayerPrefs.HasKey(currentTimerKey))
        {
            PlayerPrefs.SetString(currentTimerKey, DateTime.Now.AddSeconds(mSelectedSettings._RefreshOnlinePlayersTimerInSeconds).ToString());
            PlayerPrefs.Save();
            stageInfo.SetOnlinePlayers(inSettings);
        }
        else if(DateTime.Parse(PlayerPrefs.GetString(currentTimerKey)).Subtract(DateTime.Now).TotalSeconds <= 0 || mFirstVisit)
        {
            PlayerPrefs.SetString(currentTimerKey, DateTime.Now.AddSeconds(mSelectedSettings._RefreshOnlinePlayersTimerInSeconds).ToString());
            PlayerPrefs.Save();
            stageInfo.SetOnlinePlayers(inSettings);
        }
    }

    IEnumerator HighlighTierTutorial()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialHighlightFirstTier"))
        {
            Tutorial tutorial = Singleton<TutorialManager>.Instance.GetTutorial("TutorialHighlightFirstTier");
            if (tutorial != null && tutorial.target == null)
            {
                tutorial.target = mStages[0].GetComponent<BoxCollider>();
            }
            Singleton<TutorialManager>.Instance.StartTutorial("TutorialHighlightFirstTier", false);
            Singleton<TutorialManager>.Instance.OnTutorialFinsihed += OnTutorialFinished;
            _BackButton.gameObject.SetActive(true);
        }
    }

    void OnTutorialFinished(Tutorial inTutorial)
    {
        Singleton<TutorialManager>.Instance.OnTutorialFinsihed -= OnTutorialFinished;
    }

	void SetIndexByType(int index, bool enabled)
	{
		switch(KOTournamentManager.CurrentGameType)
		{
		    case GameType.OneVsOne:
				if(mVsGlobalSet || mCanSetIndex )
				{
					mCurrentVsGlobalIndex = index;
					mVsGlobalSet = enabled;
				}
			break;
			
		    case GameType.OneVsThree:
				if(mVsThreeGlobalSet || mCanSetIndex)
				{
					mCurrentVsThreeGlobalIndex = index;
					mVsThreeGlobalSet = enabled;
				}
			break;
			
		    case GameType.TwoRounds:
				if(mTournamentSet || mCanSetIndex)
				{
					mCurrentTournamentIndex = index;
					mTournamentSet = enabled;
				}
			break;
			
		    case GameType.ThreeRounds:
				if(mThreeRoundTournamentSet || mCanSetIndex)
				{
					mCurrentThreeRoundTournamentIndex = index;
					mThreeRoundTournamentSet = enabled;
				}
			break;

		    case GameType.WithFriends:
				if(mFriendsSet || mCanSetIndex)
				{
					mCurrentFriendsIndex = index;
					mFriendsSet = enabled;
				}
			break;
		}	
	}

	int GetIndexByType()
	{
        int retIndex = 0;
		switch(KOTournamentManager.CurrentGameType)
		{
		    case GameType.OneVsOne:
			    retIndex = mCurrentVsGlobalIndex;
			    break;
		    case GameType.OneVsThree:
                retIndex = mCurrentVsThreeGlobalIndex;
			    break;
		    case GameType.TwoRounds:
                retIndex = mCurrentTournamentIndex;
			    break;
		    case GameType.ThreeRounds:
                retIndex = mCurrentThreeRoundTournamentIndex;
			    break;
		    case GameType.WithFriends:
                retIndex = mCurrentFriendsIndex;
			    break;
		}
        if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialvsBot"))
                retIndex = 0;
        return retIndex >= 0 ? retIndex : 0;
	}

    void CheckTierLockedStatus(int index)
    {
        bool lockState = false;
        if (mSelectedSettings._Arena[index]._IsAvailableToPlay)
        {
            int playersMedal = MedalSystemManager.GetPlayersTotalMedals();
            int unlockMedalTotal = MedalSystemManager.GetTotalAmountToUnlockTier(mSelectedSettings._Arena[index]._Id,
                KOTournamentManager.CurrentGameType);
            lockState = unlockMedalTotal > playersMedal;
            if (lockState)
            {
                mStages[index].SetUnlockMedals(unlockMedalTotal - playersMedal);
            }
            if (MedalSystemManager._OverrideMedalsCountForTiers)
            {
                lockState = false;
            }
            if (mStages[index]._LockedState != null)
            {
                mStages[index]._LockedState.SetActive(lockState);
            }
        }
        else
        {
            lockState = true;
            if (mStages[index]._ComingSoon != null) mStages[index]._ComingSoon.SetActive(true);
        }

        mStages[index]._BagProgressTemplate._BagButton.isEnabled = mSelectedSettings._Arena[index]._IsAvailableToPlay;
        mStages[index]._BagProgressTemplate._MedalIcon.color = mSelectedSettings._Arena[index]._IsAvailableToPlay ? Color.white : mStages[index]._DisableColor;
        mStages[index]._BagProgressTemplate._ProgressLbl.color = mSelectedSettings._Arena[index]._IsAvailableToPlay ? Color.white : mStages[index]._DisableColor;
        
        if (mStages[index]._DisableDummy != null)
        {
            mStages[index]._DisableDummy.SetActive(lockState);
        }
        if (mStages[index].gameObject == mCenterdObject)
        {
            mStages[index]._Blocker.enabled = lockState;
            mStages[index]._Blocker.gameObject.SetActive(lockState);
				if(lockState)
				{
					mStages[index]._Texture.color = mStages[index]._DisableColor;
				}
				else
				{
					mStages[index]._Texture.color = Color.white;
				}
		 }

    }


	bool IsTierLocked(int inTier)
	{
		if(!mSelectedSettings._Arena[inTier]._IsAvailableToPlay)
		{
			return true;
		}
		int playersMedal = MedalSystemManager.GetPlayersTotalMedals();
        int unlockMedalTotal = MedalSystemManager.GetTotalAmountToUnlockTier(inTier,
            KOTournamentManager.CurrentGameType);
        bool lockState = unlockMedalTotal > playersMedal;
        if (MedalSystemManager._OverrideMedalsCountForTiers)
        {
            lockState = false;
        }
		return lockState;
	}

	bool mCheckingUnlockAnimations;

	void CheckForUnlockAnimations()
	{
		if(mCheckingUnlockAnimations)
			return;

		mCheckingUnlockAnimations = true;
		CheckForModeUnlockAnimations();
		CheckForTierUnlockAnimations();
	}

	void CheckForModeUnlockAnimations()
	{
        GameType currentType = (BullyFSM.pInstance.current.name == "OneVsOne") ? GameType.OneVsThree : GameType.ThreeRounds;
        int medals= MedalSystemManager.GetPlayersTotalMedals();
		bool unlocked = medals >= MedalSystemManager.GetRequiredQuanitityToUnlockMode(currentType) ||
                        MedalSystemManager._OverrideMedalsCountForTiers;
        string key = "UnlockedGameType_" + BullyFSM.pInstance.current.name;
		bool hasCheckedStatus = UserData.HasKey(key);

		if(!hasCheckedStatus)
		{
			if(unlocked)
			{
				_RightSelection._Widget._Sprite.gameObject.SetActive(false);
				_RightSelection._UnLockedAnim3D.Play("Unlock");
				UserData.AddData(key, 0);
				UserData.Save();
			}
			else
			{
                if (_RightSelection._Locked != null)
                {
                    _RightSelection._Locked.gameObject.SetActive(!unlocked);
                }
				_RightSelection._Widget._Sprite.gameObject.SetActive(unlocked);
				//set it to default for not playing unlocked animation
				_RightSelection._UnLockedAnim3D._Anims.ForEach(p => { p.Reset(true); } );
			}
		}
		else
		{
            if (_RightSelection._Locked != null)
            {
                _RightSelection._Locked.gameObject.SetActive(!unlocked);
            }
			_RightSelection._Widget._Sprite.gameObject.SetActive(unlocked);
		}

		if(currentType == GameType.OneVsThree && unlocked)
		{
            CGGooglePlayAchievementManager.Instance.IncrementAchievement(GPGSIds.achievement_just_the_two_of_us, 1);   
        }
    }

    public void CheckForTierUnlockAnimations()
	{
		var lockedTier = mStages.IndexOf(mStages.Find (p => { return p._LockedState.activeInHierarchy; }));
        string tierKey = "PlayedTierUnlockAnim_";
        bool playedAnims = false;
		if(lockedTier >= 0 && lockedTier < mStages.Count)
		{
			for(int i = lockedTier; i < mStages.Count; i++)
			{
                string key = tierKey + i;
				if(!UserData.HasKey(key) && !IsTierLocked(mStages[i]._Id))
				{
					DisableDragAndTouch(true);
					mStages[i].PlayTierUnlockedAnimation();
					UserData.AddData(key, 1);
					UserData.Save();
					mCanSetIndex = true;
					SetIndexByType(i, true);
					isDraging = true;
                    _ScrollView.centerOnChild.CenterOn(mStages[i].transform);
                    mCanSetIndex = false;
					playedAnims = true;
					break;
				}
			}
			if(!playedAnims)
			{
				DisableDragAndTouch(false);
			}
		}
		else
		{
			DisableDragAndTouch(false);
		}

		if (!playedAnims)
		{
			for (int i = 0; i < mStages.Count; i++)
			{
				CheckTierLockedStatus(i);
			}
		}
	}

    public void OnLockedToggleClicked()
    {
        bool oneVsOne = mShowingForState == "OneVsOne";
        int medalRequired = 0;
        GameType medalType = GameType.OneVsThree;
        if (oneVsOne)
        {
            medalRequired = MedalSystemManager.GetRequiredQuanitityToUnlockMode(medalType);
        }
        else
        {
            medalType = GameType.ThreeRounds;
            medalRequired = MedalSystemManager.GetRequiredQuanitityToUnlockMode(medalType);
        }

        string titleText = string.Format(SLocalization.Get("medals_required"), medalRequired).ToUpper();
        string text = string.Format(SLocalization.Get("medals_req_desc"),
            MedalSystemManager.GetRequiredQuanitityToUnlockMode(medalType) - MedalSystemManager.GetPlayersTotalMedals(),
            medalType.ToString());
        Singleton<GuiManager>.Instance.popupPanel.ShowPanel(text, SLocalization.Get("ok"), null, string.Empty, null, false, false, true, null, false, titleText);
    }

    public static void TriggerOnStageSelectionEvent(CGMatchArenaSettings.CGMatchAreana inArena)
    {
        if (OnStageSelection != null)
        {
            OnStageSelection(inArena);
        }
    }

    
   	public static void ShowStageSelectionGS (string forState, RemotePlayerData opponet)
	{
		if (opponet.displayName != null)
		{
			mOpponetInfoGS = opponet;
		}
		if (Instance == null)
		{
			GuiManager.ShowTransitionPanel("loading", UiTransitionPanel.TextPriority.Overridable);
			ResourceManager.Load("onevsoneui/Panel-StageSelect", OnStageSelectionLoaded, ResourceManager.ResourceType.Object, forState);
		}
		else
		{
			Instance.mShowingForState = forState;
			Instance.Show(true);
            foreach (UiStageInfo info in Instance.mStages)
            {
                info._ContentTable.Reposition();
            }
            GuiManager.HideTransitionPanel();
		}
	}

	void SetUpPlayerDataGS()
	{
		_Player._Label.text = MedalSystemManager.GetCurrentMedalCount().ToString();
		_Player._Texture.GetComponent<UIProfilePicture2D>().UserID = UserData.GetPlayerIDGS();
		_PlayerCountry.mainTexture = UserData.GetCountryFlagGS();
		_Opponet.GetComponent<UILabel>().text = mOpponetInfoGS.displayName;
        _OpponetCountry.mainTexture = UserData.GetCountryFlag(mOpponetInfoGS.countryCode);
		UIProfilePicture2D profile2d = _Opponet._Texture.GetComponent<UIProfilePicture2D>();
		if (profile2d.UserID == mOpponetInfoGS.playerId)
		{
			profile2d.UpdatePicture();
		}
		else
		{
            profile2d.UserID = mOpponetInfoGS.playerId;
            profile2d.UpdatePicture();
        }
	}
}
