/*
 * Drives the post-match results screen for two- and four-player matches. A static entry point
 * loads the panel or reuses the live one, binds it to the current match and calls Show. Show then
 * starts two flows that share the panel's state: the results flow fills each player slot, ranks,
 * stats and animated medal counts and poses the 3D avatars on per-screen-shape markers. The
 * reward-bag flow waits for a new bag id, loads that bag's material and reveals the bag. Chat,
 * rematch, back and new-match handlers run until Hide and OnHidden undo the subscriptions and
 * avatar placement.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelneRa;
using SelneRa.Gameplay;
using SelneRa.Gameplay.Achievements;
using SelneRa.Networking;
using SelneRa.Facebook;
using SelneRa.UI;
using SelneRa.SoccerHeroes.Gameplay.MedalSystem;
using BRADADEX;
using WebService = BRADADEX.WebService;
using Newtonsoft.Json.Linq;
using System;

public class UiOneVsOnePostMatch : GuiSingleton<UiOneVsOnePostMatch>
{
	/// <summary>
	/// One results layout. The two-player and four-player screens each have one. In _Players, slot
	/// 0 always belongs to the local player and the slots after it hold opponents in the order they
	/// appear in the match.
	/// </summary>
	[System.Serializable]
	public class PostMatchPlayersInfo
	{
		public GameObject _ParentGO;
		public UIButton _Rematch;
		public CGWidget _XPWidget;
		public UiEmoji _Emoji;
		public UIToggle _Chat;
		public Anim3D _StatsParent;
		public UiPostMatchPlayerInfo[] _Players;
	}

	/// <summary>
	/// Widgets for one player slot. There is one win marker and one lose marker for each screen
	/// shape; PlacePlayersOnMarkers picks the one that fits the device and the result.
	/// </summary>
	[System.Serializable]
	public class UiPostMatchPlayerInfo
	{
		public GameObject _Parent;
		public UIProfilePicture2D _ProfilePic;
		public UILabel _Name;
		public GameObject _WinnerEffects;
		public Transform _Marker3_4;
		public Transform _Marker9_16;
		public Transform _Marker9_19;
		public Transform _LoseMarker3_4;
		public Transform _LoseMarker9_16;
		public Transform _LoseMarker9_19;
		public UILabel _BuddyCode;
		public UILabel _Rank;
		public CountLabelAnimator _Medal;
		public UILabel _Ordinal;
		public UILabel _StatsRank;
		public UILabel _TotalGoals;
		public UILabel _Level;
		public GameObject _PlayerHighlight;
		public CGWidget _Emoji;
		public CGWidget _ChatMessage;
		public UIFlagTexture2D flag;

		/// <summary>
		/// Shows either the emoji or the localized text bubble for a chat key, never both. Keys
		/// with no entry in EmojiData, and calls made before EmojiData exists, change nothing.
		/// </summary>
		public void OnPlayerSentMessage(string chatMsgKey)
		{
			if (EmojiData.pInstance != null)
			{
				EmojiData.EmojiItem emojiItem = EmojiData.pInstance.GetEmojiData(chatMsgKey);
				if (emojiItem != null)
				{
					if (emojiItem._Type == ChatType.Emoji)
					{
						_ChatMessage.gameObject.SetActive(false);
						_Emoji.gameObject.SetActive(true);
						_Emoji.PlayAnim("Show");
						_Emoji._Sprite.spriteName = emojiItem._ID;
					}
					else if (emojiItem._Type == ChatType.ChatText)
					{
						_Emoji.gameObject.SetActive(false);
						_ChatMessage.gameObject.SetActive(true);
						_ChatMessage.PlayAnim("Show");
                        _ChatMessage.SetText(Localization.Get(emojiItem._ID));
					}
				}
			}
		}

        /// <summary>
        /// The text bubble uses "ShowAndStay" rather than "Show", so the left-the-match note stays
        /// on screen.
        /// </summary>
        public void OnPlayerLeft()
		{
			if (_Emoji != null)
			{
                _Emoji.gameObject.SetActive(false);
			}

			if (_ChatMessage != null)
			{
                _ChatMessage.gameObject.SetActive(true);
                _ChatMessage.PlayAnim("ShowAndStay");
                _ChatMessage.SetText(Localization.Get("opponent_left_chat_msg"));
			}
		}
	}

	public UIButton _chatButton;

	public UIButton _MainMenuButton;

	public CGWidget _PlayerChatMessage;
	public CGWidget _PlayerEmoji;

	public CGWidget _OpponentChatMessage;
	public CGWidget _OpponentEmoji;

	public GameObject _BagContainer;
	public SkinnedMeshRenderer _Bag;
	public MeshRenderer[] _BagOther;
	public UILabel _LblBagName;

	public Animator _BagAnimator;

	public ParticleSystem _PlayerMedalParticles;
	public ParticleSystem _OpponentMedalParticles;

	public Color _OnLoseMedalsColor = Color.red;

	[SerializeField]
	Transform cameraSetup;
	[SerializeField]
	CGWidget bagInfoPopup = null;

	/// <summary>
	/// Counts of matches won by the first player in the match list (mPlayer1_count) and by any
	/// other player (mPlayer2_count). ShowResults increments them and OnResetInfo sets both back to
	/// zero.
	/// </summary>
	int mPlayer1_count = 0;
	int mPlayer2_count = 0;

	/// <summary>
	/// Static hooks for other systems, so assigning one replaces any previous listener for every
	/// instance.
	/// </summary>
	public static System.Action OnNewMatchButtonClicked = null;
	public static System.Action OnBackButtonClickedCallback = null;
	public static System.Action OnUiShownCallback = null;
    public static System.Action OnPostMatchKittyGroupAnimEnd = null;
	public static System.Action OnRematchButtonClicked = null;
	public float _CountDuration = 0.0f;

	public GameObject _ContainerSlotFull;
	public GameObject _TiedObject;


	public PostMatchPlayersInfo _2PlayersMatchInfo;
	public PostMatchPlayersInfo _4PlayersMatchInfo;
	public GameObject _OpponentLeftMessage = null;
	[HideInInspector]
	public bool _SentRematch = false; //to store if at least one player sent rematch.

	/// <summary>
	/// Layout now in use. Show switches it only when the player count changes, and deactivates the
	/// previous layout's root first.
	/// </summary>
	PostMatchPlayersInfo mCurrentPlayersInfo;
	List<KOTournamentPlayer> mPlayers = new List<KOTournamentPlayer>();
	/// <summary>
	/// Number of opponent slots filled by the last ShowResults, which is also the index of the last
	/// opponent slot; OnClickFBShare reads the name from that slot.
	/// </summary>
	int mOpponentsInfoSet = 0;
	KOTournamentStageMatch mMatch = null;
	CGMatchArenaSettings mSelectedSettings = null;
	KOTournamentPlayer mLocalPlayer = null;
	KOTournamentPlayer mOpponentPlayer = null;

	/// <summary>
	/// Whether the stats panel is maximised. ToggleEmojiStatsTable flips it, and Hide minimizes the
	/// panel when it is open.
	/// </summary>
	bool mIsStatsOpened = false;
	/// <summary>
	/// Set by OnKittyGroupAnimEnd; until then the tab and stats toggles do nothing.
	/// </summary>
	bool mIsKittyAnimDone = false;
    /// <summary>
    /// Makes the bot rematch-or-leave request run only once per showing. The reuse path in
    /// ShowPostMatch sets it back to false.
    /// </summary>
    bool mPostMatchBotSetupDone = false;

	Coroutine mEmojiPanelHideCoroutine = null;
	public float _EmojiPanelHideDelay = 5f;

	/// <summary>
	/// Stored by ShowPostMatch before any showing. ShowResults reads it to decide whether to pose
	/// the 3D avatars in run or defeated stances.
	/// </summary>
	private static bool pPlayCelebAnim = false;

	public bool pIsLocalPlayerWon
	{
		get
		{
			// A tie (no winner) and a missing match both count as not won.
			return mMatch == null ? false : (mMatch.GetWinner() == null ? false : mMatch.GetWinner().IsLocal);
		}
	}

	/// <summary>
	/// On first use the panel prefab is loaded and the rest of the setup happens in the load
	/// callback. When an instance exists, its bot-setup flag is cleared and the current match is
	/// bound before Show. The fallback for triggering the end of the group animation is 3 s when
	/// the instance is reused and 5 s after a fresh load.
	/// </summary>
	public static void ShowPostMatch(bool playCelebAnim)
	{
		pPlayCelebAnim = playCelebAnim;

		if (GuiSingleton<UiOneVsOnePostMatch>.Instance == null)
		{
			ResourceManager.Load("onevsoneui/Panel - OneVsOnePostMatch", UiOneVsOnePostMatch.OnPostMatchLoadEvent, SelneRa.ResourceManager.ResourceType.Object);
		}
		else
		{
			GuiSingleton<UiOneVsOnePostMatch>.Instance.mPostMatchBotSetupDone = false;
			GuiSingleton<UiOneVsOnePostMatch>.Instance.mMatch = CGMatch.pCurrentMatch as KOTournamentStageMatch;
			GuiSingleton<UiOneVsOnePostMatch>.Instance.Show();
			GuiSingleton<UiOneVsOnePostMatch>.Instance.StartCoroutine(GuiSingleton<UiOneVsOnePostMatch>.Instance.WaitAndTriggerKittyEnd(3.0f));
		}
	}

    public static void HidePostmatch(bool animate = true)
    {
        if (GuiSingleton<UiOneVsOnePostMatch>.Instance != null)
        {
            GuiSingleton<UiOneVsOnePostMatch>.Instance.Hide(animate);
        }
    }

	/// <summary>
	/// Runs when the panel prefab finishes loading. It creates the panel under the GUI root,
	/// activates it and binds the current match before Show, because Show returns early when mMatch
	/// is null. A load error leaves the screen unshown.
	/// </summary>
	static void OnPostMatchLoadEvent(ResourceEvent inEvent, string inPath, object inObject, object inUserdata)
	{
		if (inEvent == ResourceEvent.COMPLETE)
		{
			UiOneVsOnePostMatch postMatch = Utilities.Instantiate<UiOneVsOnePostMatch>(inObject, "UiOneVsOnePostMatch", Singleton<GuiManager>.Instance._Root.transform);
			postMatch.gameObject.SetActive(true);

            GuiSingleton<UiOneVsOnePostMatch>.Instance.mMatch = CGMatch.pCurrentMatch as KOTournamentStageMatch;
			GuiSingleton<UiOneVsOnePostMatch>.Instance.Show();
			GuiSingleton<UiOneVsOnePostMatch>.Instance.StartCoroutine(GuiSingleton<UiOneVsOnePostMatch>.Instance.WaitAndTriggerKittyEnd(5.0f));
		}
		else if(inEvent == ResourceEvent.ERROR)
		{

        }
	}

	/// <summary>
	/// The clicked button's object name is sent as the chat message key, so button names must match
	/// the EmojiData keys.
	/// </summary>
	void OnSendChatMessage()
	{
		mLocalPlayer.SendChatMessage(UIButton.current.name);
	}

	/// <summary>
	/// Runs after the bag material has loaded. The popup and achievement handlers are added here
	/// and removed in OnDestroy; they hide the bag while those overlays are open. The slot info
	/// popup opens only when four or fewer slots are filled and the opponent won.
	/// </summary>
	private IEnumerator ShowBagWithDelay(float duration)
	{
		yield return new WaitForSeconds(duration);

		_BagContainer.SetActive(true);

		UIBallDetailPopup.OnShowPopUp += HandleShowProfileUI;
		UIBallDetailPopup.OnClosePopUp += HandleCloseProfileUI;
		CGAchievementManager.pInstance.OnShowingAchievementsUi += HandleShowingAchievementsUi;

		if (UIBagSlotContainer._NumberOfFilledSlot <= 4 && mMatch.GetWinner() != null && mMatch.GetWinner().IsLocal == false)
		{
			ShowBagSlotPopup();
		}

	}

	private void HandleShowProfileUI()
	{
		_BagContainer.SetActive (false);
	}

	private void HandleCloseProfileUI()
	{
		_BagContainer.SetActive (true);
	}

	private void HandleShowingAchievementsUi(bool showing)
	{
		if (showing) 
		{
			HandleShowProfileUI ();
		} 
		else 
		{
			HandleCloseProfileUI ();
		}
	}

	/// <summary>
	/// Applies the loaded bag material to the bag and to every extra renderer. When four or more
	/// slots are filled, the bag is tinted grey (each channel 170/255) and the bag is revealed one
	/// second later.
	/// </summary>
	void OnMatLoad(ResourceEvent inEvent, string inUrl, System.Object inObj, System.Object inData)
	{
		if (inEvent == ResourceEvent.COMPLETE)
		{
			Material mat = inObj as Material;

			_Bag.material = mat;

			for (int i = 0; i < _BagOther.Length; i++)
			{
				_BagOther[i].material = mat;
			}

			if(UIBagSlotContainer._NumberOfFilledSlot >= 4)
			{
				_Bag.material.color = new Color (170.0f / 255.0f, 170.0f / 255.0f, 170.0f / 255.0f, 1.0f);
			}
		
			StartCoroutine (ShowBagWithDelay (1.0f));
		}
	}

	/// <summary>
	/// Blocks until GachaManager reports a new bag id, then looks it up in the catalog and records
	/// the loot event. The material path is built from the bag's image asset id: an asset id of
	/// "bag_a" loads "bag_a_Mat". The label shows the localized bag id.
	/// </summary>
	IEnumerator WaitForMatchCallbackToRecieve()
	{
		WebService.Gacha gacha = null;
		yield return new WaitUntil (() => !string.IsNullOrEmpty(GachaManager.pInstance._NewGacha));
		gacha = WebService.GSConfiguration.mCatalog.gacha [GachaManager.pInstance._NewGacha];

		CGMatchEvents.RecordMatchLootBagEvent (gacha._id);

		string matToLoad = "slotbagsmall/Gameplay_Bag_1_Mat";
		matToLoad = gacha.imageAssetId;
		matToLoad += "_Mat";

		ResourceManager.Load(matToLoad, OnMatLoad, ResourceManager.ResourceType.Object);
		_LblBagName.text = Localization.Get(gacha._id);
	}

	/// <summary>
	/// Decides which bag to show. While the explore tutorial is unfinished, the bag always counts
	/// as won. A won bag, or a free slot, hides the container. When the bag was won, it waits for
	/// the new bag and reveals it after its material loads. When all slots are full and the local
	/// player won, it loads the tutorial bag, blanks the name and shows the slot-full marker.
	/// OnMatLoad then reveals that bag too. Any other case just hides the container.
	/// </summary>
	private void ShowBag()
	{
		UIBagSlotContainer._HasNewBagFound = false;

		if(!Singleton<TutorialManager>.Instance.IsTutorialComplete("Tutorial_Explore"))
		{
			UIBagSlotContainer._HasWonGacha = true;
		}

		if (UIBagSlotContainer._HasWonGacha || UIBagSlotContainer._NumberOfFilledSlot < 4)
		{

			if (UIBagSlotContainer._HasWonGacha || !Singleton<TutorialManager>.Instance.IsTutorialComplete("Tutorial_Explore"))
			{
				_BagContainer.SetActive (false);
				StartCoroutine(WaitForMatchCallbackToRecieve());

			}
			else
			{
				_BagContainer.SetActive (false);
			}
		}

		else if(mMatch.GetWinner() != null && mMatch.GetWinner().IsLocal)
		{
			string matToLoad = "slotbagsmall/Tutorial_Bag_Mat";

			ResourceManager.Load(matToLoad, OnMatLoad, ResourceManager.ResourceType.Object);
			_LblBagName.text = string.Empty;
			_ContainerSlotFull.SetActive(true);
			_BagContainer.SetActive(false);
		}

		else 
		{
			_BagContainer.SetActive(false);
		}

	}

	/// <summary>
	/// The order of steps matters. Per-showing caches are cleared first, so Update and the opponent
	/// profile rebuild their data. The bag flow, the layout choice and the player slots all depend
	/// on mMatch, so without a bound match Show stops right after the base show and the chat button
	/// hook, and OnUiShownCallback is not fired. Show(false) skips the sound and ShowResults, but
	/// the avatars are still placed.
	/// </summary>
	public override void Show(bool animate = true)
	{
		base.Show(animate);

		playersInMatch = null;
		playerData = null;

		if(animate)
		{
            AudioGameplayController.pInstance.PlayWinLooseSound(pIsLocalPlayerWon);
		}

		if (GuiSingleton<UIEmojiPanel>.HasInstance())
		{
			EventDelegate.Set(_chatButton.onClick, GuiSingleton<UIEmojiPanel>.Instance.ShowPanel);
		}

		if(mMatch == null)
		{
			return;
		}

		// The gacha result is reported with the local win flag. On a tie it is reported as a loss
		// only while the explore tutorial is unfinished; otherwise a tie reports nothing.
		if (mMatch.GetWinner() != null)
		{
			GachaManager.pInstance.OnPvpResultEnd(mMatch.GetWinner().IsLocal);
		}
		else
		{
			if(!Singleton<TutorialManager>.Instance.IsTutorialComplete("Tutorial_Explore"))
			{
				GachaManager.pInstance.OnPvpResultEnd(false);
			}
		}

		if (UIBagSlotContainer._HasNewBagFound)
		{	
			ShowBag ();
		}
		else
		{
			StartCoroutine(WaitAndShowBag());
		}

		SetMedalParticleEffect();

		// Chat handlers are added on each Show and removed in Hide and OnDestroy. The opponent is
		// the first non-local player the PlayerManager lists.
		mLocalPlayer = PlayerManager.GetLocalPlayer<KOTournamentPlayer>();
		mLocalPlayer.OnChatMessageReceived += OnLocalPlayerSentChatMessage;

		mOpponentPlayer = PlayerManager.Players.Find (p => p.IsLocal == false) as KOTournamentPlayer;
		mOpponentPlayer.OnChatMessageReceived += OnOpponentSentChatMessage;

		// Matches with exactly two players use the two-player layout; any other count uses the
		// four-player layout.
		PostMatchPlayersInfo info = mMatch.pPlayersCountInMatch == 2 ? _2PlayersMatchInfo : _4PlayersMatchInfo;
		if (mCurrentPlayersInfo != info)
		{
			if (mCurrentPlayersInfo != null)
			{
				mCurrentPlayersInfo._ParentGO.SetActive(false);
			}

			info._ParentGO.SetActive(true);

			mCurrentPlayersInfo = info;
		}

		int totalMatches = UserData.pInstance.GetPlayersTotalMatches();

		bool isChallengeWorld = BullyFSM.pInstance.current.name == "KOTournament";
		bool isFtueDone = Singleton<TutorialManager>.Instance.IsTutorialComplete("Tutorial_Explore");
		// Rematch is offered only outside the KOTournament state and after the explore tutorial is
		// complete. Update then enables or disables the button every frame.
		mCurrentPlayersInfo._Rematch.gameObject.SetActive(!isChallengeWorld && isFtueDone);

		// Every slot starts hidden; ShowResults reactivates only the slots that have a player.
		foreach (UiPostMatchPlayerInfo playerInfo in mCurrentPlayersInfo._Players)
		{
			playerInfo._Parent.SetActive(false);
		}

		if (animate)
		{
			ShowResults();
		}

		PlacePlayersOnMarkers();

		OnUiShown(null);
	}

	/// <summary>
	/// Removes itself from OnDidShow, so it works as a one-shot panel event as well as through the
	/// direct call at the end of Show.
	/// </summary>
	void OnUiShown(GuiPanel panel)
	{
		OnDidShow -= OnUiShown;

		if (OnUiShownCallback != null)
		{
			OnUiShownCallback();
		}
	}

	IEnumerator WaitAndShowBag()
	{
		yield return new WaitUntil (() => UIBagSlotContainer._HasNewBagFound);
		ShowBag ();
	}

	/// <summary>
	/// Widens or narrows the medal particles' horizontal velocity to fit the screen shape. The
	/// particles on the loser's side are scaled. Example: on a 1080x1920 screen the ratio is
	/// 1.7777778 * 0.5625 = 1.0 (no change); on 1125x2436 it is about 0.82. A tie leaves both
	/// systems untouched.
	/// </summary>
	void SetMedalParticleEffect()
	{
		KOTournamentPlayer winner = mMatch.GetWinner() as KOTournamentPlayer;

		if (winner == null)
		{
			return;
		}

		float ratio = 1.7777778f * (Screen.width * 1.0f / Screen.height);
		if (winner.IsLocal)
		{
			ParticleSystem.VelocityOverLifetimeModule velocityModule = _OpponentMedalParticles.velocityOverLifetime;
			velocityModule.xMultiplier *= ratio;
		}
		else
		{
			ParticleSystem.VelocityOverLifetimeModule velocityModule = _PlayerMedalParticles.velocityOverLifetime;
			velocityModule.xMultiplier *= ratio;
		}
	}

	/// <summary>
	/// Only the local player's own messages restart the emoji panel's hide timer.
	/// </summary>
	void OnLocalPlayerSentChatMessage(string emojiId)
	{
		if (GuiSingleton<UiOneVsOnePostMatch>.HasInstance())
		{
			OnPlayerSentMessage(emojiId, true);
			SetupEmojiPanelHideStatus();
		}
	}

	void OnOpponentSentChatMessage(string emojiId)
	{
		if (GuiSingleton<UiOneVsOnePostMatch>.HasInstance())
		{
			OnPlayerSentMessage(emojiId, false);
		}
	}

	List<Player> playersInMatch;
	public override void Update()
	{
		base.Update();

		if (mCurrentPlayersInfo != null)
		{
			// The player list is cached on the first frame after each Show.
			if (playersInMatch == null)
				playersInMatch = PlayerManager.GetPlayersAs<Player>(); 

			if (playersInMatch != null)
			{
				// The rematch button is enabled only while connected and in a room, every cached
				// player is active and no rematch has been sent. Any one failing condition
				// disables it.
				bool check = CGMultiplayerManager.pIsConnected && CGMultiplayerManager.pIsInRoom;
				for (int i = 0; i < playersInMatch.Count; i++)
				{
					check &= !playersInMatch[i].IsInactive;
				}

				check &= !_SentRematch;
				if (mCurrentPlayersInfo._Rematch != null)
				{
					mCurrentPlayersInfo._Rematch.isEnabled = check;
				}
			}
		}
	}

	/// <summary>
	/// Same display rule as UiPostMatchPlayerInfo.OnPlayerSentMessage, but it drives the
	/// screen-level bubbles of the local player or the opponent, and it skips any bubble widget
	/// that is not assigned.
	/// </summary>
	public void OnPlayerSentMessage(string chatMsgKey, bool isLocal)
	{
		if (EmojiData.pInstance != null)
		{
			EmojiData.EmojiItem emojiItem = EmojiData.pInstance.GetEmojiData(chatMsgKey);
			if (emojiItem != null)
			{
				CGWidget msgWidget = isLocal ? _PlayerChatMessage : _OpponentChatMessage;
				CGWidget emojiWidget = isLocal ? _PlayerEmoji : _OpponentEmoji;

				if (emojiItem._Type == ChatType.Emoji)
				{
					if (msgWidget != null)
						msgWidget.gameObject.SetActive(false);
					if (emojiWidget != null)
					{
						emojiWidget.gameObject.SetActive(true);
						emojiWidget.PlayAnim("Show");
						emojiWidget._Sprite.spriteName = emojiItem._ID;
					}
				}
				else if (emojiItem._Type == ChatType.ChatText)
				{
					if (emojiWidget != null)
						emojiWidget.gameObject.SetActive(false);
					if (msgWidget != null)
					{
						msgWidget.gameObject.SetActive(true);
						msgWidget.PlayAnim("Show");
                        msgWidget.SetText(Localization.Get(emojiItem._ID));
					}
				}
			}
		}
	}

	/// <summary>
	/// Fills one slot per player in the match. The local player always goes to slot 0, and each
	/// opponent goes to the next slot, numbered from 1. Stats are then written through SetStats. In
	/// the two-player layout this happens per player with no rank. In the four-player layout it
	/// happens afterwards in descending score order, so stat row i belongs to the i-th best score
	/// rather than to slot i.
	/// </summary>
	void ShowResults()
	{
		mOpponentsInfoSet = 0;

		bool check = false;

		mPlayers = mMatch.GetPlayersInMatch<KOTournamentPlayer>();
		
		KOTournamentPlayer winner = mMatch.GetWinner() as KOTournamentPlayer;
		string[] ordinals = new string[] {"st", "nd", "rd", "th"};

		// Scores in descending order. A player's rank is the first index of their score plus one,
		// so tied scores share a rank. Example: scores 5, 3, 3, 1 give ranks 1, 2, 2, 4, and the
		// label shows "2" with "nd" for both tied players.
		List<int> scores = new List<int>();

		mPlayers.OrderByDescending(p => p.Score).ToList().ForEach((p)=>
			{
				scores.Add(p.Score);
			});

		foreach (KOTournamentPlayer player in mPlayers)
		{
			int idx = 0;
			bool iswinner = mMatch.GetWinner() == player;
			if (player.IsLocal == false)
			{
				idx = ++mOpponentsInfoSet;

				// Per-opponent record of the local player's results, kept only in the
				// ChallengeFriends state. The opponent winning adds a loss. Any other result, a
				// tie included, adds a win. The achievement increment runs when that record
				// reaches exactly three wins.
				if (BullyFSM.pInstance.current.name == "ChallengeFriends")
				{
					PWFStats stats = PWFStats.Load(player.UserID);

					if (iswinner)
					{
						stats.Losses++;
					}
					else
					{
						stats.Wins++;
					}

					if (stats.Wins == 3)
					{
						CGGooglePlayAchievementManager.Instance.IncrementAchievement(16, 1);
					}

					stats.Save(player.UserID);
				}
					
				if (pPlayCelebAnim)
				{
					// A challenger runs when it won or the match tied, and shows the defeated pose
					// when someone else won.
					Singleton<ChallengerMannequin>.Instance.SetPositionModeOfChallenger(player.UserID, winner == null || winner == player ? PositionMode.RUN : PositionMode.DEFEATED);
				}

			}

			mCurrentPlayersInfo._Players[idx]._Parent.SetActive(true);
			// Only the first word of the name is shown: "Red Fox" becomes "Red". The local
			// player's name comes from UserData, not from the match.
			mCurrentPlayersInfo._Players[idx]._Name.text = player.IsLocal == true ? UserData.pPlayer.displayName.Split(' ')[0] : player.Name.Split(' ')[0];

			if(mCurrentPlayersInfo._Players[idx]._Rank != null && mCurrentPlayersInfo._Players[idx]._Ordinal != null)
			{
				int rank = scores.FindIndex(p => player.Score == p) + 1;
				mCurrentPlayersInfo._Players[idx]._Rank.text = rank.ToString();
				mCurrentPlayersInfo._Players[idx]._Ordinal.text = ordinals[rank - 1];
				// The rank badge is hidden for first place.
				mCurrentPlayersInfo._Players[idx]._Rank.transform.parent.gameObject.SetActive(rank > 1);
			}

			if (mCurrentPlayersInfo._Players[idx].flag != null)
			{
				mCurrentPlayersInfo._Players[idx].flag.SetFlagTexture(player.CountryID);
			}

			// Bots, the local player and guest opponents get their avatar texture directly. A
			// registered opponent gets only its UserID on the profile-picture component, and OnWon
			// and OnLose later match players by that UserID.
			if (player.IsBot)
				mCurrentPlayersInfo._Players[idx]._ProfilePic.SetTexture(player.pAvatarPicture);

			if (player.IsLocal == true)
			{
				mCurrentPlayersInfo._Players[idx]._ProfilePic.SetTexture(player.pAvatarPicture);
			}
			else
			{
				if (!player.IsBot)
				{
					if (Utilities.IsGuestUser(player.UserID))
					{
						mCurrentPlayersInfo._Players[idx]._ProfilePic.SetTexture(player.pAvatarPicture);
					}
					else
					{
						mCurrentPlayersInfo._Players[idx]._ProfilePic.UserID = player.UserID;
					}
				}

			}

			mCurrentPlayersInfo._Players[idx]._WinnerEffects.SetActive(iswinner);

			if (mCurrentPlayersInfo == _2PlayersMatchInfo)
			{
				if (player.IsLocal)
				{
					SetStats(mCurrentPlayersInfo._Players[0], (KOTournamentPlayer)player);
				}
				else
				{
					SetStats(mCurrentPlayersInfo._Players[1], (KOTournamentPlayer)player);
				}
			}

			if (mCurrentPlayersInfo._Players[idx]._BuddyCode != null)
			{
				mCurrentPlayersInfo._Players[idx]._BuddyCode.text = player.BuddyCode;
				// The add-friend area is hidden when the player is already a friend; the buddy
				// code text is still set.
				if (FriendManager.IsFriendByBuddyCode(player.BuddyCode))
				{
					mCurrentPlayersInfo._Players[idx]._BuddyCode.transform.parent.gameObject.SetActive(false);
				}
			}

			check |= player.IsBot;

			// Opponents whose app status is Background or later get the opponent-left bubble in
			// their slot.
			if (!player.IsLocal && (player as KOTournamentPlayer).pAppStatus >= Player.AppStatus.Background)
			{
				mCurrentPlayersInfo._Players[idx].OnPlayerLeft();
			}
		}

		if (mCurrentPlayersInfo == _4PlayersMatchInfo)
		{
			List<KOTournamentPlayer> players = mMatch.GetPlayersInMatch<KOTournamentPlayer>();
			players.Sort((KOTournamentPlayer a, KOTournamentPlayer b) =>
				{
					return b.Score.CompareTo(a.Score);
				});

			for (int i = 0; i < players.Count; i++)
			{
				int rank = scores.FindIndex(p => players[i].Score == p) + 1;
				SetStats(mCurrentPlayersInfo._Players[i], players[i], rank);
			}
		}

        if (pPlayCelebAnim)
        {
            Singleton<PlayerModelAligner>.Instance.SetPositionMode(winner == null || winner.IsLocal ? PositionMode.RUN : PositionMode.DEFEATED);
        }

		if (mMatch.GetWinner() != null)
		{
			if (mMatch.GetWinner() == mPlayers[0])
				mPlayer1_count++;
			else
				mPlayer2_count++;
		}

		// The tie widget is shown only when there is no winner, and only then is the inherited
		// animator sent the "Tied" trigger.
		if (_TiedObject != null)
		{
			bool active = winner == null;
			_TiedObject.SetActive(active);

			if (active && _Animator != null)
			{
				_Animator.SetTrigger("Tied");
			}
		}
	}

	/// <summary>
	/// Fills one stats row: accuracy, goals, level, the rank label for the four-player layout (rank
	/// 0 skips it) and the medal count. Accuracy is goals over shots, truncated: 3 of 4 gives 75. A
	/// local player at exactly 100 earns the no-shots-missed achievement.
	/// </summary>
	void SetStats(UiPostMatchPlayerInfo playerInfo, KOTournamentPlayer tournamentPlayer, int rank = 0)
	{
		int accuracy = 0;
		float goalsScored = tournamentPlayer.GoalsScored;
		if (goalsScored > 0)
		{
			accuracy = (int)((goalsScored / tournamentPlayer.TotalShots) * 100);
		}

		if (accuracy == 100 && tournamentPlayer.IsLocal)
		{
			CGAchievementManager.SetAchievement(AchievementType.NoShotsMissed, 1);
		}

		// The local player's row shows their first name instead of an ordinal and turns on the
		// highlight; opponents show "1st" to "4th".
		if (playerInfo._StatsRank != null && rank > 0)
		{
			if (tournamentPlayer.IsLocal)
			{
                playerInfo._StatsRank.text = UserData.pPlayer.displayName.Split(' ')[0];
                playerInfo._PlayerHighlight.SetActive(true);
			}
			else
			{
				if (rank == 1)
				{
					playerInfo._StatsRank.text = rank.ToString() + "st";
				}
				else if (rank == 2)
				{
					playerInfo._StatsRank.text = rank.ToString() + "nd";
				}
				else if (rank == 3)
				{
					playerInfo._StatsRank.text = rank.ToString() + "rd";
				}
				else if (rank == 4)
				{
					playerInfo._StatsRank.text = rank.ToString() + "th";
				}
			}
		}

		playerInfo._TotalGoals.text = tournamentPlayer.GoalsScored.ToString();
		if (playerInfo._Level != null)
		{
			playerInfo._Level.text = tournamentPlayer.Level.ToString();
		}
		
		// The medal count animates only when there is a winner and the catalog has medal values
		// for the current stage, looked up under stage index plus one. Otherwise the final count
		// is written at once.
		Player winner = mMatch.GetWinner();

        bool success = true;
		if (winner != null)
		{
			CountLabelAnimator.CountLabelData data = null;
            if (WebService.GSConfiguration.mCatalog != null && WebService.GSConfiguration.mCatalog.pvpMedals != null)
            {
                int stage = (int)StageManager.currentStage + 1;
                if (WebService.GSConfiguration.mCatalog.pvpMedals.ContainsKey(stage))
                {
                    int winMedal = WebService.GSConfiguration.mCatalog.pvpMedals[stage].victoryMedals;
					int loseMedal = WebService.GSConfiguration.mCatalog.pvpMedals[stage].loseMedals;

                    int newMedal = tournamentPlayer.CachedMedals;
					int oldMedal = tournamentPlayer.CachedMedals;

					// The cached value already holds the match's result, so the count ends on it and
					// starts from the value before the match (the data takes the end value first).
					// For a winner the victory medals are subtracted and the result is clamped at 0.
					// For a loser the lose medals are added. With cached 120 and victory 20, the
					// count runs from 100 to 120.
					if (winner == tournamentPlayer)
                    {
						newMedal = tournamentPlayer.CachedMedals - winMedal;
						newMedal = (newMedal >= 0) ? newMedal : 0;
					}
                    else
                    {
						newMedal = tournamentPlayer.CachedMedals + loseMedal;
					}
					
                    data = new CountLabelAnimator.CountLabelData(oldMedal, newMedal);
                    // The count runs for the particle duration plus 0.3 s. The label is then
                    // written 0.32 s after the particles start, just after the count ends, so it
                    // settles on the exact final value.
                    playerInfo._Medal.StartCountAnimation(data, _PlayerMedalParticles.main.duration + 0.3f);

					StartCoroutine(WaitAndSetMedals(_PlayerMedalParticles.main.duration + 0.32f, playerInfo, tournamentPlayer));
                }
                else
                {
                    success = false;
                }
            }
            else
            {
                success = false;
            }
		}
        else
        {
            success = false;
        }

        if(success == false)
        {
            SetMedalsForPlayer(playerInfo, tournamentPlayer);
        }
	}

	/// <summary>
	/// Writes the final medal label after the count animation has had time to finish.
	/// </summary>
	IEnumerator WaitAndSetMedals(float delay, UiPostMatchPlayerInfo playerInfo, KOTournamentPlayer tournamentPlayer)
	{
		yield return new WaitForSeconds(delay);

		SetMedalsForPlayer(playerInfo, tournamentPlayer);
	}

	/// <summary>
	/// Turns the count animator off before writing, so the animator does not overwrite the final
	/// text.
	/// </summary>
	void SetMedalsForPlayer(UiPostMatchPlayerInfo playerInfo, KOTournamentPlayer tournamentPlayer)
	{
		if (tournamentPlayer.IsLocal == true)
		{
			playerInfo._Medal.enabled = false;
			// The server's count comes with a turn-based match's result only; the real-time arenas
			// settle their medals in the medal system.
			playerInfo._Medal.countLabel.text = (mMatch.pGameMode == CGMatch.GameMode.TurnBased) ? UserData.pPlayer.medals.ToString() : MedalSystemManager.GetCurrentMedalCount().ToString();
		}
		else
		{
			playerInfo._Medal.enabled = false;
			// A negative cached medal value falls back to the opponent's current medal count.
			playerInfo._Medal.countLabel.text = (tournamentPlayer.CachedMedals >= 0) ? tournamentPlayer.CachedMedals.ToString() : tournamentPlayer.CurrentMedal.ToString();
		}
	}

	/// <summary>
	/// Fallback for the end of the group animation: after the delay it runs the bot
	/// rematch-or-leave setup once and fires the end callback. OnKittyGroupAnimEnd fires the same
	/// callback, so listeners can receive it from both places.
	/// </summary>
	IEnumerator WaitAndTriggerKittyEnd(float delay)
	{
		yield return new WaitForSeconds(delay);
        SetupBotPostmatchBehaviour();

        if (OnPostMatchKittyGroupAnimEnd != null)
			OnPostMatchKittyGroupAnimEnd();
    }

	/// <summary>
	/// Searches the slots whose winner effects are active and matches each slot to a player through
	/// the profile picture's UserID; the first match in a slot is kept.
	/// </summary>
	public void OnWon()
	{
		KOTournamentPlayer winner = null; 
		for (int i = 0 ; i < mCurrentPlayersInfo._Players.Length; i++)
		{
			if (mCurrentPlayersInfo._Players[i]._WinnerEffects.gameObject.activeInHierarchy)
			{
				for (int j = 0 ; j < mPlayers.Count; j ++)
				{
					if (mCurrentPlayersInfo._Players[i]._ProfilePic.UserID == mPlayers[j].UserID)
					{
						winner = mPlayers[j];
						break;
					}
				}
			}
		}

	}

	/// <summary>
	/// Mirror of OnWon, searching the slots whose winner effects are inactive.
	/// </summary>
	public void OnLose()
	{
		KOTournamentPlayer loser = null;
		for (int i = 0 ; i < mCurrentPlayersInfo._Players.Length; i++)
		{
			if (!mCurrentPlayersInfo._Players[i]._WinnerEffects.gameObject.activeInHierarchy)
			{
				for(int j = 0 ; j < mPlayers.Count; j ++)
				{
					if (mCurrentPlayersInfo._Players[i]._ProfilePic.UserID == mPlayers[j].UserID)
					{
						loser = mPlayers[j];
						break;
					}
				}
			}
		}
	}

	public void PlaySFXOnPlayerWin()
	{
		AudioController.PlaySFX("Crowd_Cheer_3", false, "SFX");
	}

	/// <summary>
	/// Shares a localized message that contains the name in the last opponent slot. The
	/// share-victory achievement is granted as soon as the share is started.
	/// </summary>
	public void OnClickFBShare()
	{
		string opponentName = mCurrentPlayersInfo._Players[mOpponentsInfoSet]._Name.text;
		string message = string.Format(Localization.Get("fb_share"), opponentName);
		NativeShare.CGSendAppInvite("Share:", message);
		CGAchievementManager.SetAchievement(AchievementType.ShareVictory, 1);
	}

	public void SetRematchButtonState(bool state)
	{
		if (mCurrentPlayersInfo._Rematch != null)
		{
			mCurrentPlayersInfo._Rematch.isEnabled = state;
		}
	}

	/// <summary>
	/// One-shot share result handler that removes itself from OnShare after granting the
	/// achievement on success.
	/// </summary>
	void HandleFBShare(bool success)
	{
		if (success)
		{
			CGAchievementManager.SetAchievement(AchievementType.ShareVictory, 1);
		}
		
		FacebookManager.Instance.OnShare -= HandleFBShare;

	}

	void OnResetInfo()
	{
		mPlayer1_count = mPlayer2_count = 0;
	}


	/// <summary>
	/// With Unity's default SetParent keeping world transforms, resetting the local scale to one
	/// under the state panels gives cameraSetup the state panels' world scale. Returning it to its
	/// old parent keeps that world scale.
	/// </summary>
	void UpdateCameraSetupScaleFor_9_19()
	{
		CGDebug.Assert(cameraSetup != null, "cameraSetup reference is missing in UiMainMenu");

		Transform PA = cameraSetup.parent;

		cameraSetup.SetParent(Singleton<GuiManager>.Instance._StatePanels);
		cameraSetup.localScale = Vector3.one;
		cameraSetup.SetParent(PA);
	}

	/// <summary>
	/// Poses the local avatar on slot 0's marker and each opponent on the next slot's marker. The
	/// marker comes from the first matching screen shape: 3:4, then the IsIPhoneX case, then 9:16.
	/// On a tie both sides use lose markers. Afterwards the winner's side is moved 0.3 forward
	/// along z; a tie moves neither side.
	/// </summary>
	void PlacePlayersOnMarkers()
	{
        // Place local player
        Singleton<Mannequin>.Instance._BallRenderer.enabled = false;
        if (Singleton<Mannequin>.Instance.gameObject.activeInHierarchy == false)
        {
            Singleton<Mannequin>.Instance.gameObject.SetActive(true);
        }

        if(MobileUtilities.IsScreen3_4())
        {
			if (mMatch.GetWinner() != null && mMatch.GetWinner().IsLocal)
            {
				CGDebug.Assert(mCurrentPlayersInfo._Players[0]._Marker3_4 != null, "Player win marker 3:4 reference in UiOneVsOnePOstMatch is missing");

                Singleton<Mannequin>.Instance.player.transform.position = mCurrentPlayersInfo._Players[0]._Marker3_4.position;
                Singleton<Mannequin>.Instance.player.transform.rotation = mCurrentPlayersInfo._Players[0]._Marker3_4.rotation;
            }
            else
            {
                CGDebug.Assert(mCurrentPlayersInfo._Players[0]._LoseMarker3_4 != null, "Player lose marker 3:4 reference in UiOneVsOnePOstMatch is missing");

                Singleton<Mannequin>.Instance.player.transform.position = mCurrentPlayersInfo._Players[0]._LoseMarker3_4.position;
                Singleton<Mannequin>.Instance.player.transform.rotation = mCurrentPlayersInfo._Players[0]._LoseMarker3_4.rotation;
            }
        }
        else if (MobileUtilities.IsIPhoneX())
        {
            UpdateCameraSetupScaleFor_9_19();

            if (mMatch.GetWinner() != null && mMatch.GetWinner().IsLocal)
            {
				CGDebug.Assert(mCurrentPlayersInfo._Players[0]._Marker9_19 != null, "Player win marker 9:19 reference in UiOneVsOnePOstMatch is missing");

                Singleton<Mannequin>.Instance.player.transform.position = mCurrentPlayersInfo._Players[0]._Marker9_19.position;
                Singleton<Mannequin>.Instance.player.transform.rotation = mCurrentPlayersInfo._Players[0]._Marker9_19.rotation;
            }
            else
            {
                CGDebug.Assert(mCurrentPlayersInfo._Players[0]._LoseMarker9_19 != null, "Player lose marker 9:19 reference in UiOneVsOnePOstMatch is missing");

                Singleton<Mannequin>.Instance.player.transform.position = mCurrentPlayersInfo._Players[0]._LoseMarker9_19.position;
                Singleton<Mannequin>.Instance.player.transform.rotation = mCurrentPlayersInfo._Players[0]._LoseMarker9_19.rotation;
            }
        }
        else
        {
			if (mMatch.GetWinner() != null && mMatch.GetWinner().IsLocal)
            {
				CGDebug.Assert(mCurrentPlayersInfo._Players[0]._Marker9_16 != null, "Player win marker 9:16 reference in UiOneVsOnePOstMatch is missing");
				Singleton<Mannequin>.Instance.player.transform.position = mCurrentPlayersInfo._Players[0]._Marker9_16.position;
                Singleton<Mannequin>.Instance.player.transform.rotation = mCurrentPlayersInfo._Players[0]._Marker9_16.rotation;
            }
            else
            {
				CGDebug.Assert(mCurrentPlayersInfo._Players[0]._LoseMarker9_16 != null, "Player lose marker 9:16 reference in UiOneVsOnePOstMatch is missing");

				Singleton<Mannequin>.Instance.player.transform.position = mCurrentPlayersInfo._Players[0]._LoseMarker9_16.position;
                Singleton<Mannequin>.Instance.player.transform.rotation = mCurrentPlayersInfo._Players[0]._LoseMarker9_16.rotation;
            }
        }

        // Place opponents
		List<KOTournamentPlayer> participants = mMatch.GetPlayersInMatch<KOTournamentPlayer>();

		// Opponent slot index, counted from 1 so that it lines up with the slots ShowResults
		// filled.
		int cnt = 0;

		for (int i = 0; i < participants.Count; i++)
		{
			if (participants[i].IsLocal == false)
			{
				cnt++;

				PrototypeChallenger challenger = Singleton<ChallengerMannequin>.Instance.GetChallenger(participants[i].UserID);
				if (challenger.gameObject.activeInHierarchy == false)
				{
					challenger.gameObject.SetActive(true);
				}

				challenger.ballRenderer.enabled = false;
				challenger.ShowBlobShadow(false);

				if (MobileUtilities.IsScreen3_4())
				{
					// Opponents stand on their lose marker when the match tied or the local player
					// won.
					if (mMatch.GetWinner() == null || mMatch.GetWinner().IsLocal == true)
					{
						CGDebug.Assert(mCurrentPlayersInfo._Players[cnt]._LoseMarker3_4 != null, "Challenger " + cnt + " lose marker 3:4 reference in UiOneVsOnePOstMatch is missing");

						Singleton<ChallengerMannequin>.Instance.PlaceChallengerOnMarker(mCurrentPlayersInfo._Players[cnt]._LoseMarker3_4, participants[i].UserID, participants[i].CustomisedAvatarData._Gender);
					}
					else
					{
						CGDebug.Assert(mCurrentPlayersInfo._Players[cnt]._Marker3_4 != null, "Challenger " + cnt + " win marker 3:4 reference in UiOneVsOnePOstMatch is missing");

						Singleton<ChallengerMannequin>.Instance.PlaceChallengerOnMarker(mCurrentPlayersInfo._Players[cnt]._Marker3_4, participants[i].UserID, participants[i].CustomisedAvatarData._Gender);
					}
				}
				else if (MobileUtilities.IsIPhoneX())
				{
					if (mMatch.GetWinner() == null || mMatch.GetWinner().IsLocal == true)
					{
						CGDebug.Assert(mCurrentPlayersInfo._Players[cnt]._LoseMarker9_19 != null, "Challenger " + cnt + " lose marker 9:19 reference in UiOneVsOnePOstMatch is missing");
						Singleton<ChallengerMannequin>.Instance.PlaceChallengerOnMarker(mCurrentPlayersInfo._Players[cnt]._LoseMarker9_19, participants[i].UserID, participants[i].CustomisedAvatarData._Gender);
					}
					else
					{
						CGDebug.Assert(mCurrentPlayersInfo._Players[cnt]._Marker9_19 != null, "Challenger " + cnt + " win marker 9:19 reference in UiOneVsOnePOstMatch is missing");
						Singleton<ChallengerMannequin>.Instance.PlaceChallengerOnMarker(mCurrentPlayersInfo._Players[cnt]._Marker9_19, participants[i].UserID, participants[i].CustomisedAvatarData._Gender);
					}
				}
				else
				{
					if (mMatch.GetWinner() == null || mMatch.GetWinner().IsLocal == true)
					{
						CGDebug.Assert(mCurrentPlayersInfo._Players[cnt]._LoseMarker9_16 != null, "Challenger " + cnt + " lose marker 9:16 reference in UiOneVsOnePOstMatch is missing");

						Singleton<ChallengerMannequin>.Instance.PlaceChallengerOnMarker(mCurrentPlayersInfo._Players[cnt]._LoseMarker9_16, participants[i].UserID, participants[i].CustomisedAvatarData._Gender);
					}
					else
					{
						CGDebug.Assert(mCurrentPlayersInfo._Players[cnt]._Marker9_16 != null, "Challenger " + cnt + " win marker 9:16 reference in UiOneVsOnePOstMatch is missing");

						Singleton<ChallengerMannequin>.Instance.PlaceChallengerOnMarker(mCurrentPlayersInfo._Players[cnt]._Marker9_16, participants[i].UserID, participants[i].CustomisedAvatarData._Gender);
					}
				}
			}
		}

		if (mMatch.GetWinner() != null)
		{
			if (mMatch.GetWinner().IsLocal == true)
			{
				Singleton<ChallengerMannequin>.Instance.transform.position += new Vector3(0, 0, 0.3f);
			}
			else
			{
				Singleton<Mannequin>.Instance.player.transform.position += new Vector3(0, 0, 0.3f);
			}
		}
	}

	public void OnRematchRequested()
	{
		if (OnRematchButtonClicked != null)
		{
			OnRematchButtonClicked();
		}
	}

	/// <summary>
	/// OnBackPanelHidden is attached before hiding, so leaving the room and the next-screen routing
	/// happen only after the hide has finished.
	/// </summary>
	public void OnBackButtonClicked()
	{
		OnDidHide += OnBackPanelHidden;
		HidePostmatch();
        SetBotImageUnloadKey();
        OnResetInfo();

		GuiSingleton<UiMainMenu>.Instance.ShowScreenType(UiMainMenu.MainScreenType.MAINMENU, StoreType.NONE);

		if (!GuiSingleton<UiBottomBar>.Instance.isActiveAndEnabled)
		{
			GuiSingleton<UiBottomBar>.Instance.Show();
		}
	}

	/// <summary>
	/// Has no effect until the group animation has ended. The chat toggle fills or resets the emoji
	/// list, and a closed stats panel is opened.
	/// </summary>
	public void OnTabChange()
	{
		if (mCurrentPlayersInfo != null && mIsKittyAnimDone)
		{
			if (mCurrentPlayersInfo._Chat.value)
			{
				mCurrentPlayersInfo._Emoji.PopulateEmojis();
			}
			else
			{
				mCurrentPlayersInfo._Emoji.Reset();
			}

			if (!mIsStatsOpened)
			{
				ToggleEmojiStatsTable();
			}
		}
	}

	public void ToggleEmojiStatsTable()
	{
		if (mCurrentPlayersInfo != null && mIsKittyAnimDone)
		{
			mCurrentPlayersInfo._StatsParent.Play(mIsStatsOpened ? "Minimize" : "Maximise");
			mIsStatsOpened = !mIsStatsOpened;
		}
	}

	/// <summary>
	/// Runs once after the back-button hide. It resets the challengers and leaves the multiplayer
	/// room, then picks the next screen. The ChallengeFriends state returns to the
	/// play-with-friends UI, real-time modes go to stage selection, and turn-based matches return
	/// to the main menu state.
	/// </summary>
	private void OnBackPanelHidden(GuiPanel obj)
	{
		OnDidHide -= OnBackPanelHidden;
		Singleton<ChallengerMannequin>.Instance.ResetChallengers();
		CGMultiplayerManager.LeaveRoom();

		if (OnBackButtonClickedCallback != null)
		{
			OnBackButtonClickedCallback();
		}

		if (BullyFSM.pInstance.current.name == "ChallengeFriends")
		{
			UiPlayWithFriends.ShowUI("World");
		}
		else if (mMatch.pGameMode != CGMatch.GameMode.TurnBased)
		{
			UiStageSelection.ShowStageSelection("OneVsOne");
		}
		else
		{
			GuiSingleton<UiMainMenu>.Instance.Show();
			GuiSingleton<UiMainMenu>.Instance._MainMenu.gameObject.SetActive(true);
			BullyFSM.pInstance.ChangeState("MainMenu");
		}
	}

    /// <summary>
    /// Asks every bot opponent in the bound match to request a rematch or leave. The flag makes
    /// this run once per showing, however many of the two end-of-animation paths reach it.
    /// </summary>
    private void SetupBotPostmatchBehaviour()
    {
        if (mPostMatchBotSetupDone)
            return;

        if (mMatch != null)
        {
            List<KOTournamentPlayer> participants = mMatch.GetPlayersInMatch<KOTournamentPlayer>();
            if (participants != null && participants.Count > 0)
            {
                participants.RemoveAll(p => p.IsLocal == true);
                if (participants.Count > 0)
                {
                    participants.ForEach(p =>
                        {
                            if (p != null && p.IsBot)
                            {
                                (p as KOTournamentBotPlayer).RequestRematchOrLeaveRoom();
                            }
                        });
                }
                
            }
        }
        mPostMatchBotSetupDone = true;
    }

	/// <summary>
	/// Shows the loading cursor while the buddy request is in flight; OnBuddyRequestSentGS hides it
	/// whatever the result.
	/// </summary>
	public void OnClickAddAsFriend(UILabel buddycode)
	{
		if (null != buddycode)
		{
            UiLoadingCursor.Show(true);
			BRADADEX.WebService.GSBuddySystem.AddBuddy(buddycode.text.ToString(), OnBuddyRequestSentGS);
		}

	}

	void OnBuddyRequestSentGS(bool success)
	{
		if(success)
		{
			ShowMessage("friend_request_sent");

			UiLoadingCursor.Show(false);
		}
		else
		{
            UiLoadingCursor.Show(false);
		}

	}
    void ShowMessage(string key)
	{
		Singleton<GuiManager>.Instance.popupPanel.ShowPanel(Localization.Get(key), false);
	}

	/// <summary>
	/// Challengers are reset and the panel hidden before the new-match callback runs, so a listener
	/// starts from a cleared screen.
	/// </summary>
	public void OnNewMatchClicked()
	{
        AudioGameplayController.pInstance.OnMatchWinLose();
        Singleton<ChallengerMannequin>.Instance.ResetChallengers();
		Hide();
		OnResetInfo();
        SetBotImageUnloadKey();
        if (OnNewMatchButtonClicked != null)
		{
			OnNewMatchButtonClicked();
		}
	}

	/// <summary>
	/// Unity's overloaded null check catches a destroyed panel that still receives this call.
	/// Disabling the component stops Update, which would otherwise re-enable the rematch button on
	/// the next frame.
	/// </summary>
	public void OnOtherPlayerExitingRoom(KOTournamentPlayer playerExited)
	{

		if (this == null || gameObject == null)
		{
			return;
		}

		enabled = false;

        if (mCurrentPlayersInfo != null && mCurrentPlayersInfo._Rematch != null)
        {
        	mCurrentPlayersInfo._Rematch.isEnabled = false;
        }
			
		if ((playerExited.IsLocal == false) && _OpponentLeftMessage != null)
		{
			_OpponentLeftMessage.SetActive(true);

		}
    }


    void SetBotImageUnloadKey()
    {
        SHBasicsTutorialFlowManager.SetBotImageUnloadKey();
    }

    /// <summary>
    /// A rematch invitation popup that is still open is closed without animation before the panel
    /// hides. The bag gets its "Out" trigger only when it is visible. Chat handlers are removed so
    /// messages from a finished match no longer reach the screen.
    /// </summary>
    public override void Hide(bool animate = true)
    {
		if (Singleton<GuiManager>.Instance.popupPanel.gameObject.activeInHierarchy &&
			Singleton<GuiManager>.Instance.popupPanel.isShown && (Singleton<GuiManager>.Instance.popupPanel._SubState == "RematchInvitaion") )
		{
			Singleton<GuiManager>.Instance.popupPanel.HidePanel(false);
		}

        base.Hide(animate);

        AudioGameplayController.pInstance.OnMatchWinLose();

		if (_BagContainer.activeSelf)
		{
			_BagAnimator.SetTrigger ("Out");
		}

        UnSubscribePlayerMessageSentEvents();

		if (animate && mCurrentPlayersInfo != null && mCurrentPlayersInfo._StatsParent != null && mIsStatsOpened)
		{
			mCurrentPlayersInfo._StatsParent.Play("Minimize");
		}
    }

    /// <summary>
    /// After the hide has finished, the local avatar is parked at a fixed far position and each
    /// challenger is placed with a null marker. The bag info popup is also closed.
    /// </summary>
    protected override void OnHidden()
    {
        base.OnHidden();

        if (mMatch != null)
        {
			List<KOTournamentPlayer> players = mMatch.GetPlayersInMatch<KOTournamentPlayer>();
			int cnt = 0;
			for (int i = 0 ; i < players.Count; i++)
			{
				if (players[i].IsLocal == true)
				{
					Singleton<Mannequin>.Instance.player.transform.position = new Vector3 (100, 100, 1000);
				}
				else
				{
					cnt ++;
					Singleton<ChallengerMannequin>.Instance.PlaceChallengerOnMarker (null, players[i].UserID, players[i].CustomisedAvatarData._Gender);
				}
			}
        }

        
		if (bagInfoPopup != null)
		{
			bagInfoPopup.gameObject.SetActive(false);
		}

    }

    /// <summary>
    /// Clearing the gacha id makes the next bag wait in WaitForMatchCallbackToRecieve block until a
    /// new id arrives. Removes every static and player event handler this panel added.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        GachaManager.pInstance._NewGacha = string.Empty;

        UnSubscribePlayerMessageSentEvents();

		UIBallDetailPopup.OnShowPopUp -= HandleShowProfileUI;
		UIBallDetailPopup.OnClosePopUp -= HandleCloseProfileUI;
		CGAchievementManager.pInstance.OnShowingAchievementsUi -= HandleShowingAchievementsUi;

		UiProfile.HideUi(true);
    }

    void UnSubscribePlayerMessageSentEvents()
    {
        if (mLocalPlayer != null)
        {
            mLocalPlayer.OnChatMessageReceived -= OnLocalPlayerSentChatMessage;
        }

        if (mOpponentPlayer != null)
        {
            mOpponentPlayer.OnChatMessageReceived -= OnOpponentSentChatMessage;
        }
    }

	PlayerData playerData = null;

	public void OnClickLocalPlayerPic()
	{
		UIPlayerProfile.Show();
	}

	/// <summary>
	/// Works only after the vs-bot tutorial is complete. The profile data is built on the first
	/// click after each Show and reused until the screen is shown again.
	/// </summary>
	public void OnClickOpponentPlayerPic()
	{
        if (mOpponentPlayer == null)
            return;

        if (Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialvsBot"))
        {
            // The profile data is built on the first click after each Show and reused until the
            // screen is shown again.
            if (playerData == null)
            {
                playerData = new PlayerData();

                playerData.SetDisplayName(mOpponentPlayer.Name);

                // Folds this match into the opponent's lifetime totals: one more match, one more
                // win only if the opponent won, and shots counted as lifetime shots plus this
                // match's goals and misses. Example: 40 lifetime shots with 3 goals and 2 misses
                // shows 45. Medals earned take the larger of the total and the cached value.
                playerData.totalMedalsEarned = mOpponentPlayer.TotalMedalsEarned > mOpponentPlayer.CachedMedals ? mOpponentPlayer.TotalMedalsEarned : mOpponentPlayer.CachedMedals;
                playerData.totalMatches = mOpponentPlayer.TotalMatches + 1; //lost/won
                playerData.totalMatchesWon = mMatch != null && mMatch.GetWinner() != null && mMatch.GetWinner().IsLocal == false ? mOpponentPlayer.TotalMatchesWon + 1 : mOpponentPlayer.TotalMatchesWon;
                playerData.maxTierReached = mOpponentPlayer.MaxTier;
                playerData.totalGoals = mOpponentPlayer.TotalLifeTimeGoals + mOpponentPlayer.GoalsScored;
                playerData.totalShots = mOpponentPlayer.TotalLifeTimeShots + mOpponentPlayer.GoalsScored + mOpponentPlayer.Misses; //goalsscored + misses
                playerData.totalGoalsBlocked = mOpponentPlayer.TotalGoalsBlocked + mOpponentPlayer.GoalsBlocked;
                playerData.totalBallsUnlocked = mOpponentPlayer.TotalBallsUnlocked;
                playerData.SetCountryCode(mOpponentPlayer.CountryID);
                playerData.SetArenaTier(mOpponentPlayer.CurrentTier, false);
                playerData.medals = mOpponentPlayer.CurrentMedal;
                playerData.level = mOpponentPlayer.Level;
                playerData.publicData = new Dictionary<string, object>();


                // A bot's favourite ball is picked at random from its kick settings. Because the
                // data is cached, the pick stays the same for repeated clicks within one showing.
                if (mOpponentPlayer.IsBot)
                {
                    KOTournamentBotPlayer botPlayer = mOpponentPlayer as KOTournamentBotPlayer;

                    //Adding favorite ball value.
                    int botBallKickIdx = UnityEngine.Random.Range(0, botPlayer.pBotKickStatus.Length);
                    string favoriteBall = botPlayer.pBotKickStatus[botBallKickIdx].ballToUse;
                    playerData.publicData.Add("FAVORITE_BALL", favoriteBall);

                    //Adding favorite ball level
                    playerData.publicData.Add("favoriteBallLevel", botPlayer.pBotKickStatus[botBallKickIdx].ballLevel);


                    playerData.loadout = new string[1];
                    playerData.loadout[0] = favoriteBall;

                }
                else
                {
                    playerData.loadout = new string[1];
                    playerData.loadout[0] = mOpponentPlayer.pNewEquippedBallID;

					// A player with no favourite ball shows the currently equipped ball instead.
					string favoriteBall = string.IsNullOrEmpty(mOpponentPlayer.FavoriteBall) ? playerData.loadout[0] : mOpponentPlayer.FavoriteBall;
                    playerData.publicData.Add("FAVORITE_BALL", favoriteBall);
                    playerData.publicData.Add("favoriteBallLevel", mOpponentPlayer.FavoriteBallLevel);
                }
            }

            UIPlayerProfile.Show(playerData, mOpponentPlayer.pAvatarPicture);
        }
	}

    /// <summary>
    /// Marks the group animation done, which unlocks the tab and stats toggles. During the vs-bot
    /// tutorial, a tie or local win stores 1 under the "PMSAFB" key and goes back the normal way. A
    /// loss stores -1, tears the match down and returns straight to the main menu. Outside the
    /// tutorial it runs the one-time bot setup. The two-player layout then opens its stats panel
    /// through OnTabChange.
    /// </summary>
    public void OnKittyGroupAnimEnd()
    {
        mIsKittyAnimDone = true;
		if (OnPostMatchKittyGroupAnimEnd != null)
		{
			OnPostMatchKittyGroupAnimEnd();
		}

        if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialvsBot"))
        {
            if (mMatch != null)
            {
                if (mMatch.GetWinner() == null || mMatch.GetWinner().IsLocal == true)
                {
					UserData.AddData("PMSAFB", 1);
                    UserData.Save();

                    OnBackButtonClicked();
                }
                else
                {
                    Data.Persistent.MarkTutorialComplete("TutorialIntroduceLockerRoom", false);
					UserData.AddData("PMSAFB", -1);
					UserData.Save();

					Hide();

					// The tutorial bot scenario bundle is unloaded and its scenarios cleared only
					// when the tutorial flow allows it.
					if (SHBasicsTutorialFlowManager.CanUnloadFTUEBotScenarios())
					{
						ResourceManager.Unload("ftuebotscenarios", true, true);
						SHBasicsTutorialFlowManager.ClearScenarios();
					}

                    OnResetInfo();

					Singleton<ChallengerMannequin>.Instance.ResetChallengers();


                    GuiSingleton<UiBottomBar>.Instance.Show();
					GuiSingleton<UiTopBar>.Instance.Show();

					CGMultiplayerManager.LeaveRoom();

					GuiSingleton<UiMainMenu>.Instance.Show();
					GuiSingleton<UiMainMenu>.Instance._MainMenu.gameObject.SetActive(true);
					BullyFSM.pInstance.ChangeState("MainMenu");
                }
            }
        }
        else
        {
            SetupBotPostmatchBehaviour();
        }

		if (mCurrentPlayersInfo == _2PlayersMatchInfo)
		{
			OnTabChange();
		}
    }

    public void PlayCashSFX()
    {
    }

    public void StopCashSFX()
    {
    }

    public void OnEmojiIconClicked(string emojiId)
    {
        if (mLocalPlayer != null)
        {
            mLocalPlayer.SendChatMessage(emojiId);
        }
    }

    public void OnChatMessageClicked(string messageId)
    {
        if (mLocalPlayer != null)
        {
            mLocalPlayer.SendChatMessage(messageId);
        }
    }

    /// <summary>
    /// Picks the first matching info text, in order. A loss with three or fewer total losses gets
    /// the complimentary bag text. Next come a bag ready to open, then a visible slot-full marker,
    /// then more than one filled slot. Anything else gets the check-slots text. Without an assigned
    /// popup it does nothing.
    /// </summary>
    public void ShowBagSlotPopup()
	{
		if(bagInfoPopup == null)
		{
			return;
		}

		if(mMatch.GetWinner() != null && mMatch.GetWinner().IsLocal == false && UserData.pPlayer.totalMatches - UserData.pPlayer.totalMatchesWon <= 3)
		{
			bagInfoPopup._Label.text = Localization.Get("info_ComplimentaryBag");
		}
		else if(GachaManager.pInstance.pGachaContentList.Find(e => e.bagSlotState == BagSlotState.ReadyToOpen) != null)
		{
			bagInfoPopup._Label.text = Localization.Get("info_bag_waiting");
		}
		else if(_ContainerSlotFull.gameObject.activeInHierarchy)
		{
			bagInfoPopup._Label.text = Localization.Get("info_bag_slot_full");
		}
		else if(UIBagSlotContainer._NumberOfFilledSlot > 1)
		{
			bagInfoPopup._Label.text = Localization.Get("info_bag_needs_unlocking");
		}
		else
		{
			bagInfoPopup._Label.text = Localization.Get("info_check_bag_slots");
		}

		bagInfoPopup.gameObject.SetActive(true);
	}

	/// <summary>
	/// Restarts the hide timer on every local message, so the emoji panel closes
	/// _EmojiPanelHideDelay seconds (5 by default) after the last one rather than after the first.
	/// </summary>
	void SetupEmojiPanelHideStatus()
	{
		if (!GuiSingleton<UIEmojiPanel>.HasInstance())
			return;

		if (mEmojiPanelHideCoroutine != null)
		{
			this.StopCoroutine(mEmojiPanelHideCoroutine);
		}
		mEmojiPanelHideCoroutine = this.StartCoroutine(WaitAndHideEmojiPanel());
	}

	private IEnumerator WaitAndHideEmojiPanel()
	{
		WaitForSeconds wait = new WaitForSeconds(_EmojiPanelHideDelay);
		yield return wait;

		GuiSingleton<UIEmojiPanel>.Instance.HidePanel();
	}
}
