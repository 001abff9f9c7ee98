/*
 * Drives the pre-match matchmaking screen, a GUI singleton that fills player slots as opponents
 * arrive and stages the versus presentation. ShowPreMatch loads the panel prefab on first use or
 * reshows the existing instance, and Show fills slot 0 with the local player and picks a header
 * from the BullyFSM state. SetPlayerData fills one opponent slot per call and counts them in
 * mOpponentsInfoSet; once that count plus the local player reaches the arena's _PlayersPerMatch,
 * the header and countdowns change. Found-animation callbacks then place the local avatar and
 * challengers on markers chosen by screen shape. When a stage is about to load,
 * HandleStageAboutToLoad plays the out animation and fades.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SelneRa;
using SelneRa.Networking;
using SelneRa.UI;
using SelneRa.Gameplay;
using SelneRa.SoccerHeroes.UI;
using SelneRa.SoccerHeroes.Gameplay.Avatar;

public class UiOneVsOnePreMatch : GuiSingleton<UiOneVsOnePreMatch>
{
	/// <summary>
	/// Invoked from OnPanelHidden, so it fires on every Hide call.
	/// </summary>
	public static Action OnPreMatchHidden = null;
	/// <summary>
	/// Raised last in OnBackPanelHidden, after navigation has changed and the challengers have been
	/// reset.
	/// </summary>
	public static Action OnBackClicked;
	/// <summary>
	/// Raised when the player picks the send-challenge button on the popup shown after the wait
	/// countdown expires.
	/// </summary>
	public static Action OnChallengeOffline; 

	/// <summary>
	/// Slot layout for one match size. Slot 0 is always the local player, and higher indices take
	/// opponents in the order SetDataForPlayers receives them.
	/// </summary>
	[Serializable]
	public class PreMatchPlayersInfo
	{
		public UiPreMatchPlayerInfo[] _Players;
	}

	/// <summary>
	/// Widgets for one player slot. Each slot has three marker sets, for 3:4, 9:16 and 9:19
	/// screens; the callers pick one with the MobileUtilities checks.
	/// </summary>
	[Serializable]
	public class UiPreMatchPlayerInfo
	{
		public GameObject						_Parent;
		public UIHUDPlayerPic					_PlayerPic;
		public Transform						_PicMarker;
		public Transform						_PicMarker_9_19;
		public UIFlagTexture2D					flagTexture;
		public UILabel							_Name;
		public UILabel							_Level;
		public UILabel							_Medals;
		public Transform						_Marker3_4;
		public Transform						_Marker9_16;
		public Transform						_Marker9_19;
		public Anim3D							_SearchAnim;
		public Transform						_RepositionWidget;
		[HideInInspector]
		public KOTournamentPlayer				_Player;
		/// <summary>
		/// Only slot 1's list is filled, in Show, by index from the profile picture URL list.
		/// Images past the end of that list keep their current UserID.
		/// </summary>
		public List<UIProfilePicture2D>			_BotImages;

		/// <summary>
		/// Both flags are set together in OnSearchWidgetRepositioned. SetParent waits for both of
		/// them.
		/// </summary>
		bool									mIsTweeningDone;
		bool									mIsRepositionAnimDone;

		/// <summary>
		/// Tweens _Parent to the picture marker over 0.5 seconds. If the chosen marker is null
		/// there is no tween, so the flags stay false and the name row stays hidden.
		/// </summary>
		public void RepositionSearchWidget()
		{
			Transform marker = (MobileUtilities.IsIPhoneX() ? _PicMarker_9_19 : _PicMarker);
			if (marker != null)
			{
				TweenPosition tween = TweenPosition.Begin(_Parent, 0.5f, marker.position, true);
				tween.AddOnFinished(delegate(){
					OnSearchWidgetRepositioned();
				});
			}
		}

		void OnSearchWidgetRepositioned()
		{		
			this.mIsTweeningDone = true;
			this.mIsRepositionAnimDone = true;

			// Shows the name label's parent row only after the tween ends, so the text does not
			// appear mid-move.
			this._Name.transform.parent.gameObject.SetActive(true);
		}

		/// <summary>
		/// Polls every duration seconds until both flags are true, waits one more second, then
		/// reparents _RepositionWidget under the name row.
		/// </summary>
		IEnumerator SetParent(float duration)
		{
			var wait = new WaitForSeconds(duration);

			while(!this.mIsTweeningDone || !this.mIsRepositionAnimDone)
			{
				yield return wait;
			}

			yield return new WaitForSeconds(1f);

			if(this._RepositionWidget != null)
			{
				this._RepositionWidget.parent = this._Name.transform.parent;
			}
		}
	}

	/// <summary>
	/// The only layout this class uses; Show assigns it to mCurrentPlayersInfo.
	/// </summary>
	public PreMatchPlayersInfo		_2PlayersMatchInfo;
	public UILabel					_Header;
	public UILabel					_WaitCountdown;
	public Animator					_MatchMakingAnimator;
	public string					_MatchFoundClip;
	[Range(0.0f, 1.0f)]
	public float					_MatchFoundVolume;

	[SerializeField]
	private GameObject mProflareSetup;
	[SerializeField]
	private GameObject mCameraSetup;

	List<KOTournamentPlayer>		mPlayers = new List<KOTournamentPlayer>();
	PreMatchPlayersInfo				mCurrentPlayersInfo;
	/// <summary>
	/// Counts the opponents placed and doubles as the next slot index. Show resets it to 0 and
	/// OnPlayerDisconnect decrements it. For a two-player arena, the first opponent makes it 1, and
	/// 1 + 1 == 2 marks the match as full.
	/// </summary>
	int								mOpponentsInfoSet;
	CGMatchArenaSettings.CGMatchAreana	mArenaSelected;

	/// <summary>
	/// Static so ShowPreMatch can store it before any instance exists. A non-null value enables the
	/// countdown branch in Update.
	/// </summary>
	static string[]					mExpectingUsersList;

	AudioSource mVSLoopCommon;

	bool vsScreenShown;

	/// <summary>
	/// Seconds left for invited players to join. It ticks only while it is positive and
	/// mExpectingUsersList is non-null.
	/// </summary>
	float							mWaitCountdown;
	/// <summary>
	/// Set to 2 seconds when a non-tournament match fills. When it runs out, the header switches to
	/// the prep_match text.
	/// </summary>
	float							mPrematchWaitWaitCountdown;
	float							mPlayerKittyBetAmount;
	float							mMatchRewardAmount;

	public bool pvsScreenShown
	{
		get
		{
			return this.vsScreenShown;
		}
	}

	/// <summary>
	/// On the first call, the loading transition is shown and the prefab loads asynchronously with
	/// the arena passed as user data. Later calls update the arena and show the panel only if it is
	/// hidden. The expecting list is overwritten on every call, so passing null turns off the
	/// countdown.
	/// </summary>
	public static void ShowPreMatch(CGMatchArenaSettings.CGMatchAreana arenaSelected, string[] expectingUsersList = null)
	{
		mExpectingUsersList = expectingUsersList;

		if(Instance == null)
		{
			GuiManager.ShowTransitionPanel("loading");
			ResourceManager.Load("onevsoneui/Panel - OneVsOnePreMatch", OnPreMatchLoadEvent, ResourceManager.ResourceType.Object, arenaSelected, true);
		}	
		else
		{
			if(Instance.mArenaSelected != arenaSelected)
				Instance.mArenaSelected = arenaSelected;

			if (!Instance.isShown)			
				Instance.Show();
		}
	}
	/// <summary>
	/// The stage-load handler is removed in OnPanelHidden or in HandleStageAboutToLoad. Flags stay
	/// hidden until OnFoundAnimComplete.
	/// </summary>
	protected override void OnShown()
	{
		base.OnShown();
		MatchLogic.OnStageAboutToLoad += HandleStageAboutToLoad;
		EnableFlags(false);
	}
	public static void HidePreMatch() 
	{
		if(Instance != null)	
			Instance.Hide();
	}
	/// <summary>
	/// Ignores the animate argument and always animates. Every call runs the hidden handling and
	/// stops the search loop.
	/// </summary>
	public override void Hide(bool animate=true)
	{
		base.Hide(true);
		OnPanelHidden();
		AudioController.Stop("SFX_Universal_UI_CompetitiveMatch_SearchingForOpponent_01");
	}

	/// <summary>
	/// Returns false when there is no FSM instance.
	/// </summary>
	bool pPlayWithFriendsState { get { return BullyFSM.pInstance != null && BullyFSM.pInstance.current.name == "PlayWithFriends"; } }
	void OnPanelHidden()
	{
		MatchLogic.OnStageAboutToLoad -= HandleStageAboutToLoad;
		if(OnPreMatchHidden != null)
			OnPreMatchHidden();

		vsScreenShown = false;

		UiProfile.HideUi(true);
	}

	/// <summary>
	/// Acts only on COMPLETE. This is the only place that hides the loading transition.
	/// </summary>
	static void OnPreMatchLoadEvent(ResourceEvent inEvent, string inPath, object inObject, object inUserdata)
	{
		if (inEvent == ResourceEvent.COMPLETE)
		{
			Utilities.Instantiate<UiOneVsOnePreMatch>(inObject, "UiOneVsOnePreMatch", Singleton<GuiManager>.Instance._Root.transform);
			// Set before Show, because Show returns early while the arena is null.
			Instance.mArenaSelected = inUserdata as CGMatchArenaSettings.CGMatchAreana;
			Instance.Show();

			GuiManager.HideTransitionPanel();
			// In friends mode this hides the panel alpha, the flare and the camera.
			// BeginChallengerAnim turns the alpha and the camera back on, but not the flare.
			Instance.DosetupForPlayWithFriendsMode();
		}
	}
	public override void Update()
	{
		base.Update();

		// When the countdown crosses zero it is clamped to 0, the room is closed, and the popup
		// appears. The label rounds via the 00 format, so 7.6 seconds shows as 08.
		if(mExpectingUsersList != null)
		{
			if(mWaitCountdown > 0f)
			{
				mWaitCountdown -= Time.deltaTime;
				if(mWaitCountdown < 0f)
				{
					mWaitCountdown = 0f;

					// Close Match as not enough players have joined
					// change the room settings to invisible and non-joinable
				    PhotonNetwork.room.IsVisible = false;
				    PhotonNetwork.room.IsOpen    = false;


					Singleton<GuiManager>.Instance.Popup.ShowPanel(Localization.Get("challenge_offline_msg"), 
						Localization.Get ("send_challenge"), OnSendChallenge,
						Localization.Get ("return_back"), OnReturnBack, true, false, true, null, false,
						Localization.Get ("challenge_offline_title"));

					AudioController.Stop("SFX_Universal_UI_CompetitiveMatch_SearchingForOpponent_01");
				}

				_WaitCountdown.text = string.Format("{0:00}", mWaitCountdown);
			}
		}

		// Advances the short prep wait only while the match counts as full.
		if(mArenaSelected != null)
		{
			if(mOpponentsInfoSet + 1 == mArenaSelected._PlayersPerMatch)
			{
				if(mPrematchWaitWaitCountdown > 0f)
				{
					mPrematchWaitWaitCountdown -= Time.deltaTime;
					if(mPrematchWaitWaitCountdown < 0f)
					{
						mPrematchWaitWaitCountdown = 0f;
						_Header.text = Localization.Get("prep_match");
					}
				}
			}
		}
	}
	/// <summary>
	/// Returns straight after the base show if no arena is set yet; OnPreMatchLoadEvent calls Show
	/// again once the arena is assigned.
	/// </summary>
	public override void Show(bool animate = true)
	{
		base.Show(animate);
		if(mArenaSelected == null)
			return;

		if(!pPlayWithFriendsState)
		{
			if(BullyFSM.pInstance != null && BullyFSM.pInstance.current.name == "KOTournament")
			{
				KOTournamentPlayer p = PlayerManager.GetLocalPlayer<KOTournamentPlayer>();
			
				// Any stage other than quarterfinal or semifinal falls through to the final
				// header.
				string text = "final";
				if(p.pCurrentStage == TournamentStages.QuarterFinal) text = "quarterfinal";
				if(p.pCurrentStage == TournamentStages.SemiFinal) text = "semifinal";

				_Header.text = Localization.Get(text).ToUpper();

			}
			else
			{
				_Header.text = Localization.Get("searching_opponent");
			}

			// The back button is enabled only after the Tutorial_Explore tutorial is complete.
			bool i_tStatus = Singleton<TutorialManager>.Instance.IsTutorialComplete("Tutorial_Explore");
			_BackButton.isEnabled = i_tStatus;

			_WaitCountdown.gameObject.SetActive(false);

		}
		else
		{
			_BackButton.isEnabled = false;

			_WaitCountdown.gameObject.SetActive(true);

			_Header.text = Localization.Get("waiting_for_buddy");// Just the way the string is not waiting_for_buddies 
		}



		PreMatchPlayersInfo info = _2PlayersMatchInfo;
		if(mCurrentPlayersInfo != info)
		{
			mCurrentPlayersInfo = info;
		}

		if(BRADADEX.WebService.GSFBProfilePicData._URLs != null)
		{
			for(int i = 0; i < _2PlayersMatchInfo._Players[1]._BotImages.Count; i++)
			{
				if(i < BRADADEX.WebService.GSFBProfilePicData._URLs.Count)
				{
					_2PlayersMatchInfo._Players[1]._BotImages[i].UserID = BRADADEX.WebService.GSFBProfilePicData._URLs[i];
				}
			}
		}

		foreach (UiPreMatchPlayerInfo data in mCurrentPlayersInfo._Players)
		{
			if(data._SearchAnim != null)
			{
				data._SearchAnim.Play("Idle");
			}
		}

		// Resets the count so that the next SetDataForPlayers fills from slot 1 again.
		mOpponentsInfoSet = 0;

		if(GuiSingleton<UiCommonBackground>.Instance != null)
			GuiSingleton<UiCommonBackground>.Instance.Show(true);


		StartCoroutine(WaitAndPlaySearchSFX());

		// Only the first space-separated word of the display name is shown.
		mCurrentPlayersInfo._Players[0]._Name.text = UserData.pPlayer.displayName.Split(new char[1]{' '})[0];
		mCurrentPlayersInfo._Players[0]._PlayerPic.ProfilePic.SetTexture(UserData.pPicture);
		if(mCurrentPlayersInfo._Players[0].flagTexture != null)
		{
			mCurrentPlayersInfo._Players[0].flagTexture.SetLocalPlayerFlag();
		}
		if(mCurrentPlayersInfo._Players[0]._Medals != null)
			mCurrentPlayersInfo._Players[0]._Medals.text = UserData.pPlayer.medals.ToString();

		mCurrentPlayersInfo._Players[0]._Level.text = UserData.pPlayer.level.ToString();	
	}

	void DosetupForPlayWithFriendsMode()
	{
		// If play with friends mode, reset the panel
		bool isPlayWithFriendsState = GuiSingleton<UiOneVsOnePreMatch>.Instance.pPlayWithFriendsState;
		GuiSingleton<UiOneVsOnePreMatch>.Instance.SetPanelAlphaState(!isPlayWithFriendsState);
		GuiSingleton<UiOneVsOnePreMatch>.Instance.SetProflareState(!isPlayWithFriendsState);
		GuiSingleton<UiOneVsOnePreMatch>.Instance.SetCameraState(!isPlayWithFriendsState);
	}

	/// <summary>
	/// After 0.5 seconds, any open popup that is not in the PlayWithFriends substate is hidden 2
	/// seconds later. The search loop starts only if neither the search sound nor the found sound
	/// is playing and friends mode is off.
	/// </summary>
	IEnumerator WaitAndPlaySearchSFX()
	{

		yield return new WaitForSeconds (0.5f);

		if(Singleton<GuiManager>.HasInstance())
		{
			if(Singleton<GuiManager>.Instance.popupPanel != null)
			{
				if(Singleton<GuiManager>.Instance.popupPanel.isShown && Singleton<GuiManager>.Instance.popupPanel._SubState != "PlayWithFriends")
				{
					yield return new WaitForSeconds(2f);
					Singleton<GuiManager>.Instance.popupPanel.HidePanel(true);
				}
			}
		}

		if(!AudioController.IsPlayingSound("SFX_Universal_UI_CompetitiveMatch_SearchingForOpponent_01") && 			 
			!AudioController.IsPlayingSound("SFX_Universal_UI_CompetitiveMatch_OpponentFound_01") &&
			!this.pPlayWithFriendsState) // check if we are not playing with friends
		{
			this.mVSLoopCommon = AudioController.PlaySFX("SFX_Universal_UI_CompetitiveMatch_SearchingForOpponent_01",true);
		}
	}

	public void SetPlayerData(KOTournamentPlayer player, bool showBetAmount = true)
	{
		// Disabled as soon as an opponent arrives, because leaving after that point is blocked
		// from this screen.
		_BackButton.isEnabled = false;
		StartCoroutine(SetDataForPlayers(player, showBetAmount));
	}

	IEnumerator SetDataForPlayers ( KOTournamentPlayer inPlayer, bool showBet)
	{
		int idx = 0;
		// Waits with no timeout until both the avatar data and the picture are present.
		yield return new WaitUntil(() => (inPlayer.CustomisedAvatarData != null && inPlayer.pAvatarPicture != null));

		// A local player fills no slot but still reaches the full-match check below.
		if (!inPlayer.IsLocal)
		{
			mOpponentsInfoSet++;

			idx = mOpponentsInfoSet;

			// Opponents beyond the slot count still raise the counter, but they are not displayed.
			if (idx < mCurrentPlayersInfo._Players.Length)
			{
				mPlayers.Add(inPlayer);
				mCurrentPlayersInfo._Players[idx]._Player = inPlayer;

				mCurrentPlayersInfo._Players[idx]._Name.text = inPlayer.IsLocal ? UserData.pPlayer.displayName.Split(new char[1]{' '})[0] : inPlayer.Name.Split(new char[1]{' '})[0];
				mCurrentPlayersInfo._Players[idx]._Level.text = inPlayer.Level.ToString();

				if(mCurrentPlayersInfo._Players[idx]._Medals != null)
				{
					mCurrentPlayersInfo._Players[idx]._Medals.text = inPlayer.CurrentMedal.ToString();
				}


				mCurrentPlayersInfo._Players[idx]._PlayerPic.Set(inPlayer);

				if(mCurrentPlayersInfo._Players[idx].flagTexture != null)
				{
			 		mCurrentPlayersInfo._Players[idx].flagTexture.SetFlagTexture(inPlayer.CountryID);
				}

				mCurrentPlayersInfo._Players[idx]._SearchAnim.Play("Found");

				mCurrentPlayersInfo._Players[idx]._Name.gameObject.SetActive(!inPlayer.IsLocal);
			}
		}

		// In a tournament the header keeps its stage name and no prep countdown starts.
		if(mOpponentsInfoSet + 1 == mArenaSelected._PlayersPerMatch)
		{
			bool inTournament = (BullyFSM.pInstance.current.name == "KOTournament");

			if (!this.pPlayWithFriendsState)
			{
				if(!inTournament)
				{
					_Header.text = Localization.Get("opponentFound");
				}
			}
			else
			{
				_Header.text = Localization.Get("buddy_joined");
			}

			_WaitCountdown.gameObject.SetActive(false);

			// Zeroing it stops Update from expiring the countdown and showing the offline popup.
			mWaitCountdown = 0;

			if(!inTournament)
			{
				mPrematchWaitWaitCountdown = 2f;
			}
		}
	}

	/// <summary>
	/// Receives the animation that finished. It repositions the local slot, places the avatars,
	/// shows the flags, then finds the slot that owns the animation. In a two-slot layout, slot 1
	/// finishing gives 1 + 1 == 2, which stops the search loop.
	/// </summary>
	public void OnFoundAnimComplete(Anim3D anim3D)
	{
		mCurrentPlayersInfo._Players[0].RepositionSearchWidget();

		PlacePlayersOnMarkers();

		if(!this.pPlayWithFriendsState)
		{
			AudioController.PlaySFX(_MatchFoundClip, false, "SFX", _MatchFoundVolume);
		}

		EnableFlags(true);

		for (int i = 0; i < mCurrentPlayersInfo._Players.Length; i++) 
		{
			if (mCurrentPlayersInfo._Players[i]._SearchAnim == anim3D) 
			{
				if(i + 1 == mCurrentPlayersInfo._Players.Length)
				{
					AudioController.Stop("SFX_Universal_UI_CompetitiveMatch_SearchingForOpponent_01");
				}
				mCurrentPlayersInfo._Players[i].RepositionSearchWidget();
				break;
			}
		}
	}

	/// <summary>
	/// The 3:4 check runs first, then iPhone X, and 9:16 is the fallback. It ends by starting the
	/// challenger placement.
	/// </summary>
	void PlacePlayersOnMarkers()
	{
		AvatarManager.pCurrentPlayer.gameObject.SetActive(true);
		Singleton<Mannequin>.Instance._BallRenderer.transform.parent.gameObject.SetActive(false);
		if(MobileUtilities.IsScreen3_4())
		{
			Singleton<Mannequin>.Instance.player.transform.position = mCurrentPlayersInfo._Players[0]._Marker3_4.position;
			Singleton<Mannequin>.Instance.player.transform.rotation = mCurrentPlayersInfo._Players[0]._Marker3_4.rotation;		
		}
		else if(MobileUtilities.IsIPhoneX())
		{
			Singleton<Mannequin>.Instance.player.transform.position = mCurrentPlayersInfo._Players[0]._Marker9_19.position;
			Singleton<Mannequin>.Instance.player.transform.rotation = mCurrentPlayersInfo._Players[0]._Marker9_19.rotation;	
		}
		else
		{
			Singleton<Mannequin>.Instance.player.transform.position = mCurrentPlayersInfo._Players[0]._Marker9_16.position;
			Singleton<Mannequin>.Instance.player.transform.rotation = mCurrentPlayersInfo._Players[0]._Marker9_16.rotation;
		}

		Singleton<PlayerModelAligner>.Instance.SetPositionMode(PositionMode.MatchMakingIn);
		BeginChallengerAnim();
	}

	public void OnBackButton()
	{
		GuiSingleton<UiMainMenu>.Instance.Show(true);
		GuiSingleton<UiMainMenu>.Instance._MainMenu.gameObject.SetActive(true);
		// Subscribed before Hide so the handler runs when the hide finishes.
		OnDidHide += OnBackPanelHidden;
		Hide(true);


		// If there are no other players in the room, close it!
		if(PhotonNetwork.otherPlayers.Length == 0)
		{
			CGMultiplayerManager.CloseRoom();
		}
		else
		{
			CGMultiplayerManager.LeaveRoom();	// when cancelling matchmaking, leave or close room and go back
		}
	}

	void OnBackPanelHidden( GuiPanel obj )
	{
		// Removes itself so that repeated back presses do not stack handlers.
		OnDidHide -= OnBackPanelHidden;
		FriendManager.pCanShowNotification = true;
		// if "Show Stages" enabled, display the mode menu, if not, display the main menu
		if (PlayerPrefs.GetInt("Show_Stages", 0) > 0)
		{
			GuiSingleton<UiMainMenu>.Instance._ModeSelect.Show();
		}
		else
		{
			BullyFSM.pInstance.ChangeState("MainMenu");
		}

		Singleton<ChallengerMannequin>.Instance.ResetChallengers();

		if(OnBackClicked != null)
		{
			OnBackClicked();
		}
	}

	void OnSendChallenge()
	{
		if(OnChallengeOffline != null)
		{
			OnChallengeOffline();
		}
	}

	/// <summary>
	/// Refunds the arena bet as soft currency before closing the room.
	/// </summary>
	void OnReturnBack()
	{
		// Return back to challenge friends panel
		UserData.pInstance.AddCurrency(CurrencyType.SoftCurrency, mArenaSelected._BetAmount);

		CGMultiplayerManager.CloseRoom();
		Hide(true);

		BullyFSM.pInstance.ChangeState("ChallengeFriends");
		UiPlayWithFriends.ShowUI("Friends");
	}

	void OnApplicationFocus(bool hasFocus)
	{
	}

	/// <summary>
	/// Returns the first opponent slot whose parent is inactive, or 0 when there is none or no
	/// layout is set.
	/// </summary>
	int GetCurrentInfoSet()
	{
		if(mCurrentPlayersInfo != null)
		{
			for (int i = 1; i < mCurrentPlayersInfo._Players.Length; i++) 
			{
				if(!mCurrentPlayersInfo._Players[i]._Parent.activeInHierarchy)
				{
					return i;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Removes only the first exited player with a non-empty buddy code. That slot's _Player
	/// reference is left in place.
	/// </summary>
	public void OnPlayerDisconnect()
	{
		if(mCurrentPlayersInfo != null)
		{
			for (int i = 0; i < mCurrentPlayersInfo._Players.Length; i++) 
			{
				// If the opponent left the game, check he/she is a challenger
				if(mCurrentPlayersInfo._Players[i]._Player != null && 
					!string.IsNullOrEmpty(mCurrentPlayersInfo._Players[i]._Player.BuddyCode) &&
					mCurrentPlayersInfo._Players[i]._Player.pStatus == Player.Status.Exited)
				{
					// Yes, was a challenger so remove
					Singleton<ChallengerMannequin>.Instance.RemoveChallenger(mCurrentPlayersInfo._Players[i]._Player.BuddyCode);
					mOpponentsInfoSet--;
					break;
				}
			}
		}
	}

	public void OnFoundAnimStarted()
	{
		// Stops the loop handle stored by WaitAndPlaySearchSFX.
		AudioController.Stop(mVSLoopCommon);

		if(!this.pPlayWithFriendsState)
		{
			AudioController.PlaySFX("SFX_Universal_UI_CompetitiveMatch_OpponentFound_01");
		}
	}

	/// <summary>
	/// Needs _Player set on every opponent slot, because each challenger is looked up by its
	/// UserID. Marker choice follows the same screen-shape order as PlacePlayersOnMarkers.
	/// </summary>
	void BeginChallengerAnim()
	{
		for (int i = 1; i < mCurrentPlayersInfo._Players.Length; i++) 
		{
			string UserID = mCurrentPlayersInfo._Players[i]._Player.UserID;
			PrototypeChallenger challenger = Singleton<ChallengerMannequin>.Instance.GetChallenger(UserID);
			challenger.ballRenderer.enabled = false;
			challenger.gameObject.SetActive(true);

			if(MobileUtilities.IsScreen3_4())
			{
				Singleton<ChallengerMannequin>.Instance.PlaceChallengerOnMarker(mCurrentPlayersInfo._Players[i]._Marker3_4, UserID, mCurrentPlayersInfo._Players[i]._Player.CustomisedAvatarData._Gender);
			}
			else if (MobileUtilities.IsIPhoneX())
			{
				Singleton<ChallengerMannequin>.Instance.PlaceChallengerOnMarker(mCurrentPlayersInfo._Players[i]._Marker9_19, UserID, mCurrentPlayersInfo._Players[i]._Player.CustomisedAvatarData._Gender);
			}
			else
			{
				Singleton<ChallengerMannequin>.Instance.PlaceChallengerOnMarker(mCurrentPlayersInfo._Players[i]._Marker9_16, UserID, mCurrentPlayersInfo._Players[i]._Player.CustomisedAvatarData._Gender);
			}

			challenger.SetPositionMode(PositionMode.MatchMakingIn);
			mCurrentPlayersInfo._Players[i].RepositionSearchWidget();
		}

		// Marks the versus screen as shown and brings back the panel alpha and camera that friends
		// mode hid.
		vsScreenShown = true;
		SetPanelAlphaState(true);
		SetCameraState(true);
	}

	/// <summary>
	/// Sets the alpha to 1 or 0 through the singleton instance rather than through this.
	/// </summary>
	private void SetPanelAlphaState(bool state)
	{
		if(GuiSingleton<UiOneVsOnePreMatch>.Instance.uipanel != null)
		{
			GuiSingleton<UiOneVsOnePreMatch>.Instance.uipanel.alpha = (state ? 1f : 0f);
		}
	}

	private void SetProflareState(bool state)
	{
		if(this.mProflareSetup != null)
		{
			this.mProflareSetup.SetActive(state);
		}
	}

	private void SetCameraState(bool state)
	{
		if(this.mCameraSetup != null)
		{
			this.mCameraSetup.SetActive( state );
		}
	}

	/// <summary>
	/// Unsubscribes at once so a second stage load during the same showing does nothing. The fade
	/// starts 0.3 seconds later.
	/// </summary>
	void HandleStageAboutToLoad()
	{
		_MatchMakingAnimator.SetTrigger("MatchMakingOut");
		MatchLogic.OnStageAboutToLoad -= HandleStageAboutToLoad;
		StartCoroutine(WaitOutAnim());
	}

	/// <summary>
	/// Toggles the parent object of each slot's flag, across every slot of the two-player layout.
	/// </summary>
	void EnableFlags(bool enable)
	{
		if(_2PlayersMatchInfo != null && _2PlayersMatchInfo._Players != null)
		{
			for (int i = 0; i < _2PlayersMatchInfo._Players.Length; i++) 
			{
				if(_2PlayersMatchInfo._Players[i].flagTexture != null)
					_2PlayersMatchInfo._Players[i].flagTexture.transform.parent.gameObject.SetActive(enable);
			}
		}
	}

	IEnumerator WaitOutAnim()
	{
		yield return new WaitForSeconds(0.3f);
		GuiManager.ShowFadingTransition(true);
	}
}
