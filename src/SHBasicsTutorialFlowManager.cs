/*
 * Runs the first-time basics tutorial match and supplies bot data for the matches that follow.
 * InitiateBasicsTutorials loads a cut-scene camera prefab, and its callback subscribes to match
 * and tutorial events, loads arena settings and the bot scenario bundle, and initializes the
 * tutorial match. The stage-loaded event opens avatar selection, whose hide callback plays the
 * cut-scene and then starts the welcome tutorial. After that, scenario, goal and tutorial-window
 * events step the player through the swipe, curl and goal scenarios. Finishing the vs-bot tutorial
 * tears all of this down and switches to PvP. The static helpers return bot names, textures and
 * scenarios, and store the last chosen bot index under _UnloadBotImagesKey.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelneRa;
using SelneRa.SoccerHeroes.Gameplay.Avatar;
using SelneRa.Networking;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class SHBasicsTutorialFlowManager : Singleton<SHBasicsTutorialFlowManager>
{
	/// <summary>
	/// Raised at the end of HandleOnStageDataReady, after the wait list has been marked ready; it
	/// is skipped when it has no subscribers.
	/// </summary>
	public static Action	OnTutorialStageLoaded;

	/// <summary>
	/// Stored as 1 in UserData when the vs-bot tutorial finishes.
	/// </summary>
	public const string	_RestartBasicsTutorialKey = "RestartBasicTutorials";
	/// <summary>
	/// Holds the last bot index that was picked or removed, with -1 read as none;
	/// SetBotImageUnloadKey stores 100 to mark the bot images as cleared.
	/// </summary>
	public const string _UnloadBotImagesKey = "UnloadBotImages";
	public const string _PlayerMatchStatusAgainstFirstBotKey = "PMSAFB";
	public const string _PlayedSecondBotMatchKey = "PlayedSecondBotMatch";
    public const string _SecondBotScoreRangeKey = "SecondBotScoreRange";

    /// <summary>
    /// Loaded by InitiateBasicsTutorials and unloaded again when the vs-bot tutorial finishes.
    /// </summary>
    private const string _CutScenePrefabPath	= "tutorialcamera/PfCamera_Tutorial";
	/// <summary>
	/// Each bot image path is this path plus "/Bot_" and a 1-based number, so list entry 0 loads
	/// ".../Bot_1".
	/// </summary>
	public const string _BotImagesPath			= "botimages/BotImages";
	/// <summary>
	/// Asset bundle whose ScenarioData assets fill mFTUEBotScenarios.
	/// </summary>
	public const string _FTUEBotScenariosPath	= "ftuebotscenarios";

	/// <summary>
	/// PrepareMatch passes this to StageManager, and it initializes MatchLogic only when this is
	/// not null.
	/// </summary>
	public MatchData			_BasicsTutorialData;
	public MatchLogic			_MatchLogic;
	public GameObject			_SwipeParticles;
	public GameObject			_CurlParticles;
	public GameObject			_SwipeFingerGesture;
	public GameObject			_CurlFingerGesture;
	public string				_RewardBagIdvsBot = "Rare";
	public Vector3				_SwipeParticlesOffset		= new Vector3(0.0f, 0.0f, 14.25f); // Offset from ball
	/// <summary>
	/// Both offsets are local to the ghost ball, because ShowSwipeParticles makes the particles a
	/// child of pPlayer.ghostBall.
	/// </summary>
	public Vector3				_CurlParticlesOffset			= new Vector3(0.0f, 0.0f, 14.25f);

	[System.Serializable]
	public class BotInfo
	{
		/// <summary>
		/// GetBotTextureFor matches on this name, and GetRandomBotName and GetNameForBot return it.
		/// </summary>
		public string	_BotName;

		Texture	mBotImage;
		/// <summary>
		/// Set by OnBotImageLoaded and stays null until that bot's load completes.
		/// </summary>
		public Texture	pBotImage
		{
			get { return mBotImage; }
			set { mBotImage = value;}
		}
	}

	/// <summary>
	/// The list shrinks when GetRandomBotTexture or OnBotImageLoaded removes an entry and when
	/// ClearBotImages empties it, so a stored index refers to positions as they were when it was
	/// saved.
	/// </summary>
	public List<BotInfo>	_BotInfo;
	/// <summary>
	/// HandleOnStageDataReady sets _IsReady on this.
	/// </summary>
	public SHTutorialWaitList		_TutWait;
	public int					_MinBotScoreRange			= 120;
	public int					_MaxBotScoreRange 			= 340;
	public int					_MinBotMedals				= 5;
	public int					_MaxBotMedals				= 10;
	public int					_MinBotKickRange			= 10;
	public int					_MaxBotKickRange			= 13;
	
	/// <summary>
	/// Filled by OnSettingLoadEvent. OnPlayerPickDone and GetFTUEMatchData read _Arena[0], so the
	/// settings load must have completed before either runs.
	/// </summary>
	CGMatchArenaSettings		mArena;

	/// <summary>
	/// The last scenario id seen by HandleOnScenarioStart. It stays empty until the first scenario
	/// starts, so that first start does no setup.
	/// </summary>
	string 						mCurrentScenario = string.Empty;
	/// <summary>
	/// Cut-scene state is set through the integer parameter "SetState": 0 when the stage is ready,
	/// -1 after the welcome tutorial and 1 when the match ends.
	/// </summary>
	Animator					mCutSceneAnimator = null;
	GameObject					mCutSceneCamParent = null;

	/// <summary>
	/// Starts empty and is replaced when the bundle loads; several static helpers check its count
	/// first.
	/// </summary>
	List<ScenarioData>			mFTUEBotScenarios = new List<ScenarioData>();

	/// <summary>
	/// Shorthand for the scenario player; each use goes through _MatchLogic.scenarioLogic.
	/// </summary>
	PrototypePlayer pPlayer	{get{return _MatchLogic.scenarioLogic.player;}}
	void Awake()
	{
		// Registers the instance so the static helpers can reach it through
		// Singleton<SHBasicsTutorialFlowManager>.Instance.
		RegisterSingleton(this);
	}

	/// <summary>
	/// Continues InitiateBasicsTutorials. Events are subscribed before PrepareMatch, so the
	/// stage-loaded handler is registered before the match is initialized. The camera stays hidden
	/// until the stage is ready.
	/// </summary>
	void OnCutSceneCameraLoaded(ResourceEvent inEvent, string inURL, System.Object inObject, System.Object inData)
	{
		if(inEvent == ResourceEvent.COMPLETE)
		{
			mCutSceneCamParent = Instantiate(inObject as GameObject);
			mCutSceneAnimator = mCutSceneCamParent.GetComponentInChildren<Animator>(true);
			mCutSceneCamParent.SetActive(false);
			
			SubscribeEvents();
			LoadSettings();
			PrepareMatch();
		}
	}

	/* Event Handaler */
	void HandleOnScenarioStart(string scenarioId, bool inClimaxShot)
	{
		// Acts only when the scenario changes from an earlier one, and only after the welcome
		// tutorial is complete and before the goals tutorial is complete.
		if(!string.IsNullOrEmpty(mCurrentScenario) && mCurrentScenario != scenarioId && Singleton<TutorialManager>.Instance.IsTutorialComplete(SHTutorialStaticString.TutorialWelcomeGuest) && !Singleton<TutorialManager>.Instance.IsTutorialComplete(SHTutorialStaticString.TutorialIntroduceGoals))
		{
			DoSetupForNextTutorial();

			// Only "Scenario_Goal1" is set up again, after 0.4 s; for other ids the player stays
			// parked by DoSetupForNextTutorial.
			if(!Singleton<TutorialManager>.Instance.IsTutorialComplete(SHTutorialStaticString.TutorialIntroduceGoals) && scenarioId == "Scenario_Goal1")
			{
				StartCoroutine(PrepareScenario(0.4f));
			}
		}
		// Recorded in every case, including the first call, which did nothing else.
		mCurrentScenario = scenarioId;
	}

	/// <summary>
	/// In the flick scenario the swipe finger and swipe particles are shown. In the curl scenario
	/// all finger gestures are hidden and ShowSwipeParticles(false) switches to the curl particles.
	/// Any other scenario gets only the swipe particles.
	/// </summary>
	void OnApproachAnimationComplete(PrototypePlayer inPlayer)
	{
		if(!string.IsNullOrEmpty(mCurrentScenario))
		{
			if(mCurrentScenario == SHTutorialStaticString.ScenarioFlick)
			{
				ShowFingerGestures(true);
			}

			ShowSwipeParticles(true);

			if(mCurrentScenario == SHTutorialStaticString.ScenarioCurl)
			{
				SetActiveFingerGesture(false);
				ShowSwipeParticles(false);
			}
		}		
	}

	/// <summary>
	/// The first goal marks both swipe and curl complete. A later goal marks only curl, and only if
	/// curl is still open.
	/// </summary>
	void HandleOnGoal(Rigidbody b)
	{
		if(!Singleton<TutorialManager>.Instance.IsTutorialComplete(SHTutorialStaticString.TutorialSwipe))
		{
			Data.Persistent.MarkTutorialComplete(SHTutorialStaticString.TutorialSwipe, false);
			Data.Persistent.MarkTutorialComplete(SHTutorialStaticString.TutorialCurl, false);
		}
		else if(!Singleton<TutorialManager>.Instance.IsTutorialComplete(SHTutorialStaticString.TutorialCurl))
		{
			Data.Persistent.MarkTutorialComplete(SHTutorialStaticString.TutorialCurl, false);
		}
	}

	void HandleOnMiss()
	{
	}

	/// <summary>
	/// When the finished scenario had a miss, StageManager's scenario counter is stepped back by
	/// one (2 becomes 1). A counter at or past the scenario count is left as it is.
	/// </summary>
	void HandleOnScenarioComplete(ScenarioLogic sl, bool inClimaxShot, bool inGoal)
	{
		int index = StageManager.matchStateData.currentScenario;

		if (sl.Misshappened && index < _BasicsTutorialData.scenarios.Count)
		{
			StageManager.matchStateData.currentScenario--;
		}
	}

	/// <summary>
	/// Delayed overload; the one-argument overload starts the tutorial at once.
	/// </summary>
	void StartTutorial(string tutorialId, float delay)
	{
		StartCoroutine(StartTutorialCoroutine(tutorialId, delay));
	}

	void StartTutorial(string tutorialId)
	{
		Singleton<TutorialManager>.Instance.StartTutorial(tutorialId, false, null, string.Empty, null);
	}

	IEnumerator StartTutorialCoroutine(string inTutorialName, float inDelay)
	{
		yield return new WaitForSeconds(inDelay);

		Singleton<TutorialManager>.Instance.StartTutorial(inTutorialName, false, null, string.Empty, null);
	}

	/// <summary>
	/// Callers pass delays of 0.1, 0.4 and 1.3 s before SetupScenario(true) runs.
	/// </summary>
	IEnumerator PrepareScenario(float inDelay)
	{
		yield return new WaitForSeconds(inDelay);

		_MatchLogic.scenarioLogic.SetupScenario(true);
	}

	/// <summary>
	/// Samples the kick clip once at its last frame, copies the animated ball root position into
	/// GhostBallPosition, then rewinds the clip to time 0.
	/// </summary>
	void SampleKickAnimation()
	{
		pPlayer.pAnimation[pPlayer.KickClip.name].weight = 1f;
		pPlayer.pAnimation[pPlayer.KickClip.name].normalizedTime = 1f;
		pPlayer.pAnimation[pPlayer.KickClip.name].enabled = true;
		
		pPlayer.pAnimation.Sample();
		pPlayer.pAnimation[pPlayer.KickClip.name].enabled = false;
		
		pPlayer.GhostBallPosition = pPlayer.animatedBallRoot.position;
		_MatchLogic.scenarioLogic.cam.SetState(FieldCameraController.State.PreKickLocked);
		_MatchLogic.scenarioLogic.cam.SetState(FieldCameraController.State.Invalid);
		
		pPlayer.pAnimation[pPlayer.KickClip.name].normalizedTime = 0f;
	}

	/// <summary>
	/// Sets up the scenario and samples the kick, then stops animation and coroutines and moves the
	/// player to (1000, 1000, 1000), far from its usual place, until the next scenario setup.
	/// </summary>
	void DoSetupForNextTutorial()
	{
		_MatchLogic.scenarioLogic.SetupScenario(false);
		SampleKickAnimation();
		
		pPlayer.pAnimation.Stop();
		pPlayer.StopAllCoroutines();
		pPlayer.transform.position = new Vector3(1000f, 1000f, 1000f);
	}

	/// <summary>
	/// Two tutorials are handled here. Finishing the welcome tutorial hands control from the
	/// cut-scene camera back to the field camera, and finishing the vs-bot tutorial tears the whole
	/// flow down.
	/// </summary>
	void HandleOnTutorialFinished(Tutorial inTutorial)
	{
		if(inTutorial.name == SHTutorialStaticString.TutorialWelcomeGuest)
		{
			_MatchLogic.scenarioLogic.cam.gameObject.SetActive(true);
			Singleton<PlayerModelAligner>.Instance.StopAllCoroutines();
			mCutSceneAnimator.SetInteger("SetState", -1);
			mCutSceneCamParent.gameObject.SetActive(false);

			DoSetupForNextTutorial();

			pPlayer._EnableBallApproach = false;

			// Quality changes are allowed from this point on.
			QualityManager._CanChangeQuality = true;
		}
		else if(inTutorial.name == SHTutorialStaticString.TutorialvsBot)
		{
			SetActiveSwipeParticles(false);
			SetActiveFingerGesture(false);
			// A non-null animator means the prefab was loaded, so only then is it unloaded.
			if(mCutSceneAnimator != null)
			{
				ResourceManager.Unload(_CutScenePrefabPath, false, true);
				ResourceManager.UnloadUnusedAssets();
			}
				
			if(mCutSceneCamParent != null)
			{
				Destroy(mCutSceneCamParent.gameObject);
			}

			// Handlers are removed before MatchLogic is deinitialized.
			UnSubscribeEvenst();		

			_MatchLogic.DeInitialize();
			
			StopAllCoroutines();

			StageManager.SetMode(StageManager.Mode.PvP);
			
			UserData.AddData( _RestartBasicsTutorialKey, 1 );
			// The flow continues in OnPlayerPickDone once the player picture update arrives.
			UserData.OnPlayerPicIsUpdated += OnPlayerPickDone;
			UserData.Save();

			// Logs a tutorial completion app event with the player ID and a success value of 1.
			var Tuts = new Dictionary<string, object>();
			Tuts["fb_content_id"] =  UserData.GetPlayerID();
			Tuts["fb_success"] =  1;
			FB.LogAppEvent("fb_mobile_tutorial_completion", null, Tuts);
		}
	}

	/// <summary>
	/// Unsubscribes itself first so it runs once. It then moves to the one-vs-one state, resets the
	/// tier to 0 and selects the first arena.
	/// </summary>
	void OnPlayerPickDone(Texture inTexture)
	{
		UserData.OnPlayerPicIsUpdated -= OnPlayerPickDone;

		BullyFSM.pInstance.ChangeState(StateNames.OneVsOne);
		KOTournamentManager.CurrentTier = 0;

		UiStageSelection.TriggerOnStageSelectionEvent(mArena._Arena[0]);
	}

	/* Events */
	void OnTutorialWindowAnimOut()
	{
		// In the flick scenario with swipe still open, the scenario is set up at 0.1 s and the
		// swipe tutorial starts at 0.15 s, so setup comes first.
		if(!Singleton<TutorialManager>.Instance.IsTutorialComplete(SHTutorialStaticString.TutorialSwipe) && mCurrentScenario == SHTutorialStaticString.ScenarioFlick)
		{
			StartCoroutine(PrepareScenario(0.1f));
			StartTutorial(SHTutorialStaticString.TutorialSwipe, 0.15f);
		}

		// Leaving the window after "Scenario_Goal3" starts the vs-bot tutorial after 0.2 s.
		if(mCurrentScenario == "Scenario_Goal3")
		{
			StartTutorial(SHTutorialStaticString.TutorialvsBot, 0.2f);
		}
	}

	void OnTutorialWindowAnimIn()
	{
		StartCoroutine(PrepareScenario(1.3f));
	}

	void HandleOnTutorialStarted(Tutorial inTutorial)
	{
	}

	void OnTutorialWindowAnimDone(Anim3D inAnim, string inName)
	{
		// Window animations are ignored until the welcome tutorial is complete.
		if(!Singleton<TutorialManager>.Instance.IsTutorialComplete(SHTutorialStaticString.TutorialWelcomeGuest))
		{
			return;
		}

		// The two checks are independent, so a name containing both "Show" and "Go" runs both
		// handlers, the "Show" one first.
		if(inName.Contains("Show"))
		{
			OnTutorialWindowAnimIn();
		}
		if(inName.Contains("Go"))
		{
			OnTutorialWindowAnimOut();
		}
	}

	void LoadSettings()
	{
		// Both loads below run asynchronously, and their results arrive in their callbacks.
		MultiplayerBotManager.pInstance.Init();

		ResourceManager.Load("onevsonedata/OneVsOne",
			OnSettingLoadEvent,
			ResourceManager.ResourceType.Object);

		ResourceManager.Load(_FTUEBotScenariosPath, OnFTUEBotScenariosLoaded, SelneRa.ResourceManager.ResourceType.AssetBundle);
	}

	void LoadBotImages()
	{
		// Passes each slot index as user data so the callback knows which entry to fill; with 3
		// entries it loads Bot_1 to Bot_3.
		for(int i=0;i<_BotInfo.Count;i++)
		{
			ResourceManager.Load(_BotImagesPath + "/Bot_" + (i+1),
			OnBotImageLoaded,
			ResourceManager.ResourceType.Object, 
			i);
		}
	}

	void OnBotImageLoaded(ResourceEvent inEvent, string inPath, System.Object inObject, System.Object inUserdata)
	{
		if(inEvent == ResourceEvent.COMPLETE)
		{
			int imageIndex = (int)inUserdata;

			if(_BotInfo != null)
			{
				_BotInfo[imageIndex].pBotImage = inObject as Texture;
			}

			// When the callback for the last slot arrives, the stored index is removed from the
			// list. The stored value 100 falls outside the range of any list of 100 or fewer
			// entries and removes nothing.
			if(imageIndex == (_BotInfo.Count - 1))
			{
				int removeIndex = UserData.GetInt(_UnloadBotImagesKey, -1);
				if(removeIndex >= 0 && removeIndex < _BotInfo.Count)
				{
					_BotInfo.RemoveAt(removeIndex);
				}
			}
		}
	}

	void OnSettingLoadEvent(ResourceEvent inEvent, string inPath, System.Object inObject, System.Object inUserdata)
	{
		if(inEvent == ResourceEvent.COMPLETE)
		{
			// The `as` cast leaves mArena null if the object is not CGMatchArenaSettings.
			mArena = inObject as CGMatchArenaSettings;
		}
	}

	void OnFTUEBotScenariosLoaded(ResourceEvent inEvent, string inPath, System.Object inObject, System.Object inUserdata)
	{
		if(inEvent == ResourceEvent.COMPLETE)
		{
			// Replaces the list with every ScenarioData asset in the bundle.
			mFTUEBotScenarios = (inObject as AssetBundle).LoadAllAssets<ScenarioData>().ToList();
		}
	}

	void HandleOnKick()
	{
		SetActiveSwipeParticles(false);
		SetActiveFingerGesture(false);
	}

	/// <summary>
	/// When the match ends, the player model is put in FTUE mode, the win animation plays, the NPC
	/// and player are disabled, and the cut-scene is shown again in state 1.
	/// </summary>
	void HandleOnMatchEnded()
	{
		Singleton<PlayerModelAligner>.Instance.SetPositionMode(PositionMode.FTUE);

		Singleton<PlayerModelAligner>.Instance.PlayFTUEWinAnimation();

		_MatchLogic.DisableNPCnPlayer(true);

		mCutSceneCamParent.gameObject.SetActive(true);
		mCutSceneAnimator.SetInteger("SetState", 1);
	}

	/// <summary>
	/// Undoes SubscribeEvents, and also removes the approach handler added in OnSelectingAvatar.
	/// </summary>
	void UnSubscribeEvenst()
	{
		Singleton<TutorialManager>.Instance.OnTutorialFinsihed -= HandleOnTutorialFinished;
		Singleton<TutorialManager>.Instance.OnTutorialStarted -= HandleOnTutorialStarted;

		MatchLogic.OnMatchEnded -= HandleOnMatchEnded;
		ScenarioLogic.OnKick -= HandleOnKick;

		Goal.OnGoal -= HandleOnGoal;
		Goal.OnMiss -= HandleOnMiss;

		ScenarioLogic.OnScenarioStart -= HandleOnScenarioStart;
		_MatchLogic.scenarioLogic.OnScenarioComplete -= HandleOnScenarioComplete;

		pPlayer.OnApproachAnimationComplete -= OnApproachAnimationComplete;

		MatchLogic.RemoveStageLoadedEvent(HandleOnStageDataReady);
	}
	
	/* * * * * * * * * * * * * * * * * * * * * * Match * * * * * * * * * * * * * * * * * * * * * */
	void PrepareMatch()
	{
		// Custom data and the FTUE match type are set before Initialize runs.
		StageManager.SetCustomMatchData(Singleton<SHBasicsTutorialFlowManager>.Instance._BasicsTutorialData);
		StageManager.CurrentMatchType = MatchData.Type.FTUE;

		if (Singleton<SHBasicsTutorialFlowManager>.Instance._BasicsTutorialData != null)
		{
			Singleton<SHBasicsTutorialFlowManager>.Instance._MatchLogic.Initialize(Singleton<SHBasicsTutorialFlowManager>.Instance._BasicsTutorialData, string.Empty, true);
		}
	}

	/// <summary>
	/// Shows the cut-scene camera frozen at speed 0 in state 0, hides the field camera, avatar and
	/// ball, then opens avatar selection with OnSelectingAvatar as its hide callback.
	/// </summary>
	void HandleOnStageDataReady()
	{
		GuiManager.HideTransitionPanel();

		SetActiveSwipeParticles(false);

		mCutSceneCamParent.SetActive(true);
		mCutSceneAnimator.speed = 0f;
		mCutSceneAnimator.SetInteger("SetState", 0);
		_MatchLogic.scenarioLogic.cam.gameObject.SetActive(false);
		AvatarManager.pCurrentPlayer.gameObject.SetActive(false);
		pPlayer.ballRigidbody.GetComponent<Renderer>().enabled = false;

		AvatarSelection.OnAvatarSelectionHide = OnSelectingAvatar;
		AvatarSelection.ShowPanel();

		_TutWait._IsReady = true;

		if (OnTutorialStageLoaded != null)
		{
			OnTutorialStageLoaded();
		}
	}

	/// <summary>
	/// Plays the cut-scene at 1.8x until layer 0 reaches normalized time 0.45, then starts the
	/// welcome tutorial and restores normal speed. With no animator it does nothing.
	/// </summary>
	IEnumerator WaitForAnimationEndEvent()
	{
		if(mCutSceneAnimator != null)
		{
			mCutSceneAnimator.speed = 1.8f;

			yield return new WaitUntil(()=>{return mCutSceneAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.45f;});
			
			StartTutorial(SHTutorialStaticString.TutorialWelcomeGuest);

			mCutSceneAnimator.speed = 1f;
		}
	}

	IEnumerator JoinTournament(CGMatchArenaSettings.CGMatchAreana inArena)
	{
		// Waits for the lobby, then joins or creates a room with skill range 5–10, the arena id
		// and the arena's player count.
		yield return new WaitUntil(()=>{return CGMultiplayerManager.mIsInLobby;});

        var roomProps = new Dictionary<string, object>
		{
			{ "MNSL", 5 /*MinSkillLevel*/ },
			{ "MXSL", 10 /*MaxSkillLevel*/ },
			{ "SI", inArena._Id /*StageIndex*/ }
		};

		CGMultiplayerManager.JoinOrCreateRoom(roomProps, inArena._PlayersCount, false, false);		
	}

	/// <summary>
	/// Runs when avatar selection closes. It shows the avatar and ball again, resumes the cut-scene
	/// and starts listening for the approach animation.
	/// </summary>
	void OnSelectingAvatar()
	{
		AvatarManager.pCurrentPlayer.gameObject.SetActive(true);
		
		pPlayer.ballRigidbody.GetComponent<Renderer>().enabled = true;
		
		pPlayer._EnableBallApproach = false;

		mCutSceneAnimator.speed = 1f;

		pPlayer.OnApproachAnimationComplete += OnApproachAnimationComplete;

		StartCoroutine(WaitForAnimationEndEvent());
	}
	
	/// <summary>
	/// Returns null when there is no instance or the list is empty; the chosen entry stays in the
	/// list.
	/// </summary>
	public static BotInfo GetRandomBotInfo()
	{
		BotInfo info = null;

		if(Singleton<SHBasicsTutorialFlowManager>.Instance != null)
		{
			if(Singleton<SHBasicsTutorialFlowManager>.Instance._BotInfo != null 
				&& Singleton<SHBasicsTutorialFlowManager>.Instance._BotInfo.Count > 0)
			{
				info = Singleton<SHBasicsTutorialFlowManager>.Instance._BotInfo[UnityEngine.Random.Range(0, Singleton<SHBasicsTutorialFlowManager>.Instance._BotInfo.Count)];
			}
		}

		return info;
	}

	/// <summary>
	/// Removes the picked entry and stores its index, so repeated calls use up the list and then
	/// return null.
	/// </summary>
	public static Texture GetRandomBotTexture()
	{
		Texture tex = null;

		if(Singleton<SHBasicsTutorialFlowManager>.Instance != null)
		{
			if(Singleton<SHBasicsTutorialFlowManager>.Instance._BotInfo != null 
				&& Singleton<SHBasicsTutorialFlowManager>.Instance._BotInfo.Count > 0)
			{
				// Random index in case we want to remove
				int index = UnityEngine.Random.Range(0, Singleton<SHBasicsTutorialFlowManager>.Instance._BotInfo.Count);

				tex = Singleton<SHBasicsTutorialFlowManager>.Instance._BotInfo[index].pBotImage;
				Singleton<SHBasicsTutorialFlowManager>.Instance._BotInfo.RemoveAt(index);
				UserData.AddData(_UnloadBotImagesKey, index);
				UserData.Save();
			}
		}
		return tex;
	}

	/// <summary>
	/// Returns true in every case.
	/// </summary>
	public static bool FinishedBotMatches()
	{
		return true;
	}

	public static void SetBotImageUnloadKey()
	{
		// Runs once the player has 2 or more matches. Storing 100 as a marker keeps the images
		// from being cleared a second time.
		if(UserData.GetInt(_UnloadBotImagesKey, -1) != 100 && UserData.pInstance.GetPlayersTotalMatches() >= 2)
		{
			UserData.AddData(_UnloadBotImagesKey, 100);
			UserData.Save();
			ClearBotImages();
		}
	}

	/// <summary>
	/// True only when the instance exists and scenarios have loaded.
	/// </summary>
	public static bool CanUnloadFTUEBotScenarios()
	{
		bool canClear = false;

		if(Singleton<SHBasicsTutorialFlowManager>.Instance != null && Singleton<SHBasicsTutorialFlowManager>.Instance.mFTUEBotScenarios.Count > 0)
		{
			canClear = true;
		}

		return canClear;
	}

	/// <summary>
	/// Needs the singleton to be registered, since Instance is used without a check.
	/// </summary>
	public static void ClearBotImages()
	{
		Singleton<SHBasicsTutorialFlowManager>.Instance._BotInfo.Clear();
	}

	public static void ClearScenarios()
	{
		Singleton<SHBasicsTutorialFlowManager>.Instance.mFTUEBotScenarios.Clear();
	}

	/// <summary>
	/// Uses the first entry with a matching name; returns null when there is none.
	/// </summary>
	public static Texture GetBotTextureFor(string inBotName)
	{
		Texture tex = null;

		if(Singleton<SHBasicsTutorialFlowManager>.Instance != null)
		{
			if(Singleton<SHBasicsTutorialFlowManager>.Instance._BotInfo != null 
				&& Singleton<SHBasicsTutorialFlowManager>.Instance._BotInfo.Count > 0)
			{
				SHBasicsTutorialFlowManager.BotInfo info = Singleton<SHBasicsTutorialFlowManager>.Instance._BotInfo.Find(p=>p._BotName == inBotName);
				if(info != null)
				{
					tex = info.pBotImage;
				}
			}
		}
		return tex;
	}

	public static string GetNameForBot(string inBotImageName)
	{
		// "Peter" is returned when no loaded image has the given name.
		string name = "Peter";
		if(Singleton<SHBasicsTutorialFlowManager>.Instance != null)
		{
			if(Singleton<SHBasicsTutorialFlowManager>.Instance._BotInfo != null 
				&& Singleton<SHBasicsTutorialFlowManager>.Instance._BotInfo.Count > 0)
			{
				// Candidates with no image loaded yet are skipped, because pBotImage is
				// null.
				SHBasicsTutorialFlowManager.BotInfo info = Singleton<SHBasicsTutorialFlowManager>.Instance._BotInfo.Find(p=>p.pBotImage != null && p.pBotImage.name == inBotImageName);
				if(info != null)
				{
					name = info._BotName;
				}
			}
		}
		return name;
	}

	public static string GetRandomBotName()
	{
		// "Peter" is the fallback when there is no instance or the list is empty.
		string name = "Peter";
		if(Singleton<SHBasicsTutorialFlowManager>.Instance != null)
		{
			if(Singleton<SHBasicsTutorialFlowManager>.Instance._BotInfo != null 
				&& Singleton<SHBasicsTutorialFlowManager>.Instance._BotInfo.Count > 0)
			{
				int index = UnityEngine.Random.Range(0, Singleton<SHBasicsTutorialFlowManager>.Instance._BotInfo.Count);
				int removeIndex = UserData.GetInt(_UnloadBotImagesKey, -1);
				// Rerolls until the index differs from the last persisted one, so the same bot is
				// not picked twice in a row. If the list has one entry, no reroll is made.
				while(index == removeIndex && removeIndex >= 0 && Singleton<SHBasicsTutorialFlowManager>.Instance._BotInfo.Count > 1)
				{
					index = UnityEngine.Random.Range(0, Singleton<SHBasicsTutorialFlowManager>.Instance._BotInfo.Count);
				}
				// The saved index is the one the next call avoids, and it is also read by
				// OnBotImageLoaded as the entry to remove.
				name = Singleton<SHBasicsTutorialFlowManager>.Instance._BotInfo[index]._BotName;
				UserData.AddData(_UnloadBotImagesKey, index);
				UserData.Save();
			}
		}
		return name;
	}

	/// <summary>
	/// Creates one entry per loaded scenario, each with MatchID 0 and a random ScenarioID in range.
	/// With 3 scenarios loaded, it returns 3 entries.
	/// </summary>
	public static List<MatchScenarioData> GetFTUEBotScenarios()
	{
		List<MatchScenarioData> scenarioDatas = new List<MatchScenarioData>();
		if(Singleton<SHBasicsTutorialFlowManager>.Instance != null
			&& Singleton<SHBasicsTutorialFlowManager>.Instance.mFTUEBotScenarios.Count > 0)
		{
			for(int i=0;i<Singleton<SHBasicsTutorialFlowManager>.Instance.mFTUEBotScenarios.Count;i++)  
			{
				MatchScenarioData data = new MatchScenarioData();
				data.MatchID = 0;
				int random_scenario = UnityEngine.Random.Range(0, Singleton<SHBasicsTutorialFlowManager>.Instance.mFTUEBotScenarios.Count);
				MatchScenarioData existingData = scenarioDatas.Find(p=>p.ScenarioID == random_scenario);
				// When the drawn index matches the first earlier entry with that ID, it is redrawn
				// until it differs from that entry's ID.
				if(existingData != null)
				{
					while(existingData.ScenarioID == random_scenario)
					{
						random_scenario = UnityEngine.Random.Range(0, Singleton<SHBasicsTutorialFlowManager>.Instance.mFTUEBotScenarios.Count);
					}
				}
				data.ScenarioID = random_scenario;
				scenarioDatas.Add(data);
			}
		}
		else
		{	
			// With no instance or no loaded scenarios, random easy Street scenarios are used
			// instead.
			scenarioDatas = ScenarioManager.pInstance.GetRandomEasyScenarios(Stage.Street);
		}

		return scenarioDatas;
	}

	/// <summary>
	/// The stage is the first arena's id cast to Stage, and the model path is "lower-case
	/// name/Name", so Stage.Street gives "street/Street". It also sets StageManager's current stage
	/// and custom data, and plays voice and whistle audio.
	/// </summary>
	public static MatchData GetFTUEMatchData()
	{
		MatchData data = ScriptableObject.CreateInstance<MatchData>();
		data.stage = (Stage)Singleton<SHBasicsTutorialFlowManager>.Instance.mArena._Arena[0]._Id;
		data.stageModel = data.stage.ToString().ToLower()+"/"+data.stage.ToString();
		data.scenarios = new List<ScenarioData>();

		StageManager.currentStage = data.stage;

		for(int i=0;i<Singleton<SHBasicsTutorialFlowManager>.Instance.mFTUEBotScenarios.Count;i++)
		{
			data.scenarios.Add(Singleton<SHBasicsTutorialFlowManager>.Instance.mFTUEBotScenarios[i]);
		}

		data.scoreBonus = 0;

		data.id = -1;
		data.type = MatchData.Type.RealTimeMultiplayer;

		StageManager.SetCustomMatchData(data);
		AudioController.PlayVO(new string[2]{"Lets-Do-This", "May-The-Games-Begin"}, 40, "VO", false);
		AudioController.PlaySFX("Whistle" , false, "SFX");

		return data;
	}
	
	/// <summary>
	/// Called from OnCutSceneCameraLoaded; the approach handler is added separately in
	/// OnSelectingAvatar.
	/// </summary>
	public void SubscribeEvents()
	{
		Singleton<TutorialManager>.Instance.OnTutorialFinsihed += HandleOnTutorialFinished;
		Singleton<TutorialManager>.Instance.OnTutorialStarted += HandleOnTutorialStarted;

		ScenarioLogic.OnScenarioStart += HandleOnScenarioStart;
		_MatchLogic.scenarioLogic.OnScenarioComplete += HandleOnScenarioComplete;

		Goal.OnGoal += HandleOnGoal;
		Goal.OnMiss += HandleOnMiss;

		ScenarioLogic.OnKick += HandleOnKick;
		MatchLogic.OnMatchEnded += HandleOnMatchEnded;

		MatchLogic.AddStageLoadedEvent(HandleOnStageDataReady);
	}

	/// <summary>
	/// Entry point: everything else follows from the prefab load callback.
	/// </summary>
	public void InitiateBasicsTutorials()
	{
		ResourceManager.Load(_CutScenePrefabPath, OnCutSceneCameraLoaded, ResourceManager.ResourceType.Object);
	}

	public void InitiatevsBotTutorial(CGMatchArenaSettings.CGMatchAreana inArena)
	{
		StartCoroutine(JoinTournament(inArena));
	}
	
	/// <summary>
	/// True attaches the swipe particles to the ghost ball and false attaches the curl particles;
	/// exactly one of the two is active afterwards.
	/// </summary>
	public void ShowSwipeParticles(bool swipe)
	{
		if(swipe)
		{
			_SwipeParticles.transform.parent = pPlayer.ghostBall.transform;
			_SwipeParticles.transform.localPosition = _SwipeParticlesOffset;
			_SwipeParticles.transform.localRotation = Quaternion.Euler(Vector3.zero);
			_SwipeParticles.transform.localScale = Vector3.one;
		}
		else
		{
			_CurlParticles.transform.parent = pPlayer.ghostBall.transform;
			_CurlParticles.transform.localPosition = _CurlParticlesOffset;
			_CurlParticles.transform.localRotation = Quaternion.Euler(Vector3.zero);
			_CurlParticles.transform.localScale = Vector3.one;
		}

		_SwipeParticles.SetActive(swipe);
		_CurlParticles.SetActive(!swipe);
	}

	/// <summary>
	/// Moves both effects back under this object and gives both the same active state.
	/// </summary>
	public void SetActiveSwipeParticles(bool inActive)
	{
		_SwipeParticles.transform.parent = this.transform;
		_CurlParticles.transform.parent = this.transform;
		
		_SwipeParticles.SetActive(inActive);
		_CurlParticles.SetActive(inActive);
	}

	/// <summary>
	/// The finger hint for a swipe or for a curl, one at a time.
	/// </summary>
	public void ShowFingerGestures(bool swipe)
	{
		_SwipeFingerGesture.SetActive(swipe);
		_CurlFingerGesture.SetActive(!swipe);
	}

	/// <summary>
	/// Unlike ShowFingerGestures, both hints end up in the same state.
	/// </summary>
	public void SetActiveFingerGesture(bool active)
	{
		_SwipeFingerGesture.SetActive(active);
		_CurlFingerGesture.SetActive(active);
	}
}
