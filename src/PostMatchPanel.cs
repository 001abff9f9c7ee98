/*
 * Runs the results screen after a completed match. When the panel is shown for a stage match, it
 * takes the current match's info, ball flags and stored high score from StageManager. UpdateUI
 * then sets the labels and buttons, pays and lists the currency rewards, offers a bag reward and
 * starts the score count. Button clicks are raised as the panel's events or become BullyFSM state
 * changes: the close button goes to "Career Map", and a reward click or the end of the locker room
 * tutorial goes to "Locker Room". The double-reward flow shows a rewarded video, and its collect
 * step credits the listed amounts a second time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using SelneRa;
using SelneRa.SoccerHeroes.Gameplay.Bag;
using SelneRa.SoccerHeroes.UI.Bag;

public class PostMatchPanel : GuiPanel
{	
	/// <summary>
	/// The bool argument is countLabelAnimator.pHasFinished at click time, so a listener can tell
	/// whether the score count-up was still running. OnReplayPressed passes the same flag.
	/// </summary>
	public event Action<bool> OnNextMatchPressed;
	public event Action OnStageCompletePressed;
	public event Action OnCelebrationPressed;
	public event Action<bool> OnReplayPressed;
	public event Action OnReplayBlitzPressed;
	public event Action OnHomePressed;
	
	public event Action OnFacebookPressed;
	public event Action OnTwitterPressed;
	
	/// <summary>
	/// This static event is raised at the start of every UpdateUI with the current match type, so
	/// subscribers hear about each result screen without holding the panel instance.
	/// </summary>
	public static event Action<MatchData.Type> OnPostMatchSuccess;
	
	public GameObject		careerPanel;
	
	public UIButton						nextMatchButton;
	public UIButton						replayButton;
	public UIButton						celebrationButton;
	public UIButton						_CloseButton;
	public CGWidget 					_DoubleReward;
	
	public int[] 				mBallRange;
	public string				_BallForeGround = string.Empty;
	public List<bool>			mCompleted = new List<bool>();
	public string 				_BallPopSFXName = "Skin Change";
	
	public SinglePlayerLogic	_SinglePlayerLogic;
	
	/// <summary>
	/// These are localization keys for _RewardPopUpText, chosen in UpdateCareerRewardsUI by whether
	/// the match's last old ball flag is set.
	/// </summary>
	string		    _ScoreMoreToGetRewardsText = "scoreMore";
    string		    _MaxScoreAchievedText = "maximun_rewards_achieved";

	public CGWidget  		_RewardPopUpText;
	
	public GameObject		completionBall;
	public GameObject		accuracyBall;
	public GameObject		scoreBall;
	
	public FBFriendListPanel				_FriendListPanel;
	
	public ItemListPanel			rewardsList;
	public UILabel					goalsLabel;
	public UILabel					completeLabel;
	public UILabel                  _LevelLabel;
	public CountLabelAnimator		countLabelAnimator;
	public UILabel					highScoreLabel;
	
	public UnityEngine.Object _BagWidget;
	
	/// <summary>
	/// After the count-up, this is compared with the new score to decide on the "new_high_score"
	/// label. OnShown sets it for stage matches, and OnEnable reloads it from _oldMatchInfo.
	/// </summary>
	uint 							mHighScore;
	/// <summary>
	/// Holds the current match's MatchInfo from the last stage show. It stays null when
	/// currentMatch is past the end of the array, and a null value always counts as a new high
	/// score.
	/// </summary>
	MatchInfo						_oldMatchInfo;
	/// <summary>
	/// These are per-ball bytes from StageManager.newMatchBalls. UpdateCareerRewardsUI treats the
	/// value 1 as a ball earned.
	/// </summary>
	byte[] 							_matchBalls;
	
	/// <summary>
	/// Used only in blitz: the score must be strictly above 600 to show "greatPlay", so 600 shows
	/// nothing and 601 shows it.
	/// </summary>
	const int ACHIVERMENT_SCORE = 600;
	
	public float					_AnimDuration = 3;
	
	public string		_LevelCompleteText = "LEVEL WON";

    public Transform _FriendListAnchor;

    public UIGrid       _Grid;
    public UITable      _ItemListTable;
    public UITable      _UiTable;
	
	EventFriendsLBPanel mEventFriendsListPanel;
	
	UIPanel 					panel;
	public bool					pIsLBLoaded;
	
	protected override void Awake ()
	{
		base.Awake ();
		// This panel is cached so its alpha can hide the whole screen until the leaderboard is
		// ready.
		panel = GetComponent<UIPanel>();
	}

	void Start()
	{
		// Each button forwards to an event checked for null, so a click with no subscriber does
		// nothing. Each of the three ball objects starts its own tutorial.
		UIEventListener.Get(nextMatchButton.gameObject).onClickBegin += (go)=> { if(OnNextMatchPressed != null) OnNextMatchPressed(countLabelAnimator.pHasFinished); };
		UIEventListener.Get(celebrationButton.gameObject).onClick += (go)=> { if(OnCelebrationPressed != null) OnCelebrationPressed(); };
		UIEventListener.Get(replayButton.gameObject).onClick += (go)=> { if(OnReplayPressed != null) OnReplayPressed(countLabelAnimator.pHasFinished); };
		UIEventListener.Get(_CloseButton.gameObject).onClickBegin += HandleCloseButtonClicked;
		UIEventListener.Get(completionBall).onClick += (go) => { StartMatchBallTutorial("TutorialMatchBallClickCompletion"); };
		UIEventListener.Get(accuracyBall).onClick += (go) => { StartMatchBallTutorial("TutorialMatchBallClickAccuracy"); };
		UIEventListener.Get(scoreBall).onClick += (go) => { StartMatchBallTutorial("TutorialMatchBallClickScore"); };
		// A reward-slot click and the end of the locker room tutorial both lead to
		// HandleOnRewardClicked.
		ItemListSlot.OnRewardClicked += HandleOnRewardClicked;
		Singleton<TutorialManager>.Instance.OnTutorialFinsihed += HandleOnTutorialFinsihed;

		
		if (_FriendListPanel != null)
		{
			_FriendListPanel.OnLBItemsLoaded += HandleOnLBItemsLoaded;
		}
	}
	
	void OnFailure()
	{		
	}
	
	void OnSuccess(GameSparks.Core.GSData obj)
	{
	}
	
	/// <summary>
	/// Makes the panel visible and hides the header text. It runs when the friend list reports its
	/// items and also directly from OnShown, so the screen appears even before the leaderboard has
	/// loaded.
	/// </summary>
	void HandleOnLBItemsLoaded ()
	{
		pIsLBLoaded = true;
		if(panel != null)
			panel.alpha = 1;
		HeaderTextManager.HideUi();
	}
	
	void OnEnable()
	{
		// The screen is hidden only when a friend list exists to wait for. Without one, it stays
		// visible from the start.
		if(panel != null && _FriendListPanel != null)
			panel.alpha = 0;
		// On re-enable, the high score comes from the MatchInfo kept from the previous show. A
		// stage OnShown then overwrites it with StageManager's value.
		if(_oldMatchInfo!=null)
			mHighScore = _oldMatchInfo.highScore;
	}

	void HandleOnTutorialFinsihed (Tutorial obj)
	{
		// Of all tutorials, only the one named "TutorialLockerRoom" moves the player on to the
		// locker room.
		if (obj.name == "TutorialLockerRoom")
		{
			HandleOnRewardClicked();
		}
	}

	void HandleOnRewardClicked ()
	{	
		// Destroy the current stage to do garbage collection before entering the locker room
		_SinglePlayerLogic.DestroyStage();
				
		// Transition into the Locker Room
		if(GuiManager.Instance != null)
		{
			GuiManager.ShowTransitionPanel("loading", UiTransitionPanel.TextPriority.Overridable);
			// The FSM change waits _TransitionDeay seconds after the transition panel is
			// requested. Without a GuiManager, the same coroutine runs with a delay of 0.
			StartCoroutine(HandleOnTweenInComplete(GuiManager.Instance._TransitionDeay));
		}
        else
        {
            StartCoroutine(HandleOnTweenInComplete(0));
        }
	}

    IEnumerator HandleOnTweenInComplete(float inDelay)
	{
        yield return new WaitForSeconds(inDelay);
		if (BullyFSM.pInstance != null) BullyFSM.pInstance.ChangeState("Locker Room");
	}

	protected override void OnShown()
	{
		base.OnShown();
		
		RenbevikAdManager.ShowInterstitials(AdsPlacementType.LevelCompleted, 1);
		
		if(StageManager.CurrentMatchType == MatchData.Type.Stage)
		{
			// These values are snapshotted only for stage matches. For other match types,
			// _matchBalls, _oldMatchInfo and mHighScore keep what an earlier show left in them.
			MatchInfo[] matches = StageManager.Instance.currentStageMatchInfo;
			
			MatchInfo lastInfo = null;
			// Guards the index: with 5 entries and currentMatch 5, lastInfo stays null.
			if(matches.Length > StageManager.currentMatch)
				lastInfo = matches[StageManager.currentMatch];
			
			_matchBalls = StageManager.Instance.newMatchBalls;
			_oldMatchInfo = lastInfo;
			mHighScore = StageManager.Instance.GetMatchHighScore(StageManager.currentMatch);
		}
		
		mCompleted.Clear();
		// UpdateUI runs before HandleOnLBItemsLoaded, so labels and buttons are set before the
		// alpha goes back to 1.
		UpdateUI();
		HandleOnLBItemsLoaded();
		// In both branches the leaderboard is shown when a friend list exists. The cheat flag is
		// cleared only here.
		if (LevelConsole._UsedLevelCompleteCheat)
		{
			LevelConsole._UsedLevelCompleteCheat = false;
			if(_FriendListPanel != null) _FriendListPanel.ShowLB();
		}
		else if(_FriendListPanel != null) 
			_FriendListPanel.ShowLB();
		
	}
	
	void OnScorePosted(WebServiceEvent inEvent, string inData, object inUserData)
	{
		// The leaderboard is shown after a score post either completes or fails, so an error does
		// not leave it hidden.
		if (inEvent == WebServiceEvent.COMPLETE || inEvent == WebServiceEvent.ERROR)
		{
			if(_FriendListPanel != null)
			 	_FriendListPanel.ShowLB();
		}
	}
	
	void OnScorePostedToGlobal(WebServiceEvent inEvent, string inData, object inUserData)
	{
		if(inEvent == WebServiceEvent.PROGRESS)
		{
			return;
		}
	}
	
    /// <summary>
    /// Acts only for the close button itself. If a next match exists in this stage and is unlocked,
    /// it flags the career map to move the player and skip the pre-level UI. For example, index 3
    /// of 10 with level 4 unlocked sets the flags, and index 9 of 10 does not. It then destroys the
    /// stage and switches to "Career Map".
    /// </summary>
    void HandleCloseButtonClicked(GameObject inObj)
    {
        if (inObj == _CloseButton.gameObject)
        {   
            StageManager.pCurrentRound = 0;
            _RewardPopUpText.gameObject.SetActive(false);
			
			int numMatches = StageManager.GetMatchesTillStage((int)StageManager.currentStage);
			int matchIndex = StageManager.currentMatch;
			if(matchIndex < numMatches-1 && CareerMap.IsLevelUnlocked(matchIndex+1))
			{
				CareerMap.pMovePlayer = true;
				CareerMapPanel.pMovePlayer = true;
				CareerMapPanel.pShowPreLevelUI = false;
			}
			
            if (_SinglePlayerLogic != null)
            {
                _SinglePlayerLogic.DestroyStage();
            }

            if (BullyFSM.pInstance != null)
            {
                BullyFSM.pInstance.ChangeState("Career Map");
            }
        }
    }

	void HandleShowBagReward()
	{		
		int currMatchIndex = StageManager.currentMatch;
		
		// Uses currentMatch + 1, the one-based level number, while the bagAwarded lookup below
		// indexes currentMatch.
		string currentSagaBagName = BagManager.GetSagaBagFor(currMatchIndex + 1);
		if (currentSagaBagName != null)
		{
			// Reads the bag flag of the current level.
			if (StageManager.Instance.currentStageMatchInfo[currMatchIndex].bagAwarded == false)
			{
				// The widget is placed under _ItemListTable, which UpdateUI repositions right
				// after this call.
				CGWidget bagWidget = Utilities.Instantiate<CGWidget>(_BagWidget, "Bag Reward", _ItemListTable.transform);
				bagWidget.gameObject.SetActive(true);
				bagWidget._Texture.mainTexture = UIBagController.GetBagTextureFor(currentSagaBagName);
			}
		}
	}

	public void UpdateUI()
	{
		if(OnPostMatchSuccess != null) OnPostMatchSuccess(StageManager.CurrentMatchType);

		// Blitz only retitles the screen and hides the career panel. Button setup, currency
		// rewards and bags are skipped, and only the score display runs.
		if(StageManager.CurrentMatchType == MatchData.Type.Blitz)
		{
			completeLabel.text = Localization.Get("matchComplete");
			if(careerPanel!=null)
				careerPanel.SetActive(false);
		}
		else
		{

            _CloseButton.gameObject.SetActive(true);
            if (_LevelLabel != null)
            {
                // Shows the one-based level in two digits: currentMatch 4 gives "05".
                _LevelLabel.text = (StageManager.currentMatch + 1).ToString("00");
            }

			completeLabel.text = Localization.Get(_LevelCompleteText);
			if(careerPanel!=null)
				careerPanel.SetActive(true);

			int totalMatches = QuestManager.Instance.GetTotalQuestMatches();
			int matchIndex = StageManager.currentMatch;

			// There are three cases. A further quest match exists; or this is the last match and
			// its first old ball flag is false; or it is the last match with that flag set. Only
			// the first case can show the next button and hides celebration. The second leaves
			// celebration as it was.
			if(matchIndex < totalMatches-1)
			{
				nextMatchButton.gameObject.SetActive(true);
				replayButton.gameObject.SetActive(true);
				celebrationButton.gameObject.SetActive(false);

				// Every 25th level gets "next_city": matchIndex 24 (level 25) gives 25 % 25 == 0.
				if((matchIndex + 1)%25 == 0)
					nextMatchButton.GetComponentInChildren<UILabel>().text = Localization.Get("next_city");
				else
					nextMatchButton.GetComponentInChildren<UILabel>().text = Localization.Get("next");

				int nextMatch = matchIndex +1;
				if(_CloseButton != null)
				{
					_CloseButton.isEnabled = true;
				}
				if(nextMatchButton != null)
				{
					// The next button shown above is hidden again when the next level is still
					// locked.
					if(nextMatch > 0 && CareerMap.IsLevelUnlocked(nextMatch))
					{
						nextMatchButton.gameObject.SetActive(true);
					}
					else
					{
						nextMatchButton.gameObject.SetActive(false);						
					}
				}
			}
			else if(StageManager.Instance.oldMatchBalls[0] == false)
			{
				nextMatchButton.gameObject.SetActive(false);
				replayButton.gameObject.SetActive(true);

                if (_CloseButton != null)
                {
                    _CloseButton.isEnabled = true;
                }
			}
			else
			{
                nextMatchButton.gameObject.SetActive(false);
				replayButton.gameObject.SetActive(true);
				celebrationButton.gameObject.SetActive(false);

                if (_CloseButton != null)
                {
                    _CloseButton.isEnabled = true;
                }
			}
			
			HandleShowBagReward();
			
		    _UiTable.DelayedReposition();
            _Grid.DelayedReposition();
			// Reports this match's goal count to the quest system. Blitz matches never reach this
			// line.
			QuestManager.Instance.QuestEventTotalGoals(StageManager.matchStateData.goals);
			
			UpdateCareerRewardsUI ();
						
		}
		
		UpdateScoreUI();
	}
	
	void UpdateScoreUI()
	{
		highScoreLabel.alpha = 0;
	
		int score = StageManager.matchStateData.matchScoreRecord.Score;
			
		QuestManager.Instance.QuestEventTotalScore(score);
		
		// The count-up uses _AnimDuration seconds and the "0000" format. The high-score label
		// stays at alpha 0 until the callback decides whether to show it.
		CountLabelAnimator.CountLabelData data = new CountLabelAnimator.CountLabelData(score, 0, "0000");
		countLabelAnimator.StartCountAnimation(data, _AnimDuration, ()=>
		                                       {
			if(StageManager.CurrentMatchType == MatchData.Type.Blitz)
			{
				if (score > ACHIVERMENT_SCORE)
				{
					UITweener[] tweenArr = highScoreLabel.GetComponents<UITweener>();
					highScoreLabel.text = Localization.Get("greatPlay");
					highScoreLabel.alpha = 1;
					GuiManager.PlayTweenArray(tweenArr);
				}
			}
			else
			{
				// The test is equality with the stored value. For example, stored 1200 with score
				// 1200 shows "new_high_score", while stored 1500 with score 1200 does not.
				if(_oldMatchInfo == null || (_oldMatchInfo != null && mHighScore == score))
				{
					UITweener[] tweenArr = highScoreLabel.GetComponents<UITweener>();
					highScoreLabel.text = Localization.Get("new_high_score");
					highScoreLabel.alpha = 1; 
					GuiManager.PlayTweenArray(tweenArr);
				}
			}
		});
		
	}
	
	void UpdateCareerRewardsUI()
	{
		// A fresh list object is built on each call, so a list handed to mDoubleRewardsData
		// earlier is no longer shared afterwards.
		newRewards = new List<ItemListData>();
		
		CareerMapPanel.pAwardedCash = false;
		CareerMapPanel.pAwardedCoins = false;
		CareerMapPanel.pAwardedClothes = false;
				
		bool[] matchCompleted = StageManager.Instance.oldMatchBalls;
		// Quest data is looked up by the one-based level number.
		BRADADEX.WebService.CampaignLevel level = QuestManager.Instance.GetXMLQuestData(StageManager.currentMatch + 1);
		// Currency rewards are listed and paid only while the match's first old ball flag is
		// false. Each hardCurrency entry becomes CASH, and every other currency becomes CROWNS.
		if (level != null && level.rewards != null && level.rewards.currencies != null && matchCompleted != null && !matchCompleted[0])
		{
			foreach (KeyValuePair<BRADADEX.WebService.Currencies, int> currency in level.rewards.currencies)
			{
				bool cash = currency.Key == BRADADEX.WebService.Currencies.hardCurrency;
				newRewards.Add(new ItemListData(cash ? ItemListType.CASH : ItemListType.CROWNS, currency.Value));
				// Flags are ORed, so a single cash entry anywhere in the list sets pAwardedCash.
				CareerMapPanel.pAwardedCash |= cash;
				CareerMapPanel.pAwardedCoins |= !cash;
				// "Post Match" is reached twice for one match: its rewards are paid once.
				if (mRewardsPaidFor == StageManager.matchStateData.matchScoreRecord)
					continue;
				if (cash)
					UserData.pInstance.AddHardCurrency(currency.Value);
				else
					UserData.pInstance.AddSoftCurrency(currency.Value);
			}
			// Recorded after the loop. A later call with a score record that compares equal (==)
			// still lists the rewards but credits nothing.
			mRewardsPaidFor = StageManager.matchStateData.matchScoreRecord;
		}
		if (_matchBalls != null)
		{
			// Worked case: balls {1,1,0}, old flags {true,false,false}. At i=0, flag and ball are
			// set but the last flag is false, so "scoreMore" shows. At i=1, ball 1 hides the text.
			// At i=2, nothing happens, so the text ends hidden. The last flag is always read at
			// index _matchBalls.Length-1.
			for (int i = 0; i < _matchBalls.Length; ++i)
			{
				if (matchCompleted == null) continue;
				if (matchCompleted.Length > i)
				{
					if(_matchBalls[0] == 0 || (matchCompleted[i] == true && _matchBalls[i] == 1))
					{
						if(matchCompleted[_matchBalls.Length-1] == false)
						{
							_RewardPopUpText.SetText(Localization.Get(_ScoreMoreToGetRewardsText), true);
						    _RewardPopUpText.gameObject.SetActive(true);
							continue;
						}
					}
					if(matchCompleted[_matchBalls.Length-1] == true)
					{
						_RewardPopUpText.SetText(Localization.Get(_MaxScoreAchievedText), true);
						_RewardPopUpText.gameObject.SetActive(true);
						break;
					}
					if(_matchBalls[i] == 1)
					{
						 _RewardPopUpText.gameObject.SetActive(false);
					}
				}
			}
		}
		
		// The list is hidden when no currency was earned, but its data is still replaced, with an
		// empty list in that case.
		rewardsList.gameObject.SetActive(newRewards.Count > 0);
		rewardsList.SetDataList(newRewards);
		
		int matchIndex = StageManager.currentMatch;
		
		// check for bag reward
		string currSagaBagName = BagManager.GetSagaBagFor (matchIndex + 1);
		// The double-reward button appears only if the ad limit isn't reached, the level has no
		// saga bag, and at least one currency reward exists. Otherwise it is hidden and disabled.
		bool showVideoAd = !RenbevikAdManager.HasReachedAdLimit(VideoRewardTypes.DoubleReward, "cashadwatchedtime", "cashadwatchedcount");
		bool showCashReward = showVideoAd && (string.IsNullOrEmpty(currSagaBagName) && newRewards.Count > 0);
		
		_DoubleReward.gameObject.SetActive(showCashReward);
		_DoubleReward.SetDisabled(!showCashReward, true);
	}

	void StartMatchBallTutorial (string tutorialIdString)
	{
		// A ball tap is ignored while any tutorial is running.
		if (Singleton<TutorialManager>.Instance.IsTutorialActive) return;

		Singleton<TutorialManager>.Instance.StartTutorial(tutorialIdString);
	}
	
	List<ItemListData>	newRewards = new List<ItemListData>();
	List<ItemListData>  mDoubleRewardsData = new List<ItemListData>();
	/// <summary>
	/// The score record whose currencies were already credited, as checked in
	/// UpdateCareerRewardsUI.
	/// </summary>
	MatchScoreRecord	mRewardsPaidFor;

	protected override void OnHidden ()
	{
		base.OnHidden ();
		if(mEventFriendsListPanel != null) Destroy(mEventFriendsListPanel.gameObject);
	}

	void HandleOnEquipmentRewardDisplayed (ItemListSlot itemListSlot)
	{
		// From the fifth level on (currentMatch >= 4), while the locker room tutorial is
		// incomplete, the next, replay and close buttons are all hidden.
		if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialLockerRoom") && StageManager.currentMatch >= 4)
		{
			nextMatchButton.gameObject.SetActive(false);
			replayButton.gameObject.SetActive(false);
			_CloseButton.gameObject.SetActive(false);
		}
	}
   	
	/// <summary>
	/// Plays the named Anim3D clip, "pop" by default. Nothing happens if the object or its Anim3D
	/// is missing.
	/// </summary>
	void PlayAnimation(GameObject inObj, string inAnimName = "pop")
	{
        	if (inObj != null)
        	{
            	Anim3D anim = inObj.GetComponent<Anim3D>();
           	 	if (anim != null)
            	{
                	anim.Play(inAnimName);
            	}
        	}
    	}
	
	protected override void OnAnimOutComplete()
	{
		base.OnAnimOutComplete();
	}

	public void OnDoubleReward()
	{
		// Assigns the same list object as newRewards, not a copy, until the next
		// UpdateCareerRewardsUI makes a new one.
		mDoubleRewardsData	=  newRewards;
		
		RenbevikAdManager.ShowRewardAds(VideoRewardTypes.DoubleReward, OnDoubleRewardAdCallback, "PostMatch-Win");
	}

	void OnDoubleRewardAdCallback(object inSender, AdState inState)
	{
		// Only AdCloseFinish opens the reward popup. Every other ad state is ignored.
		if(inState == AdState.AdCloseFinish)
		{
			ShowRewards();
		}
	}

	void ShowRewards()
	{
		VideoAdRewardPopup.VideoAdRewards[] rewardPopupData = new VideoAdRewardPopup.VideoAdRewards[mDoubleRewardsData.Count];
		
		for(int i=0;i<mDoubleRewardsData.Count;i++)
		{
			rewardPopupData[i] = new VideoAdRewardPopup.VideoAdRewards();
			rewardPopupData[i]._RewardAmout = mDoubleRewardsData[i].quantity;
			// CASH maps to VideoRewardTypes.Cash, and every other item type maps to Reward.
			rewardPopupData[i]._RewardType = mDoubleRewardsData[i].itemType == ItemListType.CASH ? VideoRewardTypes.Cash : VideoRewardTypes.Reward;
		}
		
		GuiManager.Instance._VideoRewardPopupPanel.ShowRewardPopup(rewardPopupData, Localization.Get(CGAdManager.pVideoRewardsText), OnCollectRewards);
	}

	void OnCollectRewards()
	{
		// Credits each amount again. For example, 50 crowns and 5 cash add 50 soft and 5 hard
		// currency. It then empties the list and disables the double-reward button.
		for(int i=0;i<mDoubleRewardsData.Count;i++)
		{
			int quantity = mDoubleRewardsData[i].quantity;
			VideoRewardTypes rewardType = mDoubleRewardsData[i].itemType == ItemListType.CASH ? VideoRewardTypes.Cash : VideoRewardTypes.Reward;

			if(rewardType == VideoRewardTypes.Reward)
				UserData.pInstance.AddSoftCurrency(quantity);
			else if(rewardType == VideoRewardTypes.Cash)
				UserData.pInstance.AddHardCurrency(quantity);
		}
		mDoubleRewardsData.Clear();
		_DoubleReward.SetDisabled(true,true);
	}
}
