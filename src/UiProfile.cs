using UnityEngine;
using System.Collections;
using System;
using BRADADEX.WebService;
using System.Collections.Generic;
using SelneRa;
using SelneRa.UI;
using SelneRa.Networking;
using SelneRa.Facebook;
using SelneRa.Gameplay;
using SelneRa.Gameplay.Achievements;
#if UNITY_IPHONE
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
#endif


public class UiProfile : GuiPanel
{
	public CGWidget _CloseBtn;
	public event Action OnProfileClose;
	public CGWidget _GameID;
	public GameObject _FbButton;		
	public GameObject _PlayerOnlyGroup;
	public GameObject _OpponetOnlyGroup;
	public GameObject _OverAllGroup;
	public GameObject _ModeStatGroup;
	public GameObject _AddFriendsArrow;
	public UIButton _ProfilePicBtn;
	public UIButton _AddFriendBtn;
	public UIButton _ChallengeBtn;
	public UiChosePicture _ChoosePicturePanel;
	public OverallData _OverallData;
	public StatsData _ModeData;
	public UITexture _Nationality;
	public UIProfilePicture2D _AvPicture;
	public Anim3D _Background;
	public UILabel _PlayerMedals;
	public UILabel _BuddyCode;
	public UILabel _Cash;
	public UILabel _MedalCount;
	public UILabel _ProfileTitle;
	public UILabel _PlayerLbZone;
	public UIToggle _OverAll;
	public UIToggle _Global;
	public UIToggle _Tournament;
	public UIToggle _VsFriends;
	public GameObject _TrophiesTemplate;
	public UITable _Table;

	private const string mAssetPath = "profile/panel - profile";


	private CGPlayerInfo mCGPlayer = new CGPlayerInfo();
	private static string mLastBuddyCode;


	[Serializable]
	public class StatsData
	{
		public UILabel _MatchesPlayed;
		public UILabel _MatchesWon;
		public UILabel _WinPercentage;
		public UILabel _WinStreak;
	}

	[Serializable]
	public class OverallData : StatsData
	{
		public UILabel _TotalGoals;
		public UILabel _TotalMedalsWon;
	}

	private static UserData mPlayer = null;
	private static UiProfile mInstance;
	private CGTournamentsList mTournaments;
	private static Texture mBotProfileImage;
	private static KOBotProfileStats mBotProfileStats;

	private void Start()
	{
		UIEventListener.Get(_CloseBtn.gameObject).onClickBegin += HandleOnClose;		
		UIEventListener.Get(_FbButton).onClickBegin += HandleOnFacebookBtnClick;

		SubscribeEvents();

		UserData.AddListener(OnUserDataUpdated);
		ResourceManager.Load("tournamentsettings/Tournaments", OnTournamentsSettingsLoaded, ResourceManager.ResourceType.Object, null, true, false);
	}

	private void OnTournamentsSettingsLoaded(ResourceEvent inEvent, string inPath, object inObject, object inUserdata)
	{
		if (mTournaments == null)
		{
			if (inEvent == ResourceEvent.COMPLETE)
			{
				mTournaments = inObject as CGTournamentsList;

				PopulateTrophies();
			}
		}		
	}

	private void SubscribeEvents()
	{
		if (_ChoosePicturePanel != null)
		{
			_ChoosePicturePanel.OnPlayerPictureChanged += HandleOnPlayerPictureChanged;
		}

		UIEventListener.Get(_ProfilePicBtn.gameObject).onClickBegin += OnPictureClicked;
	}

	private void UnSubscribeEvents()
	{
		if (_ChoosePicturePanel != null)
		{
			_ChoosePicturePanel.OnPlayerPictureChanged -= HandleOnPlayerPictureChanged;
		}

		UIEventListener.Get(_ProfilePicBtn.gameObject).onClickBegin -= OnPictureClicked;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		UIEventListener.Get(_CloseBtn.gameObject).onClickBegin -= HandleOnClose;		
		UIEventListener.Get(_FbButton).onClickBegin -= HandleOnFacebookBtnClick;

		UserData.RemoveListener(OnUserDataUpdated);
		
		UnSubscribeEvents();
		
		ResourceManager.Unload(mAssetPath, false, true);
		ResourceManager.UnloadUnusedAssets();
	}

	private void HandleOnClose(GameObject inObj)
	{
		Hide(true);

		if (OnProfileClose != null) OnProfileClose();	
	}

	protected override void OnShown()
	{
		base.OnShown();

		bool isLocal = Utilities.IsLocalPlayerID(GetPlayerID());
		bool isFriend = FriendManager.IsFriendByUUID(GetPlayerID());

		if(isLocal)
			_ProfileTitle.text = Localization.Get("my_profile");
		else
			_ProfileTitle.text = Localization.Get("player_profile_2");
		
		string md = GameDataConfig.GetString("LeagueNames", "Beginner");
		string[] MDS = md.Split(';');
		for (int i = 0; i < MDS.Length; i++)
		{
			if (mPlayer.Zone.ToUpper() == MDS[i].ToUpper())
			{
				_PlayerLbZone.text = Localization.Get("league_name_" + (i + 1)).ToUpper();
				break;
			}
		}

		_PlayerOnlyGroup.SetActive(isLocal);
		_OpponetOnlyGroup.SetActive(!isLocal);

		_AddFriendBtn.isEnabled = !isFriend;
		_AddFriendsArrow.SetActive(!isFriend && mLastBuddyCode != mPlayer.BuddyCode);
		_ChallengeBtn.isEnabled = !CGMultiplayerManager.pIsInRoom && UiAddFriends._Instance == null;

		if(!isLocal)
		{
			_Background.PlayDefaultAnim();
			SetOverAllStats();
		}			
		
		ShowPlayerStats();

		if (isLocal)
			ChangeProfilePic();
	}

	private void SetOverAllStats()
	{
		bool isBot = mPlayer.UUID.Contains(MultiplayerBotManager.pInstance.GetBotUUIDPrefix());

		int totalMatches = isBot ? mBotProfileStats.TotalMatchesPlayed : mPlayer.GetPlayersTotalMatches();
		int winnings = isBot ? mBotProfileStats.TotalMatchesWon : mPlayer.GetTotalWins();
		int winPerc;

		if(totalMatches != 0)
			winPerc = (winnings * 100) / totalMatches;
		else
			winPerc = 0;		

		_ModeStatGroup.SetActive(false);
		_OverAllGroup.SetActive(true);

		_OverallData._TotalGoals.text = (isBot) ? Utilities.GetNumInUSFormat(mBotProfileStats.TotalGoals) : Utilities.GetNumInUSFormat(mPlayer.TotalGoals);
		_OverallData._TotalMedalsWon.text = (isBot) ? mBotProfileStats.TotalMedalsWon.ToString() : mPlayer.GetTotalMedals().ToString();
		_OverallData._MatchesWon.text = Utilities.GetNumInUSFormat(winnings);
		_OverallData._MatchesPlayed.text = Utilities.GetNumInUSFormat(totalMatches);
		_OverallData._WinPercentage.text = winPerc.ToString()+"%";
		_OverallData._WinStreak.text = (isBot) ? mBotProfileStats.WinningStreak.ToString() : mPlayer.TotalStreak.ToString();
	}

	public void OnTabChanege()
	{
		if(_OverAll.value)
			SetOverAllStats();
		else
			_OverAllGroup.SetActive(false);

		if(_Global.value)
			SetUpData(_ModeData, mPlayer.TotalOnevsXWon, mPlayer.GetPlayersTotalMatchesForMode("OneVsOne"), mPlayer.VsGlobalWinStreak);
		else if(_Tournament.value)
			SetUpData(_ModeData, mPlayer.TotalTournamentsWon, mPlayer.GetPlayersTotalMatchesForMode("KOTournament"), mPlayer.TournamentWinStreak);
		else if(_VsFriends.value)
			SetUpData(_ModeData, mPlayer.TotalPWFWon, mPlayer.GetPlayersTotalMatchesForMode("ChallengeFriends"), mPlayer.PWFWinStreak);
	}

	private void SetUpData(StatsData stats, int totalWins, int totalPlayed, int winStreak)
	{
		int winnings = totalWins;
		int winPerc;

		if(totalPlayed != 0)
			winPerc = (winnings * 100) / totalPlayed;
		else
			winPerc = 0;		

		_ModeStatGroup.SetActive(true);

		stats._MatchesPlayed.text = Utilities.GetNumInUSFormat(totalPlayed);
		stats._WinPercentage.text = winPerc.ToString()+"%";
		stats._MatchesWon.text = Utilities.GetNumInUSFormat(winnings);
		stats._WinStreak.text = winStreak.ToString();
	}

	private void ShowPlayerStats()
	{
		if (_Nationality != null)
		{
			_Nationality.mainTexture = UserData.GetCountryFlag("NoCountry");

		}
		
		if (_AvPicture != null)
		{
			string id = GetPlayerID();

			if(id.Contains(MultiplayerBotManager.pInstance.GetBotUUIDPrefix()))
				_AvPicture.SetTexture(mBotProfileImage);
			else
				_AvPicture.UserID = id;
		}			

		SetPlayerName();

		if (_FbButton != null) _FbButton.SetActive(!FacebookManager.pIsLoggedIn);
		_BuddyCode.text = string.Format(Localization.Get("buddy_code"), mPlayer.BuddyCode);

		if(_ProfilePicBtn != null)
			_ProfilePicBtn.gameObject.SetActive(true);
		SetOverAllStats();
	}

	private void OnPlayerPicDone(Texture inPlayerPic)
	{
		if (_AvPicture != null)
		{
			_AvPicture.UserID = GetPlayerID();
		}
	}

	private void SetPlayerName()
	{
		if (_GameID != null)
		{
			_GameID.SetText("FIX ME", true);
		}
	}

	private void HandleOnFacebookBtnClick(GameObject go)
	{
		if (!ConnectivityMonitor.pIsInternetAvailable)
		{
			GuiManager.ShowNoInternetPopUp(null, true, true);
		}
		else
		{
			UiLoadingCursor.Show(true);

			if (FacebookManager.Instance != null)
			{
				FacebookManager.Instance.OnLogin += LoginResult;
				FacebookManager.Instance.Login(null);
			}
			else
			{
				UiLoadingCursor.Show(false);

				if (Singleton<GuiManager>.Instance != null)
				{
					Singleton<GuiManager>.Instance.popupPanel.ShowPanel("facebook_login_failed", false);
				}
			}
		}
	}

	void LoginResult(bool result)
	{
		FacebookManager.Instance.OnLogin -= LoginResult;

		if (FacebookManager.pIsLoggedIn)
		{
			if (_FbButton != null)
			{
				_FbButton.SetActive(false);
			}

			if (FacebookManager.pCurrentUser != null)
			{
				HandleOnUserFBPicDownload(null);
			}

			SubscribeEvents();
			ShowPlayerStats();
            GuiManager.ShowConnectedToFBMessage();
            
		}
		else
		{
			Singleton<GuiManager>.Instance.popupPanel.ShowPanel(Localization.Get("fb_conn_failed"), string.Empty, null, string.Empty, null, false
			, false, true, null, false, Localization.Get("tournament_title_info"));
		}

		UiLoadingCursor.Show(false);
	}

	public void OnPictureClicked(GameObject go)
	{
		if (_ChoosePicturePanel != null)
		{
			_ChoosePicturePanel.Show(true);
		}
	}

	void HandleOnPlayerPictureChanged(bool useAvatarPic)
	{   
	}

	public void OnClickChange()
	{
		if(BullyFSM.pInstance != null &&  BullyFSM.pInstance.current.name == "Locker Room")
		{
			return;
		}
		else
		{
			if(Singleton<GuiManager>.Instance != null)
			{
				StartCoroutine(ShowTransition(Singleton<GuiManager>.Instance._TransitionDeay,"Locker Room"));
				GuiManager.ShowTransitionPanel("loading", UiTransitionPanel.TextPriority.Overridable);
			}				
			else
			{
				StartCoroutine(ShowTransition(0f,"Locker Room"));
			}
				
		}
	}

	public static void ShowUi(string uuid)
	{
		UiLoadingCursor.Show(true);

		if (uuid != UserData.pInstance.UUID)
		{			
			WSBuddySystem.GetUserData(OnUserDataLoaded, uuid, uuid);
		}
		else
		{
			mPlayer = UserData.pInstance;		
			ResourceManager.Load(mAssetPath, OnProfileLoaded, ResourceManager.ResourceType.Object);
		}
	}

	public static void ShowUiForBot(Texture botImage, UserData botUserdata, KOBotProfileStats profileStats)
	{
		mBotProfileImage = botImage;
		mBotProfileStats = profileStats;
		
		OnUserDataLoaded(WebServiceEvent.COMPLETE,botUserdata.ToJson(), botUserdata.UUID);
	}

	public static void HideUi(bool animate = true)
	{
		if (mInstance != null)
		{
			mInstance.Hide(animate);
		}
	}

	private static void OnUserDataLoaded(WebServiceEvent inEvent, string inData, object inUserData)
	{
		if (inEvent == WebServiceEvent.COMPLETE)
		{
			if (!string.Equals(inData, "false"))
			{
				try
				{
					mPlayer = inData.FromJson<UserData>();

					ResourceManager.Load(mAssetPath, OnProfileLoaded, ResourceManager.ResourceType.Object);
				}
				catch (Exception ex)
				{
					CGDebug.LogException(ex, CGDebug.Priority.High);
					UiLoadingCursor.Show(false);
					Singleton<GuiManager>.Instance.popupPanel.ShowPanel(Localization.Get("webservice_failed"), string.Empty, null, string.Empty, null, false
					, false, true, null, false, Localization.Get("error_title"));
				}
			}
			else
			{
				UiLoadingCursor.Show(false);
				Singleton<GuiManager>.Instance.popupPanel.ShowPanel(Localization.Get("webservice_failed"), string.Empty, null, string.Empty, null, false
				, false, true, null, false, Localization.Get("error_title"));
			}
		}
		else
		{
			UiLoadingCursor.Show(false);
			Singleton<GuiManager>.Instance.popupPanel.ShowPanel(Localization.Get("webservice_failed"), string.Empty, null, string.Empty, null, false
			, false, true, null, false, Localization.Get("error_title"));
		}
	}

	private static void OnProfileLoaded(ResourceEvent inEvent, string inUrl, object inObject, object inData)
	{
		if (inEvent == ResourceEvent.COMPLETE)
		{
			UiLoadingCursor.Show(false);

			mInstance = Utilities.Instantiate<UiProfile>(inObject, "UiProfile", Singleton<GuiManager>.Instance._Root.transform);
			mInstance.Show(true);
		}
		else if (inEvent == ResourceEvent.ERROR)
		{
			UiLoadingCursor.Show(false);
		}
	}

	IEnumerator ShowTransition(float inDelay,string inState)
	{
		yield return new WaitForSeconds(inDelay);
		if(inState != "FreeKick")
			BullyFSM.pInstance.ChangeState(inState);
		else
			FreeKickManager.Instance.InitializeFreeKick(true);

		Hide(true);
		
		Destroy(gameObject);
	}

	private void OnUserDataUpdated(UserData obj)
	{
		_Cash.text = Utilities.GetNumInUSFormat(mPlayer.GetTotalCashWinnings());		
		_PlayerMedals.text = mPlayer.CurrentMedals.ToString();

		if (_AvPicture != null)
		{
			_AvPicture.UserID = GetPlayerID();
		}			
	}

	private void HandleOnUserFBPicDownload(Texture inPicture)
	{
		if (_AvPicture != null)
		{
			_AvPicture.UserID = GetPlayerID();
		}
	}

	public void OnClickAddFriend()
	{
		UiLoadingCursor.Show(true);
		GSBuddySystem.AddBuddy(mPlayer.BuddyCode, OnBuddyRequestSentGS);		

		NotificationPanel.ShowUI(Localization.Get("friend_request_sent"));
	}

	private void OnBuddyRequestSentGS(bool success)
	{
		if (success)
		{
			_AddFriendBtn.isEnabled = false;
			_AddFriendsArrow.SetActive(false);
			NotificationPanel.ShowUI(Localization.Get("friend_request_sent"));
			
			UiLoadingCursor.Show(false);
		}
		else
		{
			UiLoadingCursor.Show(false);
		}
	}

	public void OnClickShareBuddyCode()
	{
		string shareMsg = string.Format(Localization.Get("buddycode_share_msg"), UserData.GetPlayerBuddycodeGS());
		NativeShare.CGSendAppInvite("Share:", shareMsg);
	}

	public void OnClickChallenge()
	{			
		mCGPlayer._Name 		 = UserData.GetNameGS();
		mCGPlayer._IsGuest		 = string.IsNullOrEmpty(mPlayer.FBID);
		mCGPlayer._Country		 = "NoCountry";
		mCGPlayer._UUID 		 = GetPlayerID();
		mCGPlayer._BuddyCode     = mPlayer.BuddyCode;
		mCGPlayer._CurrentMedals = mPlayer.CurrentMedals;

		BullyFSM.pInstance.ChangeState("ChallengeFriends");

		if(GuiSingleton<UiPlayWithFriends>.Instance != null)
			GuiSingleton<UiPlayWithFriends>.Instance.Hide(true);

		UiLeaderboard.HideUI();

		if(GuiSingleton<GiftsPanel>.Instance != null)
			GuiSingleton<GiftsPanel>.Instance.Hide(true);

		CGUI.RemoveExclusive(this);
		gameObject.SetActive(false);
		CGAchievementManager._IsRandomPlayer	= true;

			UiStageSelection.ShowStageSelection("ChallengeFriends",mCGPlayer);
		UiStageSelection.OnStageSelection = OnSelectingStage;
		UiStageSelection.OnBackButtonClicked += OnStageSelectionBack;
	}

	public void OnSelectingStage(CGMatchArenaSettings.CGMatchAreana arenaSelected)
	{
		UiStageSelection.OnBackButtonClicked -= OnStageSelectionBack;

		UiStageSelection.HideStageSelection();
		Hide(false);
		GuiSingleton<UiMainMenu>.Instance.Hide(true);
		GuiSingleton<UiBottomBar>.Instance.Hide(true);

		CGPlayerInfo[] mStagePlayers				= new CGPlayerInfo[]{mCGPlayer};
		if(mCGPlayer != null)
		{
			PWFModeManager.pInstance.OnInitiatingAsyncChallenge(
				arenaSelected,
				mStagePlayers);
		}
	}

	private void OnStageSelectionBack()
	{
		UiStageSelection.OnBackButtonClicked -= OnStageSelectionBack;

		Hide(false);
	}

	string GetPlayerID()
	{
		if (Utilities.IsLocalPlayerID(mPlayer.UUID))
		{
			if (FacebookManager.pIsLoggedIn)
			{
				return mPlayer.FBID;
			}
			else
			{
				return mPlayer.UUID;
			}
		}
		else
		{
			return string.IsNullOrEmpty(mPlayer.FBID) ? mPlayer.UUID : mPlayer.FBID;
		}
	}
    
    #region Achievements
    private void PopulateTrophies()
    {
        if (mTournaments._TournamentIdsHistory.Length > 0)
        {
			List<string> ids = new List<string>(mTournaments._TournamentIdsHistory);


			ids.Sort((string t1, string t2) =>
			{
				int t1Val = mPlayer.TournamentsWon.ContainsKey(t1) ? mPlayer.TournamentsWon[t1] : 0;
				int t2Val = mPlayer.TournamentsWon.ContainsKey(t2) ? mPlayer.TournamentsWon[t2] : 0;

				if (t1Val == t2Val)
				{
					return t1.CompareTo(t2);
				}
					
				return t2Val.CompareTo(t1Val);
			});

			foreach (var key in ids)
            {
                TrophiesWidget trophy = Utilities.Instantiate<TrophiesWidget>(_TrophiesTemplate, "ProfileTrophies", _Table.transform);
                trophy.Init(key, mPlayer);
                trophy.gameObject.SetActive(true);
            }
            _Table.DelayedReposition(null);   
        }            
    }  
    #endregion
    
    #region Change Avatar
    private void OnProfilePicLoaded(ResourceEvent inEvent, string inURL, System.Object inObject, System.Object inUserData)
    {
        if (this && inEvent == ResourceEvent.COMPLETE)
        {
            _AvPicture._pUITexture.mainTexture = inObject as Texture;
        }
    }

    public void ChangeProfilePic()
    {
        if (UserData.pPlayer.useFBAvatar != null)
        {
            if (UserData.pPlayer.useFBAvatar.Value)
            {
                if (FacebookManager.pCurrentUser != null && FacebookManager.pCurrentUser.Picture != null)
                {
                    _AvPicture.SetTexture(FacebookManager.pCurrentUser.Picture);
                }
                else
                {
                    ResourceManager.LoadURL(FacebookManager.pCurrentUser.UrlToPicture, OnProfilePicLoaded, ResourceManager.ResourceType.Texture, null, false);
                }
            }
            else
            {
                ResourceManager.Load("avatars/" + UserData.pPlayer.equippedItems[GameItem.ItemType.Avatar], OnProfilePicLoaded, ResourceManager.ResourceType.Object);
            }
        }
        else
        {
            ResourceManager.Load("avatars/" + UserData.pPlayer.equippedItems[GameItem.ItemType.Avatar], OnProfilePicLoaded, ResourceManager.ResourceType.Object);
        }

    }
    #endregion
}
