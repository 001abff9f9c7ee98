/*
 * Runs one match: Initialize stores the match data, picks defender outfit data and starts
 * asynchronous loads of four clothing pieces plus random skin, hair and eyewear sets, each
 * callback counting down a shared counter until OnDefenderLoaded assembles the defender and
 * LoadStage loads or reuses the stage. OnStageReady resets the match flags, raises StageLoaded and
 * starts the first scenario directly or through a cutscene, and sets the static initialized flag
 * for every type except Challenge, which HandleChallengeBegin sets. After that, Update polls
 * scenarioComplete and the Blitz and Challenge timers, while goals, misses, kicks and finished
 * scenarios arrive as events from ScenarioLogic. Endings run through EndMatchWithDelay or
 * DisplayFinalUI into coroutines that raise the static UI events or submit results by match type,
 * with matchEndingNow keeping a second ending from starting. DeInitialize undoes the per-match
 * state and removes the timer and pause-menu handlers.
 */
using SelneRa;
using SelneRa.Gameplay.Achievements;
using SelneRa.SoccerHeroes.Cutscene;
using SelneRa.SoccerHeroes.Gameplay.Avatar;
using BRADADEX;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MatchLogic : BaseBehaviour
{
    #region  Callbacks

    /// <summary>
    /// Raised by SubmitMatch for Career matches and by SharedHandleSubmit on a successful submit
    /// for the other types.
    /// </summary>
    public static event Action OnMatchEnded;
    public static event Action OnDeinit;
    /// <summary>
    /// Raised by ShowOutOfKick after both of its waits, once the lose effects have played.
    /// </summary>
    public static event Action OnShowOutOfKicks;
    public static event Action OnShowRoundFailUI;
    /// <summary>
    /// Carries mStartClimaxShot and is raised by CheckForClimaxShot whether or not a climax shot
    /// starts.
    /// </summary>
    public static event Action<bool> OnClimaxActivated;
    /// <summary>
    /// Raised only when a new stage request goes out, not when an already loaded stage is
    /// reactivated.
    /// </summary>
    public static event Action OnStageAboutToLoad;
    /// <summary>
    /// Raised at the end of OnStageReady; AddStageLoadedEvent decides whether a caller subscribes
    /// here or runs at once.
    /// </summary>
    public static event Action StageLoaded;
    public static event Action OnFirstScenarioInit;

    #endregion

    public CareerMapPanel careerMapPanel;

    /// <summary>
    /// Once the match is initialized the callback runs immediately and is not subscribed, so it is
    /// not invoked again on a later stage load; before that it waits on StageLoaded. A null
    /// callback is ignored.
    /// </summary>
    public static void AddStageLoadedEvent(Action callback)
    {
        if (callback != null)
        {
            if (initialized)
            {
                callback();
            }
            else
            {
                StageLoaded += callback;
            }
        }
    }
    /// <summary>
    /// Removing a callback that was run at once rather than subscribed does nothing, since removing
    /// an absent delegate leaves the event as it was.
    /// </summary>
    public static void RemoveStageLoadedEvent(Action callback)
    {
        StageLoaded -= callback;
    }

    public CrowdAudioController matchCrowdAudio;
    public PowerupAudioController powerupAudio;
    public AudioToolkitAnimationEvents animationAudio;
    public Hud hud;
    public Camera mainCamera;
    public ScenarioLogic scenarioLogic;
    public PrototypeSpawner spawner;

    /// <summary>
    /// Reads the singleton on every access; callers check it for null before changing state.
    /// </summary>
    public BullyFSM _FSM
    {
        get { return BullyFSM.pInstance; }
    }

    /// <summary>
    /// Realtime seconds NewScenario waits before setting up the next scenario.
    /// </summary>
    public float nextSequenceDelay = 4.5f;
    /// <summary>
    /// Delay handed to ShowRoundFailed and ShowOutOfKick by DisplayFinalUI; each of them waits this
    /// long twice.
    /// </summary>
    public float endMatchDelay = 2.5f;
    /// <summary>
    /// Number of skin, hair and eyewear sets requested per defender; with 4, LoadOutfit expects 4 +
    /// 4 * 3 = 16 callbacks.
    /// </summary>
    public int defenderVariationSize = 4;

    public string defaultOutfitName = "DefenderOutfit_Test";

	private const string _DefenderOutfitBundle = "defenderoutfits/";

	public string[] _OutfitNames;
	[HideInInspector]
	public OutfitData[] _DefenderOutfitdata;

    public static bool pIsMatchingEndingNow
    {
        get { return matchEndingNow; }
    }

    /// <summary>
    /// True from stage readiness (or challenge start) until DeInitialize clears it.
    /// </summary>
    public static bool pIsMatchOngoing
    {
        get { return initialized; }
    }

    public MatchData pMatchData
    {
        get { return mMatchData; }
    }

    public Material[] _DefaultShoesMaterials;
    public string[] _DefenderHairIds;

    /// <summary>
    /// Granted on each Career miss until the retake tutorial counts as complete.
    /// </summary>
    public MatchData.FreePowerup[] _FreeRetakePowerUps;

    /// <summary>
    /// Latest quest timer value; RecordData stores it as time left, CheckForScenarioComplete
    /// compares it, and DeInitialize zeroes it.
    /// </summary>
    float mTimer;

    /// <summary>
    /// Static so it can be set before a goal arrives; HandleOnGoal adds it to that goal's score and
    /// then zeroes it, so it applies to exactly one goal.
    /// </summary>
    static int mScoreBonus;
    /// <summary>
    /// Polled each frame by DoScenarioWrapUp, which acts on it once and clears it.
    /// </summary>
    bool scenarioComplete;
    
    /// <summary>
    /// Gates Update and the goal, miss and kick handlers, so nothing is counted before the stage is
    /// ready.
    /// </summary>
    private static bool initialized = false;
    
    /// <summary>
    /// Every assignment in this class sets "Male", so LoadOutfit requests the male asset paths.
    /// </summary>
    string mDefender_Gender = "Male";

    /// <summary>
    /// Makes the low-time sound start once per countdown instead of every frame below five seconds.
    /// </summary>
    bool lowTimeAlarmActive;

    private DefenderOutfit defenderOutfit;
    private OutfitData defenderOutfitData;
    private BoxCollider mPauseBtnCollider;
    /// <summary>
    /// Named after its stage value, which LoadStage and DestroyStage compare to decide reuse or
    /// replacement.
    /// </summary>
    private GameObject mLoadedStage;
    /// <summary>
    /// Path of the stage resource without ".unity3d", kept so the same path can be unloaded later.
    /// </summary>
    private string mLoadedStagePath = string.Empty;
    /// <summary>
    /// Set when an ending coroutine starts; blocks new scenarios, further ending triggers and
    /// OnTimesUp.
    /// </summary>
    static bool matchEndingNow = false;

    bool mIsLoadingStage;

    /// <summary>
    /// Filled by OnOutfitBundleLoaded; a failed load leaves its field as it was.
    /// </summary>
    SkinnedMeshRenderer shirtRenderer;
    SkinnedMeshRenderer shortsRenderer;
    SkinnedMeshRenderer socksRenderer;
    SkinnedMeshRenderer shoesRenderer;

    List<Skin> skins = new List<Skin>();
    List<Hair> headGears = new List<Hair>();
    List<Eyewear> eyeWears = new List<Eyewear>();

    /// <summary>
    /// Realtime of the previous Challenge timer tick; DoChallengeTimer subtracts the realtime
    /// passed since then.
    /// </summary>
    float lastChallengeTime = 0;

    bool mulliganInProgress = false;
    /// <summary>
    /// Makes DeductEnergy act at most once between Initialize calls.
    /// </summary>
    bool mHasReducedEnergy = false;

    MatchData mMatchData;
    /// <summary>
    /// Number of outfit callbacks still pending; OnDefenderLoaded runs when it reaches zero.
    /// </summary>
    int mPlayerOutfitCount;
    bool mQuestTimerStarted;
    bool mQuestTimerFinished;
    /// <summary>
    /// When set, NewScenario asks for the climax shot and CheckForScenarioComplete skips its Career
    /// quest checks.
    /// </summary>
    bool mStartClimaxShot;
    bool MulliganInProgress
    {
        get { return mulliganInProgress; }
        // Starting a retake clears matchEndingNow, so a DelayedEndMatch waiting in the background
        // sees the retake and stands down instead of ending the match.
        set
        {
            mulliganInProgress = value;
            if (mulliganInProgress)
                matchEndingNow = false;
        }
    }

    /// <summary>
    /// Empty means OnStageReady starts the first scenario without a cutscene.
    /// </summary>
    string mCutSceneName = string.Empty;
    /// <summary>
    /// When true, NewScenario subtracts one before adding one, so the same scenario index plays
    /// again; CheckForScenarioComplete resets it to false.
    /// </summary>
    bool mReplayTutorialLevel;

    bool MatchFailed
    {
        get
        {
            // True for a Career match outside the first-time flow once three or more misses are
            // recorded.
            return StageManager.CurrentMatchType == MatchData.Type.Career
                && StageManager.matchStateData.misses >= 3 
                && !FTUEManager.Instance.isActive;
        }
    }

    /// <summary>
    /// Subscribes to the player and scenario events, and keeps the main camera off until
    /// OnStageReady turns it on; hud._PauseBtn must carry a BoxCollider for time-up handling to
    /// hide it.
    /// </summary>
    protected void Awake()
    {
        AvatarManager.OnPlayerInitialized += OnPlayerInitialized;
        ScenarioLogic.OnGoal += HandleOnGoal;
        ScenarioLogic.OnMiss += HandleOnMiss;
        ScenarioLogic.OnKick += HandleOnKick;
        // The only instance subscription here, so it relies on scenarioLogic being assigned before
        // Awake.
        scenarioLogic.OnScenarioComplete += HandleOnScenarioComplete;
        CutsceneManager.OnMovieStart += OnCutsceneMovieStarted;

        mPauseBtnCollider = hud._PauseBtn.GetComponent<BoxCollider>();
        mainCamera.gameObject.SetActive(false);
    }

    /// <summary>
    /// Caches the new player's animation audio component; OnStageReady calls Init on it, so a
    /// player must be initialized before the stage is ready.
    /// </summary>
    void OnPlayerInitialized()
    {

        animationAudio = null;
        animationAudio = AvatarManager.pCurrentPlayer.GetComponent<AudioToolkitAnimationEvents>();
    }

    /// <summary>
    /// Stores the match data and cutscene name, replaces the old stage if it belongs to another
    /// stage, starts the defender loads and subscribes to the timer and pause-menu events.
    /// matchData must not be null, because its type is read right after the optional stage cleanup.
    /// </summary>
    public void Initialize(MatchData matchData, string cutSceneName = "", bool destroyStage = true)
    { 
        mMatchData = matchData;
        mCutSceneName = cutSceneName;

        if (hud != null && hud.mulliganPanel != null)
        {
            // DeInitialize removes this handler, so each Initialize is expected to be paired with
            // a DeInitialize to avoid a second subscription.
            hud.mulliganPanel.HandleMulliganOnPress += HandleMulliganPress;
        }
        // Lets DeductEnergy act again for this match.
        mHasReducedEnergy = false;
      
        if(mMatchData!= null && destroyStage)
        {
            // DestroyStage keeps a loaded stage whose name matches matchData.stage, so the same
            // stage is reused rather than reloaded.
            DestroyStage(mMatchData);
        }
        StageManager.CurrentMatchType = mMatchData.type;
		StageManager.currentStage = mMatchData.stage;

		if (_DefenderOutfitdata != null && _DefenderOutfitdata.Length > 0)
		{
            // Random.Range with int bounds excludes the upper bound, so the index lies between 0
            // and Length - 1.
            int randomId = UnityEngine.Random.Range(0, _DefenderOutfitdata.Length);

			OutfitData randOutfitData = 
			  _DefenderOutfitdata[(randomId)];

			LoadOutfit(randOutfitData);             			
		}
		else
		{			
            // The string overload builds a random default set whatever name it gets; if that
            // throws, the empty-name call tries the same route once more.
            try
            {
				LoadOutfit(matchData.defenderUniformBundleName);            
            }
            catch
            {
                LoadOutfit(string.Empty);
            }
		}
		
		// DeInitialize removes the timer-finished, timer-update and restart handlers.
		QuestTimer.OnTimerStarted += OnQuestTimerStarted;
		QuestTimer.OnTimerFinished += OnQuesTimerFinished;
		PauseMenu.OnRestarting += HandleOnContinueRound;
		QuestTimer.OnTimerUpdate += OnQuestTimerUpdated;
		PauseMenu.OnGivingUp += HandleOnGivingUp;
		ScenarioLogic.OnScenarioStart += HandleOnScenarioStart;
    }

    /// <summary>
    /// Marks the timer as finished so OnQuesTimerFinished does nothing and Career replays stop,
    /// stores the kicks or time left, then flags the ending so no further scenarios start.
    /// </summary>
    void HandleOnGivingUp()
    {
        mQuestTimerFinished = true;
        RecordData();
        matchEndingNow = true;
        AudioController.Stop("BlitzTimer");
    }

    void HandleOnScenarioStart(string inName, bool inClimaxshot)
    {
        MulliganInProgress = false;
    }

    /// <summary>
    /// Restarting from the pause menu is skipped for Blitz and Challenge; otherwise the round's
    /// quest data is cleared and the state machine re-enters "Single Player".
    /// </summary>
    void HandleOnContinueRound()
    {
        bool ignore = StageManager.CurrentMatchType == MatchData.Type.Blitz || StageManager.CurrentMatchType == MatchData.Type.Challenge;
        if (!ignore)
        {
            if (QuestManager.Instance.GetRoundData() != null)
                QuestManager.Instance.GetRoundData().Clear();
            if (_FSM != null)
                _FSM.ChangeState("Single Player");
        }
    }

    /// <summary>
    /// Challenge matches become initialized here instead of in OnStageReady, and the timer base is
    /// reset so the first deduction only counts time from this point.
    /// </summary>
    void HandleChallengeBegin(bool success)
    {      
        UiLoadingCursor.Show(false);
        
        lastChallengeTime = Time.realtimeSinceStartup;
        initialized = true;
    }

  
	
	/// <summary>
	/// Whatever name is passed, the outfit comes from GetRandomOutfitFromDefaultSet.
	/// </summary>
	void LoadOutfit(string outfitName)
	{
		LoadOutfit(GetRandomOutfitFromDefaultSet());	
	}

	/// <summary>
	/// Starts four clothing loads and defenderVariationSize skin, hair and eyewear requests, all
	/// counting down mPlayerOutfitCount; OnDefenderLoaded runs when the last one reports back.
	/// </summary>
	void LoadOutfit(OutfitData data)
	{
		// The total is set before any request so every callback counts down from it; for example 4
		// pieces + 4 sets * 3 parts = 16.
		mPlayerOutfitCount = 
			4 + defenderVariationSize * 3;

		 mDefender_Gender = "Male";

		 // Cleared because OnDefenderLoaded hands these same list instances to the outfit, so a
		 // new load must not mix in the previous match's variations.
		 skins.Clear();
		 headGears.Clear();
		 eyeWears.Clear();

		 defenderOutfitData = data;

		// The ArticleType goes in as user data so the shared callback knows which renderer field
		// to fill.
		ResourceManager.Load (
			mDefender_Gender.Equals("Male") ? data.shirt.maleAssetPath : data.shirt.femaleAssetPath,
			OnOutfitBundleLoaded, 
			ResourceManager.ResourceType.Object, 
			ArticleType.Shirt);		

		ResourceManager.Load (
			mDefender_Gender.Equals("Male") ? data.shorts.maleAssetPath : data.shorts.femaleAssetPath, 
			OnOutfitBundleLoaded, 
			ResourceManager.ResourceType.Object, 
			ArticleType.Shorts);	

		ResourceManager.Load (
			mDefender_Gender.Equals("Male") ? data.socks.maleAssetPath : data.socks.femaleAssetPath, 
			OnOutfitBundleLoaded, 
			ResourceManager.ResourceType.Object, 
			ArticleType.Socks);	

		ResourceManager.Load (
			mDefender_Gender.Equals("Male") ? data.shoes.maleAssetPath : data.shoes.femaleAssetPath, 
			OnOutfitBundleLoaded, 
			ResourceManager.ResourceType.Object, 
			ArticleType.Shoes);

		// Each pass picks skin, hair and eyewear independently at random, so the same article can
		// be requested more than once.
		for (int i = 0; i < defenderVariationSize; i++)
		{		
			if (LockerRoomLogic.articleCat.skins != null)
			{	
				int variationId = UnityEngine.Random.Range(0, LockerRoomLogic.articleCat.skins.Count);
				
				var skin = LockerRoomLogic.articleCat.skins[
					variationId];
				
				skin.PrepareSkinInCache(HandleSkinReady);
				
				variationId = UnityEngine.Random.Range(0, LockerRoomLogic.articleCat.hair.Count);
				var hair = LockerRoomLogic.articleCat.hair[
					variationId];
				
				hair.PrepareHeadGearInCache(HandleHairReady);
				
				variationId = UnityEngine.Random.Range(0, LockerRoomLogic.articleCat.eyewears.Count);
				var eye = LockerRoomLogic.articleCat.eyewears[
					variationId];
				
				eye.PrepareEyewearInCache(HandleEyewearReady);
			}			
		}
	}


	/// <summary>
	/// Only COMPLETE and FAILED count down the counter; a failed piece still counts so the defender
	/// can finish assembling without it.
	/// </summary>
	void OnOutfitBundleLoaded(ResourceEvent inEvent, string inURL, System.Object inObject, object inUserData)
	{
		if (inEvent == ResourceEvent.COMPLETE)
		{
			switch ((ArticleType)inUserData)
			{
			case ArticleType.Shirt:
				shirtRenderer = ((GameObject)inObject).GetComponent<SkinnedMeshRenderer>();
				break;
			case ArticleType.Shorts:
				shortsRenderer = ((GameObject)inObject).GetComponent<SkinnedMeshRenderer>();
				break;
			case ArticleType.Socks:
				socksRenderer = ((GameObject)inObject).GetComponent<SkinnedMeshRenderer>();
				break;
			case ArticleType.Shoes:
				shoesRenderer = ((GameObject)inObject).GetComponent<SkinnedMeshRenderer>();
				break;
			}

			mPlayerOutfitCount--;
		}
		else if (inEvent == ResourceEvent.FAILED)
		{
			mPlayerOutfitCount--;
		}

		if(mPlayerOutfitCount == 0)
		{
			OnDefenderLoaded(); 
		}
	}


	/// <summary>
	/// A null skin is logged and still counted, so the defender is built with fewer variations
	/// rather than never.
	/// </summary>
	void HandleSkinReady(Skin skin)
	{
		if (skin != null)
			skins.Add(skin);
		else
			CGDebug.LogException("Skin for defender failed");

		mPlayerOutfitCount--;
		if (mPlayerOutfitCount == 0)
		{
			OnDefenderLoaded();
		}
	}

	/// <summary>
	/// Same counting rule as HandleSkinReady: a missing hair is logged and counted.
	/// </summary>
	void HandleHairReady(Hair hair)
	{
		if (hair != null)
			headGears.Add(hair);
		else
			CGDebug.LogException("Hair for defender failed");

		mPlayerOutfitCount--;
		if (mPlayerOutfitCount == 0)
		{
			OnDefenderLoaded();
		}
	}

	/// <summary>
	/// Same counting rule as HandleSkinReady: a missing eyewear is logged and counted.
	/// </summary>
	void HandleEyewearReady(Eyewear eyeWear)
	{
		if (eyeWear != null)
			eyeWears.Add(eyeWear);
		else
			CGDebug.LogException("Eyewear for defender failed");

		mPlayerOutfitCount--;
		if (mPlayerOutfitCount == 0)
		{
			OnDefenderLoaded();
		}
	}

	/// <summary>
	/// Instantiates a defender outfit prefab under the content parent, takes its DefenderOutfit and
	/// continues with the stage load.
	/// </summary>
	void OnDefenderOutfitLoaded(ResourceEvent inEvent, string inURL, System.Object inObject, System.Object inUserData)
	{
		if (inEvent == ResourceEvent.COMPLETE)
		{
			var clone = (GameObject)GameObject.Instantiate ((inObject as GameObject));			
			clone.transform.parent = ContentLoader.Instance.contentParent;			
			defenderOutfit = clone.GetComponent<DefenderOutfit>();
			LoadStage();
		}
	}
	
    /// <summary>
    /// Builds a fresh GameObject holding the collected renderers, hair ids and variation lists,
    /// then loads the stage; DeInitialize destroys this object.
    /// </summary>
    void OnDefenderLoaded()
    {
		var clone = new GameObject ();

		defenderOutfit = clone.AddComponent <DefenderOutfit>();
		defenderOutfit.Outfit = new DefenderOutfitData ();
		defenderOutfit.Outfit.shirt = shirtRenderer;
		defenderOutfit.Outfit.shorts = shortsRenderer;
		defenderOutfit.Outfit.socks = socksRenderer;
		defenderOutfit.Outfit.shoes = shoesRenderer;
		defenderOutfit.Outfit._Gender = mDefender_Gender;		
		defenderOutfit.Outfit.hairs = _DefenderHairIds;
		defenderOutfit.Outfit.skins = skins;
		defenderOutfit.Outfit.headGears = headGears;
		defenderOutfit.Outfit.eyeWears = eyeWears;
		defenderOutfit.Outfit.outfitData = defenderOutfitData;

        LoadStage();
    }

    /// <summary>
    /// Frees the match's powerups, fetches boosters and creates fresh match state before it either
    /// reactivates the loaded stage or requests a new one.
    /// </summary>
    void LoadStage()
    {       
        PowerupManager.FreePowerUps(mMatchData.powerupList, true);
        PowerupManager.FetchBoosters();
        
        // A new MatchStateData for every load, so misses, scenario index and timer start from
        // scratch.
        StageManager.matchStateData = new MatchStateData(StageManager.currentMatch, mMatchData.type);
        
        // A scenarioToLoad of -1 means no tutorial override.
        if(mMatchData.type == MatchData.Type.FTUE && TutorialMatchManager.scenarioToLoad != -1)
        {
            StageManager.matchStateData.currentScenario = TutorialMatchManager.scenarioToLoad;
        }
        if (StageManager.CurrentMatchType == MatchData.Type.Career)
        {
            QuestManager.Instance.UpdateCurrentQuestList();
        }

        // Reuse needs an existing stage whose name equals the requested stage value; anything else
        // triggers a fresh load.
        if (mLoadedStage == null || mMatchData.stage.ToString() != mLoadedStage.name)
        {
            if(mLoadedStage != null)
            {
                // The old stage is destroyed immediately and its resource unloaded before the new
                // request, and clearing the flag lets the request below go ahead.
                DestroyImmediate(mLoadedStage);
                mIsLoadingStage = false;
                ResourceManager.Unload(mLoadedStagePath, false, true);
            }


			// This guard stops a second request while one is in flight. It is cleared whenever
			// the loaded stage is dropped, so a later load can go ahead.
			if (!mIsLoadingStage)
			{
				mIsLoadingStage = true;
                string augmentedMatchModel = mMatchData.stageModel;
                // For example "stages/pitch.unity3d" becomes "stages/pitch", and that stripped
                // path is both loaded and later unloaded.
                if (augmentedMatchModel.Contains(".unity3d"))
                {
                    augmentedMatchModel = augmentedMatchModel.Replace(".unity3d", string.Empty);
                }

	            mLoadedStagePath = augmentedMatchModel;

	            ResourceManager.Load(mLoadedStagePath, OnStageLoaded, ResourceManager.ResourceType.Object);

	            if (OnStageAboutToLoad != null)
					OnStageAboutToLoad(); 
			}
        }
        else
        {
            // Reuse skips OnStageAboutToLoad and goes straight to OnStageReady.
            mLoadedStage.SetActive(true);
            OnStageReady();
        }   		
		
    }

    public GameObject GetLoadedStage()
    {
        return mLoadedStage;
    }

    /// <summary>
    /// Does nothing when no stage is loaded.
    /// </summary>
    public void SetLoadedStageState(bool canActivate)
    {
        if(mLoadedStage != null)
        {
            mLoadedStage.SetActive(canActivate);
        }
    }

    /// <summary>
    /// Resets the per-match flags and audio, wakes the stage for play and starts the first scenario
    /// or cutscene. When quest data exists, its round list must have an entry for pCurrentRound,
    /// because the training-round check indexes it directly.
    /// </summary>
    private void OnStageReady()
    {
        bool isTrainingRound = (pMatchData._QuestData != null) && pMatchData._QuestData._RoundData[StageManager.pCurrentRound]._TrainingRound;
        LightMapUtilities.RestoreAll(mLoadedStage);

        scenarioComplete = false;
        matchEndingNow = false;
        MulliganInProgress = false;
        // animationAudio must already be set by OnPlayerInitialized, or the Init call below has
        // nothing to work on.
        matchCrowdAudio.Initialize(StageManager.GetMatch(StageManager.CurrentMatchType));

        animationAudio.Init();
        CrowdManager.Instance.MatchInitialized(StageManager.CurrentMatchType);
        StageManager.matchStateData.ResetBlitzTime();
        
        // The explorer achievement is keyed by the stage name in upper case.
        CGAchievementManager.pInstance.SetExplorerAchievement(StageManager.currentStage.ToString().ToUpper());

        if (StageManager.CurrentMatchType == MatchData.Type.Career)
        {
            UiLoadingCursor.Show(false);
        }

        mainCamera.gameObject.SetActive(true);

        // Every rigidbody is put to sleep so objects in the new stage start at rest.
        var rigidBodies = FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];
        for (int i = 0; i < rigidBodies.Length; i++)
        {
            rigidBodies[i].Sleep();
        }

        // Free-kick matches do not start a scenario or cutscene here.
        if (StageManager.CurrentMatchType != MatchData.Type.FREEKICK)
        {
            if (string.IsNullOrEmpty(mCutSceneName))
            {
                InitialiseFirstScenario();
            }
            else
			{
                // A cutscene plays only when the "EnableCutscene" flag is on and the name is one
                // of the two allowed paths; with the flag off any movie is stopped, and in this
                // branch no scenario is started here.
                if (GameDataConfig.GetBool ("EnableCutscene", false))
				{
                    if (mCutSceneName == "cutscenes/PfPlayer_Warmup" || mCutSceneName == "cutscenes/PfPlayer_Cutscene")
                    {
                        // The final count is the number of defender outfit entries plus one, or 1
                        // when there are none.
                        CutsceneManager.StartMovie(mCutSceneName, this.gameObject, StageManager.currentStage,
                                                  Mannequin.Instance.GetOutfitData(), _DefenderOutfitdata, scenarioLogic.goalieController.GetOutfitData(),
                                                 (_DefenderOutfitdata == null) ? 1 : _DefenderOutfitdata.Length + 1, isTrainingRound);
                    }
                    else
                    {
                        Debug.LogError("Cutscene not allowed: " + mCutSceneName);
                    }
                }
                else
                {
                    CutsceneManager.StopMovie();
                }
				
				if (StageManager.CurrentMatchType == MatchData.Type.Career)
                {
                    scenarioLogic._ObjectivePanel.Show(true);
                }
            }
        }
        
        // Challenge stays uninitialized until HandleChallengeBegin.
        if (StageManager.CurrentMatchType != MatchData.Type.Challenge)
        {
            initialized = true;
        }
            
        UiLoadingCursor.Show(false);

        // initialized is already true here (except for Challenge), so subscribers that call
        // AddStageLoadedEvent now get their callback run at once.
        if (StageLoaded != null)
            StageLoaded();
     
        // The ball's sphere collider, paired with itself, becomes the only sphere collider of the
        // first Cloth found in the stage, so that cloth collides with the ball; nothing is set
        // when the stage has no Cloth.
        var cloth = mLoadedStage.GetComponentInChildren<Cloth>();
        ClothSphereColliderPair[] clothSpherePairs = new ClothSphereColliderPair[1];
        SphereCollider sphere = scenarioLogic.ball.GetComponent<SphereCollider>();
        clothSpherePairs[0] = new ClothSphereColliderPair(sphere, sphere);
        if (cloth != null)
            cloth.sphereColliders = clothSpherePairs;
    }

    /// <summary>
    /// Names the new instance after the stage value so a later LoadStage or DestroyStage can match
    /// it; failed loads are ignored.
    /// </summary>
    void OnStageLoaded(ResourceEvent inEvent, string inURL, System.Object inObject, System.Object inUserData)
    {
        if (inEvent == ResourceEvent.COMPLETE)
        {
            mLoadedStage = (GameObject)Instantiate((inObject as GameObject));
            mLoadedStage.name = mMatchData.stage.ToString();
            OnStageReady();
        }
    }

    /// <summary>
    /// For every cutscene except the post-match one, the player and ball shadow are parked at
    /// (1000, 1000, 1000), away from the pitch.
    /// </summary>
    void OnCutsceneMovieStarted(CutSceneBase cutScene)
    {
        if (!(cutScene is CutscenePostMatch))
        {
            Mannequin.Instance.player.position = new Vector3(1000f, 1000f, 1000f);
            scenarioLogic.player._BallBlobShadow.position = new Vector3(1000f, 1000f, 1000f);
        }
    }

    /// <summary>
    /// Called when a cutscene finishes, to start the first scenario that OnStageReady skipped.
    /// </summary>
    public void OnCutsceneFinished()
    {
        InitialiseFirstScenario();
    }

    /// <summary>
    /// Turns the goalkeeper on, raises OnFirstScenarioInit, refills Career round scenarios and
    /// hands the first scenario and defender outfit to ScenarioLogic; swipes stay off here.
    /// </summary>
    private void InitialiseFirstScenario()
    {
        if (scenarioLogic != null && scenarioLogic.goalieController != null)
        {
            scenarioLogic.goalieController.gameObject.SetActive(true);
        }
        if (OnFirstScenarioInit != null)
            OnFirstScenarioInit();
        SetUpCareerScenarios();
        // A Career match past round 0 counts as a retake; for example round 1 gives true.
        var retaking = StageManager.pCurrentRound > 0 && StageManager.CurrentMatchType == MatchData.Type.Career;
        if (StageManager.CurrentMatchType != MatchData.Type.TurnBasedMultiplayer)
        {
            // Turn-based multiplayer skips this call; the others need defenderOutfit, so the
            // defender must have finished loading.
            scenarioLogic.Initialize(StageManager.Instance.GetScenarioData(), defenderOutfit.Outfit, retaking, false);
        }
        scenarioLogic.AcceptingSwipes = false;
        scenarioLogic.player.ShowBlobShadow(false);
    }

    /// <summary>
    /// For Career, clears the current round's scenario, failed and successful lists and copies its
    /// configured scenarios back in. The scenario count is _NumberOfShots for SHOOT rounds and the
    /// number of scenarios for the others; a round index past the list is left alone.
    /// </summary>
    private void SetUpCareerScenarios()
    {
        bool doingCareer = StageManager.CurrentMatchType == MatchData.Type.Career;
        if (doingCareer)
        {
            MatchData currDetail = StageManager.GetMatch(StageManager.CurrentMatchType);
            if (currDetail != null && currDetail._QuestData != null && currDetail._QuestData._RoundData != null)
            {
                List<RoundData> roundDataList = currDetail._QuestData._RoundData;
                if (roundDataList.Count > StageManager.pCurrentRound)
                {
                    RoundData currentRoundData = roundDataList[StageManager.pCurrentRound];
                    currentRoundData.pScenariosData.Clear();
                    currentRoundData.pFailedScenarios.Clear();
                    currentRoundData.pSuccessfulScenarios.Clear();
                    if (currentRoundData._Type == Quest_Type.SHOOT)
                    {
                        StageManager.pCurrentScenarioCount = currentRoundData._NumberOfShots;
                        //create some shots
                        for (int i = 0; i < currentRoundData._Scenarios.Count; i++)
                        {
                            currentRoundData.pScenariosData.Add(currentRoundData._Scenarios[i]);
                        }
                    }
                    else
                    {
                        StageManager.pCurrentScenarioCount = currentRoundData._Scenarios.Count;
                        currentRoundData.pScenariosData.AddRange(currentRoundData._Scenarios);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Precedence groups the test as (no data and a stage) or (a stage and a different name): no
    /// data destroys any stage, while data for the same stage keeps it. The camera is turned off
    /// either way.
    /// </summary>
    public void DestroyStage(MatchData inData = null)
    {
        if (inData == null && mLoadedStage != null || (mLoadedStage != null && inData.stage.ToString() != mLoadedStage.name))
        {
            mIsLoadingStage = false;
            // Destroy is deferred to the end of the frame, so mLoadedStage is set to null straight
            // away and checks in the same frame see no stage.
            Destroy(mLoadedStage);
            mLoadedStage = null;

            ResourceManager.Unload(mLoadedStagePath, false, true);

            ResourceManager.UnloadUnusedAssets();
        }
        
        if(mainCamera != null)
        {
            mainCamera.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Resets the timer flags and initialized, destroys the defender object, stops coroutines,
    /// audio and the goalkeeper, raises OnDeinit and removes the timer and pause-menu handlers.
    /// </summary>
    public void DeInitialize()
    {
        mDefender_Gender = "Male";

        _DefenderOutfitdata = null;
        mQuestTimerStarted = false;
        mQuestTimerFinished = false;
       initialized = false;
		if (defenderOutfit != null)
			Destroy(defenderOutfit.gameObject);

        // Career keeps its stage loaded so the next Career Initialize on the same stage can reuse
        // it.
        if (StageManager.CurrentMatchType != MatchData.Type.Career)
        {
            DestroyStage(null);
        }

        scenarioLogic.player.ShowBlobShadow(false);
        // CancelMatch clears MulliganInProgress and the low-time alarm before the remaining
        // teardown runs.
        CancelMatch();
        mStartClimaxShot = false;
        hud.mulliganPanel.HandleMulliganOnPress -= HandleMulliganPress;
        // Cancels any pending NewScenario or ending coroutine so it cannot run after teardown.
        StopAllCoroutines();
        matchCrowdAudio.DeInit();
        animationAudio.DeInit();
        powerupAudio.DeInit();
        lowTimeAlarmActive = false;
        AudioController.Stop("BlitzTimer");

        if (OnDeinit != null)
            OnDeinit();

        AudioController.Stop("IceballFreeze");

        scenarioLogic.goalieController.gameObject.SetActive(false);

        mTimer = 0;
        QuestTimer.OnTimerFinished -= OnQuesTimerFinished;
        PauseMenu.OnRestarting -= HandleOnContinueRound;
        QuestTimer.OnTimerUpdate -= OnQuestTimerUpdated;        
    }
    
    /// <summary>
    /// Does nothing until the match is initialized; scenario wrap-up runs before the two timers
    /// each frame.
    /// </summary>
    void Update()
    {
        if (!initialized)
            return;
            
        DoScenarioWrapUp();
        DoBlitzTimer();
        DoChallengeTimer();
    }
    
    /// <summary>
    /// Runs only for Blitz while QuestTimer.pStartTimer is set; the alarm starts once at five
    /// seconds left and stops at zero or below.
    /// </summary>
    void DoBlitzTimer()
    {

        if (StageManager.CurrentMatchType == MatchData.Type.Blitz)
        {
            if (QuestTimer.pStartTimer)
            {
                if (StageManager.matchStateData.TimeRemaining <= 5f)
                {
                    if (StageManager.matchStateData.TimeRemaining <= 0)
                    {
                        lowTimeAlarmActive = false;
                        AudioController.Stop("BlitzTimer");
                    }
                    else if (!lowTimeAlarmActive)
                    {
                        AudioController.PlaySFX("BlitzTimer", subLayer: AudioController.Layer.SFX);
                        lowTimeAlarmActive = true;
                    }
                }

                // When DeductBlitzTime returns true the match ends at once; matchEndingNow keeps
                // later frames from starting a second DelayedEndMatch, because that coroutine sets
                // it before its first wait.
                if ((!matchEndingNow && StageManager.matchStateData.DeductBlitzTime(Time.deltaTime)))
                {   
                    scenarioLogic.AcceptingSwipes = false;

                    StartCoroutine(DelayedEndMatch(0f));
                }              
            }
        }
    }

    /// <summary>
    /// Challenge counts down with realtimeSinceStartup, which ignores Time.timeScale, so slowed
    /// play still uses real time; for example ticks at 10.00 and 10.02 deduct 0.02 seconds.
    /// </summary>
    void DoChallengeTimer()
    {
        if (StageManager.CurrentMatchType == MatchData.Type.Challenge) 
        {
            if (StageManager.matchStateData.TimeRemaining <= 5f)
            {                          
                if (StageManager.matchStateData.TimeRemaining <= 0)
                {
                    lowTimeAlarmActive = false;
                    AudioController.Stop("BlitzTimer");
                }
                else if(!lowTimeAlarmActive){									
                    AudioController.PlayMusic("BlitzTimer");
                    lowTimeAlarmActive = true;
                }

            }

            if ((!matchEndingNow && StageManager.matchStateData.DeductBlitzTime(Time.realtimeSinceStartup - lastChallengeTime)))
            {                
                StartCoroutine(DelayedEndMatch(0f));
            }
            // Updated every frame, so each deduction covers only the time since the previous tick.
            lastChallengeTime = Time.realtimeSinceStartup;
        }
    }

    //QuestTimer callbacks
    void OnQuestTimerStarted()
    {
        mQuestTimerStarted = true;
    }

    /// <summary>
    /// Stores the timer value; a warning while the round is still incomplete clears
    /// mQuestTimerFinished so the coming timer end is handled.
    /// </summary>
    void OnQuestTimerUpdated(float inTimerValue, int inValue, bool inCollected, bool inWarning)
    {
        mTimer = inTimerValue;
        if (inWarning && !QuestManager.Instance.IsRoundComplete())
		{            
            mQuestTimerFinished = false;
        }
    }

    /// <summary>
    /// Handles the timer end once. Outside kick quests, with the quest unfinished and a countdown
    /// present, it stops the pending scenario, shows "times up" and waits for OnTimesUp; otherwise
    /// it goes straight to DisplayFinalUI.
    /// </summary>
    void OnQuesTimerFinished()
    {
        if (!mQuestTimerFinished)
        {
            AudioController.Stop("BlitzTimer");
            if (scenarioLogic != null && 
                scenarioLogic._Countdown != null && 
                !QuestManager.Instance.IsKickQuest() && 
                !QuestManager.Instance.IsQuestCompleted())
            {
                mQuestTimerFinished = true;
                StopCoroutine("NewScenario");
                scenarioLogic.AcceptingSwipes = false;
                // OnTimesUp removes this handler when it fires, so repeated timer ends do not
                // stack subscriptions.
                scenarioLogic._Countdown.OnTimesUpDone += OnTimesUp;
                scenarioLogic._Countdown.ShowTimesUp();
                if (mPauseBtnCollider != null)
                {
                    mPauseBtnCollider.gameObject.SetActive(false);
                }
            }
            else
            {
                DisplayFinalUI();
            }
        }
    }

    //Callbacks
    public void OnTimesUp()
    {        
        if(scenarioLogic != null && scenarioLogic._Countdown != null)
        { 
            scenarioLogic._Countdown.OnTimesUpDone -= OnTimesUp;
        }
        if(!matchEndingNow)
        {
            DisplayFinalUI();
        }
    }

    /// <summary>
    /// A completed quest either advances pCurrentRound and re-enters "Single Player" or ends the
    /// match; an incomplete one shows the round-fail or out-of-kicks screen after endMatchDelay.
    /// </summary>
    public void DisplayFinalUI()
    {
        if (QuestManager.Instance.IsQuestCompleted())
        {
            mQuestTimerFinished = true;
            if (QuestManager.Instance.CanStartNextRound())
            {
                ++StageManager.pCurrentRound;

                if (_FSM != null)
                {
                    _FSM.ChangeState("Single Player");
                }
            }
            else
            {
                StartCoroutine(DelayedEndMatch(0f));
            }
        }

        else
        {
            if (QuestManager.Instance.IsRoundBasedLevel())
            {
                StartCoroutine(ShowRoundFailed(endMatchDelay));
            }
            else
            {
                StartCoroutine(ShowOutOfKick(endMatchDelay));
            }
        }
    }

    /// <summary>
    /// Marks the timer as finished so no further scenario replays, then ends the match with no
    /// delay.
    /// </summary>
    void OnCloseOutOfKick()
    {
        mQuestTimerFinished = true;
        StartCoroutine(DelayedEndMatch(0f));
    }

    /// <summary>
    /// Clears the ending and retake flags and sets scenarioComplete, so the next Update's wrap-up
    /// queues a scenario while the countdown shows.
    /// </summary>
    void StartKicks()
    {
        AudioController.Stop("FTUETheme");
        if (scenarioLogic != null && scenarioLogic.matchCrowdAudio != null)
        {
            scenarioLogic.matchCrowdAudio.Initialize (StageManager.GetMatch (StageManager.CurrentMatchType));
        }

        hud.Show(true);

        matchEndingNow = false;
        MulliganInProgress = false;
        scenarioComplete = true;
        scenarioLogic.ShowCountDown();
    }

    /// <summary>
    /// Acts once per scenarioComplete and only while no ending or retake is under way. It either
    /// queues NewScenario or ends the match, then clears the flag.
    /// </summary>
    void DoScenarioWrapUp()
    {
        if (scenarioComplete && !matchEndingNow && !MulliganInProgress)
        {
            if(mQuestTimerStarted || StageManager.CurrentMatchType == MatchData.Type.TurnBasedMultiplayer)
            {
                // At the last index the list is shuffled and the index is set to -1 so
                // NewScenario's increment lands on 0; for example with 5 scenarios index 4 becomes
                // -1, then 0.
                if (StageManager.matchStateData.currentScenario >= StageManager.matchStateData.ScenariosPerMatch - 1)
                {
                    StageManager.matchStateData.currentScenario = -1;                    
                    Utilities.ShuffleList<ScenarioData>(StageManager.matchStateData.GetScenarios());
                }
            }
            // A running, unfinished quest timer keeps scenarios coming; without a timer they
            // continue until the last index. The coroutine is stopped before it starts again so
            // only one stays pending.
            if ((mQuestTimerStarted && !mQuestTimerFinished) || (!mQuestTimerStarted && StageManager.matchStateData.currentScenario < StageManager.matchStateData.ScenariosPerMatch - 1))
            {
                StopCoroutine("NewScenario");
                StartCoroutine("NewScenario");
            }
            else
			{
				
                // Blitz and Challenge are expected to end through their timers rather than reach
                // this point.
                CGDebug.Assert(StageManager.CurrentMatchType != MatchData.Type.Blitz && 
                    StageManager.CurrentMatchType != MatchData.Type.Challenge);
                EndMatchWithDelay();
            }

            scenarioComplete = false;
        }
    }

    /// <summary>
    /// Waits in real time, then, unless an ending has begun, advances the scenario index and hands
    /// the next scenario (or the climax shot) to ScenarioLogic. A retake in progress is consumed
    /// here instead of advancing.
    /// </summary>
    IEnumerator NewScenario()
    {
        yield return new WaitForSecondsRealtime(nextSequenceDelay);

        if (!matchEndingNow)
        {
            bool replaying = true;
            // Career outside kick quests stops replaying once the quest timer has finished.
            if (StageManager.CurrentMatchType == MatchData.Type.Career && !QuestManager.Instance.IsKickQuest())
            {
                if (mQuestTimerFinished)
                {
                    replaying = false;
                }
            }
            if (!MulliganInProgress)
            {
                if (replaying)
                {
                    if (mReplayTutorialLevel)
                    {
                        StageManager.matchStateData.currentScenario--;
                    }
                    StageManager.matchStateData.currentScenario++;
                    ScenarioData teammateLocations = null;
                    if (mStartClimaxShot)
                    {
                        // Falls back to a regular scenario when no climax shot is available.
                        teammateLocations = StageManager.Instance.GetClimaxShot();
                        if (teammateLocations == null)
                            teammateLocations = StageManager.Instance.GetScenarioData();
                    }
                    else
                    {
                        teammateLocations = StageManager.Instance.GetScenarioData();
                    }

                    scenarioLogic.Initialize(teammateLocations, null, false, mStartClimaxShot);
                }
            }
            else
            {
                MulliganInProgress = false;
            }
        }
    }

	/// <summary>
	/// Cancels the pending scenario, advances the index and turns off swipes on every call, even
	/// when an ending is already under way; only the first caller picks the ending path. Free kick
	/// uses a fixed 1 second, Career checks the quest result, and other types end after endDelay.
	/// </summary>
	public void EndMatchWithDelay(float endDelay = 2)
	{
        scenarioComplete = false;
        StopCoroutine("NewScenario");
        StageManager.matchStateData.currentScenario++;
        scenarioLogic.AcceptingSwipes = false;

        if (matchEndingNow)
        {
            return;
        }
        lowTimeAlarmActive = false;
        AudioController.Stop("BlitzTimer");

        if (StageManager.CurrentMatchType != MatchData.Type.Career && 
            StageManager.CurrentMatchType != MatchData.Type.FREEKICK)
        {
            StartCoroutine(DelayedEndMatch(endDelay));
        }
        else if (StageManager.CurrentMatchType == MatchData.Type.FREEKICK)
        {
            StartCoroutine(DelayedEndMatch(1f));
        }
        else
        {
            // The Career rules match DisplayFinalUI, except that this path hides the countdown and
            // uses endDelay.
            if (QuestManager.Instance.IsQuestCompleted())
            {
                scenarioLogic._Countdown.Hide(true);
                if (QuestManager.Instance.CanStartNextRound())
                {
                    ++StageManager.pCurrentRound;

                    if (_FSM != null)
                    {
                        _FSM.ChangeState("Single Player");
                    }
                }
                else
                {
                    StartCoroutine(DelayedEndMatch(endDelay));
                }
            }

            else
            {
                if (QuestManager.Instance.IsRoundBasedLevel())
                {
                    StartCoroutine(ShowRoundFailed(endDelay));
                }
                else
                {
                    StartCoroutine(ShowOutOfKick(endDelay));
                }
            }

        }

    }

    /// <summary>
    /// Removes defenders and teammates; when the ball, ghost ball and goalkeeper all exist, the
    /// ball's visibility is set to the opposite of disablePlayer, the ghost ball is hidden and the
    /// goalkeeper is moved to (-5000, -5000, -5000).
    /// </summary>
    public void DisableNPCnPlayer(bool disablePlayer = true)
    {
        scenarioLogic.RemoveDefendersAndTeammates();
        if (scenarioLogic.ball != null && scenarioLogic.player.ghostBall != null &&  scenarioLogic.goalieController != null)
        {
            scenarioLogic.ball.gameObject.SetActive(!disablePlayer);
            scenarioLogic.player.ghostBall.gameObject.SetActive(false);
            scenarioLogic.goalieController.gameObject.transform.position = new Vector3(-5000, -5000, -5000);
        }
    }

    /// <summary>
    /// Sets matchEndingNow on its first step, waits, tears down the crowd, actors and powerups,
    /// waits again and raises OnShowRoundFailUI; with endMatchDelay 2.5 that is 5 scaled seconds in
    /// all.
    /// </summary>
    IEnumerator ShowRoundFailed(float inDelay)
    {
        matchEndingNow = true;
        yield return new WaitForSeconds(inDelay);

        scenarioLogic.matchCrowdAudio.DeInit();
        DisableNPCnPlayer();
        DisablePowerUps();
        scenarioLogic._Countdown.Hide(true);

        Singleton<PlayerModelAligner>.Instance.SetPositionMode(PositionMode.FailMatch);
        AudioController.PlayVO(Sounds.MatchLoseVOs, false);
        AudioController.Stop("BlitzTimer");
        yield return new WaitForSeconds(inDelay);

        if (OnShowRoundFailUI != null)
            OnShowRoundFailUI();
    }

    /// <summary>
    /// Same two-wait sequence as ShowRoundFailed, with a null check on the crowd audio and a lose
    /// sound before OnShowOutOfKicks.
    /// </summary>
    IEnumerator ShowOutOfKick(float delay)
    {
        matchEndingNow = true;
        yield return new WaitForSeconds(delay);

        if(scenarioLogic.matchCrowdAudio != null)
        {
            scenarioLogic.matchCrowdAudio.DeInit();
        }
        scenarioLogic._Countdown.Hide(true);
        DisableNPCnPlayer();
        DisablePowerUps();
        Singleton<PlayerModelAligner>.Instance.SetPositionMode(PositionMode.FailMatch);
        AudioController.PlayVO(Sounds.MatchLoseVOs, false);
        AudioController.Stop("BlitzTimer");
        AudioController.PlaySFX("Stage_Lose");
        yield return new WaitForSeconds(delay);
        if (OnShowOutOfKicks != null)
            OnShowOutOfKicks();
    }

    protected void DisablePowerUps()
    {
        PowerupManager.Instance.DisableBoosterHighlight();
        hud.mulliganPanel.DisableMulligan();

        foreach (var slot in hud.powerUpPanel._PowerUpSlots)
        {
            slot.DisablePowerUpSlot();
        }
    }

	/// <summary>
	/// Sets matchEndingNow before waiting. If a retake begins during the wait, the flag is cleared
	/// and the match goes on; otherwise the final scenario closes and the result is submitted by
	/// match type.
	/// </summary>
	IEnumerator DelayedEndMatch(float delay)
	{
        matchEndingNow = true;
        yield return new WaitForSeconds(delay);
        
        
        if (MulliganInProgress)
        {
            matchEndingNow = false;
        }
        else
        {
            scenarioLogic.OnFinalScenarioOver();
            
            // The first-time flow finishes through FTUEManager and submits nothing.
            if (FTUEManager.Instance.isActive)
            {
                FTUEManager.Instance.FinishFTUE();
            }
            else
            {
                StageManager.UpdateOldMatchBalls();

                scenarioLogic._Countdown.Hide(true);

                if (StageManager.CurrentMatchType == MatchData.Type.Career)
                {
                    // Career submits through SubmitMatch, which raises OnMatchEnded itself, so
                    // SharedHandleSubmit does not raise it again for career matches.
                    SubmitMatch(StageManager.matchStateData.matchScoreRecord, HandleMatchSubmit);
                }
                else if (StageManager.CurrentMatchType == MatchData.Type.Challenge)
                {
                    // Challenge goes straight to the shared handler with success.
                    SharedHandleSubmit(true);
                }
                else if(StageManager.CurrentMatchType == MatchData.Type.Blitz)
                {
                    SubmitBlitz(StageManager.matchStateData.matchScoreRecord, HandleBlitzSubmit);
                }
                else if(StageManager.CurrentMatchType == MatchData.Type.FTUE || StageManager.CurrentMatchType == MatchData.Type.FREEKICK)
                {
                    SharedHandleSubmit(true);     
                }
            }
        }
        lowTimeAlarmActive = false;
        AudioController.Stop("BlitzTimer");
    }


    /// <summary>
    /// Animates the retake panel out only when DoMulligan reports that the retake started.
    /// </summary>
    void HandleMulliganPress(int price)
    {
        bool activate = DoMulligan(price);
        if (activate)
        {
            hud.mulliganPanel.AnimateMulliganOut();
        }
    }

	/// <summary>
	/// A kick ends any retake and resets the mulligan state; the retake panel animates out on the
	/// last scenario index and in otherwise, and bullet time stops. Career and Blitz kicks then go
	/// through DeductEnergy.
	/// </summary>
	void HandleOnKick()
	{
        if (!initialized)
            return;
        
        MulliganInProgress = false;
        StageManager.matchStateData.ResetMulligan();

        if (StageManager.matchStateData.currentScenario >= (StageManager.matchStateData.ScenariosPerMatch - 1))
        {
            hud.mulliganPanel.AnimateMulliganOut();
        }
        else
        {
            hud.mulliganPanel.AnimateMulliganIn();
        }
        scenarioLogic.EndBulletTime();

        // If the match is  Career or Blitz, deduct the stage lives once player Kicks
        if (StageManager.CurrentMatchType == MatchData.Type.Career ||
            StageManager.CurrentMatchType == MatchData.Type.Blitz)
        {
            DeductEnergy();
        }
	}
    
    /// <summary>
    /// Records energy use at most once per Initialize. Career needs lives data for the current
    /// match; Blitz stamps the next allowed play time.
    /// </summary>
    void DeductEnergy()
    {       
        BRADADEX.WebService.CampaignLevel data = StageManager.Instance.GetLivesForAllRounds(StageManager.currentMatch);
        // For Career
        if (data != null && StageManager.CurrentMatchType == MatchData.Type.Career)
        {
            RoundData roundData = QuestManager.Instance.GetRoundData();
            // After the tutorial match this acts only on the first scenario with no retakes
            // recorded, and only in round 0 or when the stage manager asks for a per-round
            // reduction, which it then clears.
            if (!mHasReducedEnergy && StageManager.currentMatch > 0
                && StageManager.matchStateData.currentScenario == 0
                && roundData.GetMulliganRecordCount() == 0)
            {
                if (StageManager.pCurrentRound == 0 || StageManager.pReduceEnergyForRound)
                {
                    mHasReducedEnergy = true;
                    StageManager.pReduceEnergyForRound = false;
                }
            }
            else if (StageManager.currentMatch == 0)
            {
                // On match 0, the first kick after the swipe tutorial marks "IsLevelStarted" as
                // complete.
                if (TutorialManager.Instance.IsTutorialComplete("TutorialSwipe_Saga") &&
                    !TutorialManager.Instance.IsTutorialComplete("IsLevelStarted") && !mHasReducedEnergy)
                {
                    mHasReducedEnergy = true;
                    Data.Persistent.MarkTutorialComplete("IsLevelStarted", false);
                }
                else
                {
                    if (!mHasReducedEnergy)
                        mHasReducedEnergy = true;
                }
            }
        }
        else if (StageManager.CurrentMatchType == MatchData.Type.Blitz && BlitzLogic.Instance != null &&
                 BlitzLogic.Instance._BlitzPreMatchLogic != null)
        {
            if (!mHasReducedEnergy)
            {
                BlitzLogic.Instance._BlitzPreMatchLogic.pFreeRound = false;

                mHasReducedEnergy = true;
                // "TournamentReplayTime" is in minutes with a default of 240, so the next play
                // time falls four hours after the current server time.
                DateTime nextTime = ServerTime.pCurrentTime.AddMinutes(GameDataConfig.GetInt("TournamentReplayTime", 240));
                if (BlitzLogic.Instance._BlitzPreMatchLogic.pCanPlay)
                {
                    UserData.AddData("NextPlayTime", nextTime.ToString());
                    BlitzLogic.Instance._BlitzPreMatchLogic.pCanPlay = false;
                }
            }
        }
    }

    /// <summary>
    /// Records the miss. In Career from match 1 on, outside a climax shot, it grants free retakes
    /// until the retake tutorial is complete, points the powerups at the ball, ghost ball and goal,
    /// and starts that tutorial.
    /// </summary>
    void HandleOnMiss(ScenarioLogic sl)
    {
        if (!initialized)
            return;

        StageManager.matchStateData.MissedKickResult();
        if (StageManager.CurrentMatchType == MatchData.Type.Career && 
            StageManager.currentMatch >= 1 && !mStartClimaxShot)
        {
            if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialRetake"))
            {
                PowerupManager.FreePowerUps(_FreeRetakePowerUps, inUpdate: true);
            }
            PowerupManager.Initialize(scenarioLogic.ball.transform, scenarioLogic.player.ghostBall.transform, scenarioLogic.goal.bottomCenter.position);
            TutorialManager.Instance.StartTutorial("TutorialRetake");
        }
    }

    /// <summary>
    /// Bonus for the next goal only; HandleOnGoal zeroes it after use.
    /// </summary>
    public static void SetScoreBonus(int inScoreBonus)
    {
        mScoreBonus = inScoreBonus;
    }

    /// <summary>
    /// In Career each goal marks at most one tutorial, the swipe tutorial first and the bend
    /// tutorial after it; the score then takes the one-time bonus.
    /// </summary>
    void HandleOnGoal(ScenarioLogic sl, float multiplier, Vector2 pos, int inScoreRangeIdx)
	{
        if (!initialized)
            return;
        
        if (StageManager.CurrentMatchType == MatchData.Type.Career)
        {
            if (!Singleton<TutorialManager>.Instance.IsTutorialComplete ("TutorialSwipe_Saga")) {
				Data.Persistent.MarkTutorialComplete ("TutorialSwipe_Saga", false);
			} else if (!Singleton<TutorialManager>.Instance.IsTutorialComplete ("TutorialBend")) {
				Data.Persistent.MarkTutorialComplete ("TutorialBend", false);
            }
            
        }
		StageManager.matchStateData.GoalKickResult(multiplier, pos, inScoreRangeIdx, mScoreBonus);
		mScoreBonus = 0;
		// The goal achievement is counted only when the "RestartBasicTutorials" key exists.
		if(UserData.HasKey("RestartBasicTutorials"))
			CGAchievementManager.SetAchievement (AchievementType.ScoreGoals, 1);

	}

    /// <summary>
    /// Sets the index two below the count so NewScenario's increment lands on the last scenario;
    /// with 5 scenarios the index goes to 3, then 4.
    /// </summary>
    public void ClimaxEffectComplete()
    {
        StageManager.matchStateData.currentScenario = StageManager.matchStateData.ScenariosPerMatch - 2;
        scenarioComplete = true;
    }

    /// <summary>
    /// Defers the check to a coroutine that first waits 0.1 seconds.
    /// </summary>
    void HandleOnScenarioComplete(ScenarioLogic sl, bool inClimaxShot, bool inGoal)
    {
        StartCoroutine(CheckForScenarioComplete(sl, inClimaxShot, inGoal));
    }

    /// <summary>
    /// SHOOT rounds store the kicks left as count - 1 - index (5 scenarios at index 2 leaves 2);
    /// other rounds store the last timer value.
    /// </summary>
    public void RecordData()
    {
        RoundData data = QuestManager.Instance.GetRoundData();
        if (data != null)
        {
            if (data._Type == Quest_Type.SHOOT)
            {
                data._KicksLeft = StageManager.matchStateData.ScenariosPerMatch - 1 - StageManager.matchStateData.currentScenario;
            }
            else
            {
                data._TimeLeft = mTimer;
            }
        }
    }

    /// <summary>
    /// For Career outside a climax shot, a completed round leads to the next round, a climax shot
    /// or the end; an incomplete round clears the climax flag. Other types except turn-based
    /// multiplayer just mark the scenario complete.
    /// </summary>
    IEnumerator CheckForScenarioComplete(ScenarioLogic sl, bool inClimaxShot, bool inGoal)
    {
        yield return new WaitForSeconds(0.1f);
        mReplayTutorialLevel = false;
        float inTime = 0.05f;
        if (StageManager.CurrentMatchType == MatchData.Type.Career && !mStartClimaxShot)
        {            
            if (QuestManager.Instance.IsRoundComplete())
            {
                // A completed round waits 0.5 seconds before the climax check instead of 0.05.
                inTime = 0.5f;
                if (QuestManager.Instance.CanStartNextRound())
                {
                    mQuestTimerFinished = true;
                    StartCoroutine(ShowObjectiveComplete());
                }
                else if ((QuestManager.Instance.IsKickQuest() &&
                          StageManager.matchStateData.currentScenario < StageManager.matchStateData.ScenariosPerMatch - 1) ||
                         Mathf.Round(mTimer) > 1)
                {
                    mStartClimaxShot = true;
                    RecordData();
                    StageManager.matchStateData.currentScenario++;
                }
                else
                {
                    RecordData();
                    scenarioComplete = true;
                }
            }
            else
            {
                mStartClimaxShot = false;
            }
            StartCoroutine(CheckForClimaxShot(inTime, inGoal));
        }
        else if (StageManager.CurrentMatchType != MatchData.Type.TurnBasedMultiplayer)
        {
            scenarioComplete = true;
        }
    }
    /// <summary>
    /// Raises OnClimaxActivated either way; without a climax shot, scenarioComplete is set here
    /// only while the round is still incomplete, since the completed-round paths set it themselves.
    /// </summary>
    IEnumerator CheckForClimaxShot(float inTime, bool inGoal)
    {
        yield return new WaitForSeconds(inTime);
        if (OnClimaxActivated != null)
            OnClimaxActivated(mStartClimaxShot);
        if (mStartClimaxShot)
        {
            scenarioLogic.StartClimaxShot();
        }
        else
        {
            if (!QuestManager.Instance.IsRoundComplete())
                scenarioComplete = true;
        }
    }

    /// <summary>
    /// After the 4.5-second panel the index is set to the last scenario, so the next wrap-up
    /// reaches EndMatchWithDelay, which advances the round because mQuestTimerFinished is already
    /// set.
    /// </summary>
    IEnumerator ShowObjectiveComplete()
    {
        scenarioLogic.ShowObjectiveCompletePanel();
        yield return new WaitForSeconds(3.5f + 1f);
        StageManager.matchStateData.currentScenario = StageManager.matchStateData.ScenariosPerMatch - 1;
        scenarioComplete = true;
    }

    /// <summary>
    /// Refreshes the stage info whatever the status, and stores the new match balls only on
    /// success.
    /// </summary>
    void HandleMatchSubmit(byte[] matchBalls, bool status)
    {
        StageManager.CurrentStageMatchInfo = PlayerIOManager.Database.GetStageData();
        if (status)
        {
            StageManager.Instance.newMatchBalls = matchBalls;
        }
        SharedHandleSubmit(status);
    }

    /// <summary>
    /// Passes success to the shared handler whatever the status.
    /// </summary>
    void HandleChallengeSubmit(bool status, List<PostBlitzUserData> userData)
    {
        SharedHandleSubmit(true);   
    }

    void HandleBlitzSubmit(bool status, List<PostBlitzUserData> userData)
    {
        StageManager.Instance.postBlitzUserData = userData;
        SharedHandleSubmit(status);
    }

    /// <summary>
    /// Hides the loading cursor; on failure it stops there, leaving the climax flag set and raising
    /// no event.
    /// </summary>
    void SharedHandleSubmit(bool status)
    {
        UiLoadingCursor.Show(false);
        
        if(!status)
        {
            return;
        }

        mStartClimaxShot = false;
        
        // Career is skipped here because SubmitMatch has already raised OnMatchEnded.
        if (OnMatchEnded != null && StageManager.CurrentMatchType != MatchData.Type.Career)
            OnMatchEnded();   	
    }

    /// <summary>
    /// No retake once the last scenario has been kicked; otherwise the match state decides.
    /// </summary>
    public bool CanMulligan()
    {
        if (StageManager.matchStateData.currentScenario == StageManager.matchStateData.ScenariosPerMatch - 1 && scenarioLogic.Kicked)
        {
            return false;
        }
        return StageManager.matchStateData.CanMulligan(scenarioLogic.Kicked);
    }


    /// <summary>
    /// Sets MulliganInProgress before anything else, which clears matchEndingNow; even a failed
    /// attempt leaves that flag false. On success it stops every coroutine, rewinds the match state
    /// and sets up the same scenario again.
    /// </summary>
    public void ActivateRetake(bool result)
    {
        MulliganInProgress = true;

        if (result)
        {
			QuestManager.Instance.QuestEventRetry ();

            // Stops any pending NewScenario or ending coroutine so it cannot overrun the retake.
            StopAllCoroutines();
            StageManager.matchStateData.DoMulligan(scenarioLogic.Kicked, scenarioLogic.GoalMissHappened);
            scenarioLogic.HandleOnRetake(scenarioLogic.pGoalHappened);
            scenarioLogic._LifeCountPanel.HandleOnRetake();
            
            scenarioLogic.Initialize(StageManager.Instance.GetScenarioData(), defenderOutfit.Outfit, false, false);
            matchCrowdAudio.DoRewind();
            CGAchievementManager.SetAchievement(AchievementType.FirstTimeBoosterUse, 1);
            CGAchievementManager.pInstance.SetAcquiredBooster(PowerupType.Retake);
        }
        else
        {
            MulliganInProgress = false;
        }

        if (result)
        {   
            hud.mulliganPanel.AnimateMulliganOut();
        }
    }

    /// <summary>
    /// The retake goes through the Retake booster, which calls ActivateRetake; true once the
    /// retake has started.
    /// </summary>
    bool DoMulligan(int price)
    {
        if (!CanMulligan())
        {
            return false;
        }
        PowerupManager.ActivatePowerup(PowerupType.Retake, price, false);
        // Read after activation, so this is true only if ActivateRetake ran and succeeded during
        // ActivatePowerup.
        return MulliganInProgress;
    }
    /// <summary>
    /// Clears the retake flag, cancels the scenario and stops the low-time alarm.
    /// </summary>
    public void CancelMatch()
    {
        MulliganInProgress = false;
        scenarioLogic.Cancel();

        lowTimeAlarmActive = false;
        AudioController.Stop("BlitzTimer");
    }
	
	/// <summary>
	/// Reports total goals and score to the quest system, starts the offline match calculation with
	/// the callback, and raises OnMatchEnded straight away rather than waiting for that callback.
	/// </summary>
	void SubmitMatch(MatchScoreRecord matchScoreRecord, Action<byte[], bool> statusCallback)
    {
		QuestManager.Instance.QuestEventTotalGoals (StageManager.matchStateData.goals);
		QuestManager.Instance.QuestEventTotalScore(matchScoreRecord.Score);
     
        OfflineServerCalculations.MatchFinish(statusCallback, matchScoreRecord);

        if (OnMatchEnded != null)
            OnMatchEnded();
    }

	/// <summary>
	/// Forwards the score record and callback to the blitz server's MatchFinish.
	/// </summary>
	public static void SubmitBlitz(MatchScoreRecord matchScoreRecord, System.Action<bool, List<PostBlitzUserData>> statusCallback)
    {   
        PlayerIOManager.BlitzServer.MatchFinish(statusCallback, matchScoreRecord);
    }

    public void MoveToNextScenario()
    {
        scenarioComplete = true;
    }

	/// <summary>
	/// Builds outfit data from a random avatar set of the current avatar's gender, leaving out the
	/// mannequin's shirt and one event shirt. Each piece is the first article whose exact type
	/// matches, so subclasses do not count, and a missing type leaves that field null.
	/// </summary>
	OutfitData GetRandomOutfitFromDefaultSet()
	{
		List<string> gearsToBeIgnored = new List<string>()
		{
			Mannequin.Instance.shirt.ID,
			"Event_Shirt_01",
		};
		
		string modelGender = AvatarManager.GetCurrentGender();
		var articles = CatalogueManager.GetRandomAvatarSet (modelGender == "Male", 
			gearsToBeIgnored.ToArray()); 
		
		return new OutfitData()
		{
			shirt = articles.Find((AbstractArticle id) => { return id.GetType() == typeof(Shirt); }) as Shirt,
			shoes = articles.Find((AbstractArticle id) => { return id.GetType() == typeof(Shoes); }) as Shoes,
			shorts = articles.Find((AbstractArticle id) => { return id.GetType() == typeof(Shorts); }) as Shorts,
			socks = articles.Find((AbstractArticle id) => { return id.GetType() == typeof(Socks); }) as Socks,
            _Gender = modelGender,
		};
	}

    public bool pScenarioComplete
    {
        get
        {
            return scenarioComplete;
        }
        set
        {
            scenarioComplete = value;
        }
    }
    public static string _StageName = string.Empty;
    /// <summary>
    /// Stores scenario - 1 so the next NewScenario increment lands on the requested index; for
    /// example 3 is stored as 2 and plays as 3. The defender outfit is reapplied and the flags let
    /// the next Update start it.
    /// </summary>
    public void LoadScenario(int scenario)
    {
        StageManager.matchStateData.currentScenario = scenario - 1;        
        scenarioLogic.InitDefenderOutfit(defenderOutfit.Outfit);  
        pScenarioComplete = true;
        matchEndingNow = false;
    }
}
