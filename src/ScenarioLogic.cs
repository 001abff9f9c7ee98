/*
 * Runs a single shot scenario in a Unity scene. It places the goalie, defenders, training dummies,
 * collectibles, obstacles and any player platform from a ScenarioData, plays the player's approach
 * with optional slowed "bullet time", opens swipe input through KickHandler, and turns the goal's
 * result into scoring, events and scenario completion. Control flows from Initialize through
 * DoInitialization and SetupScenario to StartPlayerApproach, which the one-shot mStartIntro flag
 * gates. Approach-complete and camera-state events then both call TryStartAcceptingSwipes, which
 * opens swipes through HandleOnCountDownDone. After kick impact, Goal's OnGoal and OnMiss events
 * reach HandleGoal and HandleMiss, and both pass through EndScenario, which latches the first
 * result. Defenders, collectibles and obstacles go back under pool parents between scenarios and
 * are reused by name, type or difficulty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SelneRa.SoccerHeroes.Gameplay.Avatar;
using UnityEngine;
using SelneRa;
using TalmeVia.GamePlay;

/// <summary>
/// Awake fetches KickHandler with GetComponent and subscribes to its event straight away, so this
/// attribute ensures the component is there; FlickInterpreter has no such guarantee, so
/// pFlickInterpreter is null when that component is absent.
/// </summary>
[RequireComponent(typeof(KickHandler))]
public class ScenarioLogic : BaseBehaviour 
{
    public UiObjectivePanel _ObjectivePanel;
    public CountDown _Countdown;
    public LifeCountPanel _LifeCountPanel;
    /// <summary>
    /// Shown through ShowObjectiveCompletePanel, which skips it when unassigned.
    /// </summary>
    public BonusPopUp _ObjectiveCompletePanel;

    /// <summary>
    /// Awake subscribes to this goal's OnGoodGoalViz without a null check, so it must be assigned
    /// before Awake runs.
    /// </summary>
    public Goal goal;
    /// <summary>
    /// Replaced by AvatarManager.pCurrentPlayer each time OnPlayerInitialized fires, and the
    /// approach and bullet-time handlers are attached to that instance.
    /// </summary>
    public PrototypePlayer player;
    public FieldCameraController cam;

    /// <summary>
    /// Seconds to wait before hiding the transition panel, both in ShowObjectivesPanel and on the
    /// FREEKICK and FTUE paths of DoInitialization.
    /// </summary>
    public float _ObjectivePanelDelay = 0.1f;

    public Transform _TeammatesParent;
    public Transform _DefendersParent;
    public Transform _CollectibleParent;
    public ObstaclesParent _ObstaclesParent;
    public GameObject _TrainingDummy;
    public GameObject _SeaPlayerPlatform;
    public GameObject _CliffPlayerPlatform;

    /// <summary>
    /// Scene templates found by tag in OnPlayerInitialized and deactivated there; CreateNewDefender
    /// clones them by gender.
    /// </summary>
    private GameObject maledefenderPrefab;
    private GameObject femaleDefenderPrefab;

    public GameObject _ContentObject;
    public GoalieController goalieController;
    public CrowdAudioController matchCrowdAudio;
    /// <summary>
    /// Seconds between kick impact and the forced miss raised by FailMissCountdown.
    /// </summary>
    public float goalTimeout = 1f;
    /// <summary>
    /// Latest time reported by QuestTimer through HandleQuestTimer; the timer branch of
    /// ShowClimaxEffects loops while it is above 1.
    /// </summary>
    private float mTimer = 0;
    public float ballTrailTime = 0.42f;
    /// <summary>
    /// Searched by obstacle type and difficulty to find a resource path when no cached obstacle of
    /// that kind is in the pool.
    /// </summary>
    public List<ObstcalesPath> _ObstaclesPath = new List<ObstcalesPath>();
    /// <summary>
    /// Both curves are sampled at the normalized bullet-time position and blended by
    /// data.gestureDifficulty in CalcWeightedAnimRate.
    /// </summary>
    public AnimationCurve btAnimRate_Easy;
	public AnimationCurve btAnimRate_Hard;
    public float bulletTimeScale = 0.05f;
    public float bulletTimeTransitionSpeed = 3f;
    /// <summary>
    /// Set when the player's bullet-time trigger fires and cleared on approach completion,
    /// initialization and Cancel; while it is set and the scenario has a bullet-time gesture,
    /// AcceptingSwipes reads false and Update keeps rescaling the animation speed.
    /// </summary>
    private bool isInBulletTime = false;
    public ShotFeedbackPanel shotFeedbackPanel;
    public Transform animatedBallRoot;
    public Camera screenShotCamera;
    public Hud hud;
    public ScenarioCamSettings _ScenariosCamSettings;
    public Vector3 _PostMatchCamPos = Vector3.zero;
    public Vector3 _PostMatchCamRotation = Vector3.zero;

    // Data
    private ScenarioData data;
    public MatchLogic _MatchLogic;
    public GameObject _ClimaxEffects;
    /// <summary>
    /// Waited twice for each converted kick or timer chunk during the climax, so each conversion
    /// takes two of these delays, for example 10 seconds at the default of 5.
    /// </summary>
    public float _ClimaxEffectsDelay = 5f;
    /// <summary>
    /// Seconds taken off the quest timer for each conversion in the timer branch of the climax.
    /// </summary>
    public int _SecondsPerMultiplier =3;
    /// <summary>
    /// Added to mStreakBonus for each conversion; with the default of 5, three remaining kicks give
    /// a bonus of 15.
    /// </summary>
    public int _ClimaxMultiplierPerShot = 5;
    /// <summary>
    /// Streak values that count as a bonus combo when a goal is reported to the crowd audio; only
    /// exact matches count.
    /// </summary>
    public int[] _BonusValues;
    /// <summary>
    /// Created once for the OverSea or SnowCliff stages, then moved and reactivated for each
    /// scenario, and hidden or destroyed by RemovePlayerPlatform.
    /// </summary>
    GameObject mPlayerPlatformParent;
    /// <summary>
    /// Cached child of the platform that the player's parent transform is attached to, so the
    /// player rides the platform.
    /// </summary>
    Transform mPlatform;

    // Kicking
    KickHandler kickHandler;
    FlickInterpreter flickInterpreter;
    /// <summary>
    /// When left empty in the inspector, OnPlayerInitialized fills it from the player's ball.
    /// </summary>
    public Rigidbody _BallRigidbody;//Added this to assign data from inspector, for MP Scenario blitz pre-loading 
    [HideInInspector]public Rigidbody ball {
        get
        {
            return _BallRigidbody;
        }
    }

    /// <summary>
    /// Set at the end of DoInitialization and cleared by Cancel; HandleGoal and HandleMiss ignore
    /// results while it is false, and Update only counts swipe time while it is true.
    /// </summary>
    bool initialized = false;
    /// <summary>
    /// These lists hold the objects placed for the current scenario, so the Remove methods can hand
    /// each one back to its pool parent or destroy it.
    /// </summary>
    List<GameObject> teammates = new List<GameObject>();
    List<GameObject> mCollectibleItems = new List<GameObject>();
    public List<GameObject> pCollectibleObjs { get { return mCollectibleItems; } }
    List<ScenarioObstacles> mObstacles = new List<ScenarioObstacles>();
    List<GameObject> defenders = new List<GameObject>();
    public ScenarioData pScenarioData { get {  ScenarioData dat = data; return dat; } }
    /// <summary>
    /// The static events are shared by every instance, and each event starts with an empty delegate
    /// so it can be raised without a null check.
    /// </summary>
    public static event System.Action<string, bool> OnScenarioStart = delegate { };
    public static event System.Action<bool> OnAcceptingSwipes = delegate { };
    public static event System.Action<ScenarioLogic, float, Vector2, int> OnGoal = delegate { };
    public static event System.Action<ScenarioLogic> OnMiss = delegate { };
    public event System.Action<ScenarioLogic, bool, bool> OnScenarioComplete = delegate { };
    public static event System.Action OnKick = delegate { };
    public static event System.Action<Collectibles> OnProcessCollectible = delegate { };
    public event System.Action<Defender> OnDefenderReady = delegate { };

  
    /// <summary>
    /// Length of the current player's approach animation, used to work out how long bullet time
    /// lasts.
    /// </summary>
    float currentApproachAnimLength;

    /// <summary>
    /// Set at kick impact and cleared by DoInitialization and Cancel; while it is set, swipes are
    /// refused and scrub updates are ignored.
    /// </summary>
    bool kicked = false;
    bool goalHappened = false;
    bool misshappened = false;
    /// <summary>
    /// Set together with goalHappened in EndScenario, but only Cancel clears it, so pGoalHappened
    /// keeps the last result through DoInitialization.
    /// </summary>
    bool mGoalHappened = false;
    bool mClimaxShot = false;

    /// <summary>
    /// True only for a Career scenario that showed the objective panel; StartPlayerApproach passes
    /// it to ShowCountDown, and TryStartAcceptingSwipes uses it for FTUE.
    /// </summary>
    bool mShowingObjective = false;
    /// <summary>
    /// Set when the camera enters MatchIntro, so that powerups get initialized on the next
    /// PreKickUnlocked state, after which it is cleared.
    /// </summary>
    bool mCamIntroHappened = false;
    /// <summary>
    /// Outside the climax this counts consecutive goals and a miss resets it; ShowClimaxEffects
    /// reuses it as the accumulated climax bonus.
    /// </summary>
    int mStreakBonus = 0;
    /// <summary>
    /// Effective swipe state saved when currency runs out and restored when it returns.
    /// </summary>
    bool mPreviousSwipeFlag = false;
    ScoringSystem mScoringSystem;
    /// <summary>
    /// Counts the goal's good-goal visual events; reset on each initialization.
    /// </summary>
    int goodGoalCount = 0;

    public Transform pPlayerPlatformParent
    {
        get { return (mPlayerPlatformParent != null) ? mPlayerPlatformParent.transform : null; }
    }
    public bool pGoalHappened
    {
        get
        {
            return mGoalHappened;
        }
    }
    GameObject mClimaxEffects = null;
    public KickHandler pKickHandler { get { return kickHandler; } }
    public FlickInterpreter pFlickInterpreter { get { return flickInterpreter; } }

    bool _acceptingSwipes = false;
    private bool ShouldDoBulletTime => (data == null) ? false : data.HasBulletTimeGesture;
    float animTimeWhenBulletTimeStarted = 0;
    float BulletTimeLength = 0;

    /// <summary>
    /// The fraction of bullet time already played: for example, bullet time that starts at
    /// animation time 1.2 of a 2.0 approach lasts 0.8, so at time 1.6 this is 0.5.
    /// </summary>
    float NormalizedBulletTimeStamp => TimeInBulletTime / BulletTimeLength;
    float TimeInBulletTime => player.AnimTime - animTimeWhenBulletTimeStarted;
    public bool Kicked => kicked;
    /// <summary>
    /// Writing this property sets both result flags to the same value; reading it is true when
    /// either flag is set.
    /// </summary>
    public bool GoalMissHappened {
        get => goalHappened || misshappened;
        set { goalHappened = misshappened = value; }
    }
    public bool GoalHappened {
        get => goalHappened;
        set { goalHappened = value; }
    }

    public bool Misshappened {
        get => misshappened;
        set { misshappened = value; }
    }

    public bool AcceptingSwipes {
        // Swipes count as open only if no kick has happened, no result is latched, the raw flag is
        // set, and the scenario is not in bullet time with a bullet-time gesture, so the raw
        // _acceptingSwipes can be true while this reads false.
        get => !kicked && !GoalMissHappened && _acceptingSwipes && (!ShouldDoBulletTime || !isInBulletTime);
        set {
            if (value)
            {
                // Panels are opened only on the first scenario of a match (currentScenario of 0 or
                // 1): Career opens both the powerup and lives panels, and the multiplayer and
                // FREEKICK types open neither.
                if(StageManager.matchStateData.currentScenario <= 1)
                {
                    if (StageManager.CurrentMatchType == MatchData.Type.Career)// Doing this to avoid reduction of Energy from hud if first scenario is retake.
                    {
                        hud.powerUpPanel.TogglePowerupPanelOpen(true);
                        hud.lifeCountPanel.ToggleLivesPanelOpen(true);
                    }
                    else if(StageManager.CurrentMatchType != MatchData.Type.RealTimeMultiplayer && StageManager.CurrentMatchType != MatchData.Type.TurnBasedMultiplayer && StageManager.CurrentMatchType != MatchData.Type.FREEKICK)//Disabling timer/powerUp As RTMP does not have referance of LifeCountPanel, & Hud.
                    {
                        hud.powerUpPanel.TogglePowerupPanelOpen(true);
                    }
                }
                // Restarts the delay during which HandleOnKickScrubUpdate ignores scrub updates
                // (its first 0.5 seconds).
                timeSinceAcceptingSwipes = 0;
                // The kick handler is initialized only when the data, ball, player, goal and goal
                // anchor are all present; otherwise the flag is still stored below but nothing is
                // initialized.
                if (data != null && ball != null && player != null && goal != null && goal.bottomCenter != null)
                    kickHandler.Initialize(ball, player.transform, player.GhostBallPosition, data.kickType == KickType.Header, false, goal.bottomCenter.position, this.player._BallRenderer);
            }
            else
            {
                kickHandler.Deinitialize();
            }
            // The raw flag is stored and OnAcceptingSwipes is raised on both paths, even when the
            // value has not changed.
            _acceptingSwipes = value;
            OnAcceptingSwipes(value);
        }
    }

    const float minTimeBeforeAudioScrub = 0.8f;

    DefenderOutfitData defenderOutfit;

    /// <summary>
    /// kickHandler has to be fetched before its OnKickDataReady is subscribed to; the camera
    /// subscription is skipped when cam is unassigned, but goal is used without a check.
    /// </summary>
    void Awake()
    {
        kickHandler = GetComponent<KickHandler>();
        flickInterpreter = GetComponent<FlickInterpreter>();

        AvatarManager.OnPlayerInitialized += OnPlayerInitialized;
        UiObjectivePanel.OnObjectiveUIClosed += StartPlayerApproach;
        kickHandler.OnKickDataReady += HandleOnKickDataReady;
        PrototypePlayer.OnKickImpactTrigger += HandlePlayerOnKickImpactTrigger;
        PowerupManager.OnOutOfCurrency += HandleOnOutOfCurrency;
        if (cam)
        {
            cam.OnFieldCamStateChange += HandleCameraOnStateChange;
        }
        Goal.OnGoal += HandleGoal;
        Goal.OnMiss += HandleMiss;
        QuestTimer.OnTimerUpdate += HandleQuestTimer;
        goal.OnGoodGoalViz += HandleOnGoodGoalViz;
        mScoringSystem = new ScoringSystem();
    }

    /// <summary>
    /// Removing each handler before adding it keeps a player from getting duplicate handlers when
    /// this event fires again for the same avatar.
    /// </summary>
    private void OnPlayerInitialized()
    {
        player = AvatarManager.pCurrentPlayer; 

        player.OnBulletTimeAnimTrigger -= HandleOnBulletTimeStart;
        player.OnApproachAnimationStart -= HandleOnApproachAnimationStart;
        player.OnApproachAnimationComplete -= HandleOnApproachComplete;
        player.OnBulletTimeAnimTrigger += HandleOnBulletTimeStart;
        player.OnApproachAnimationStart += HandleOnApproachAnimationStart;
        player.OnApproachAnimationComplete += HandleOnApproachComplete;

        player.Reset(false);
        WindManager.Instance.Init(player.ballRigidbody);

        // The scan only runs while a template is missing; if several defenders share a tag, the
        // last one found in the array wins.
        if (maledefenderPrefab == null || femaleDefenderPrefab == null)
        {
            Defender[] defenders = FindObjectsOfType<Defender>();
            for (int i = 0; i < defenders.Length; i++)
            {
                if (defenders[i].tag.Equals("Male"))
                {
                    maledefenderPrefab = defenders[i].gameObject;
                }
                else if (defenders[i].tag.Equals("Female"))
                {
                    femaleDefenderPrefab = defenders[i].gameObject;
                }
            }

            // The templates are deactivated so they do not show in the scene, and Unity clones of
            // inactive objects start inactive, which is why SetupScenario calls SetActive(true) on
            // every defender it places.
            if (maledefenderPrefab != null)
            {
                maledefenderPrefab.SetActive(false);
            }
            if (femaleDefenderPrefab != null)
            {
                femaleDefenderPrefab.SetActive(false);
            }
        }//Doing this incase player changes from Avatar selection screen

        if(_BallRigidbody == null)//To only add Rigidbody from inspector in MP Blitz scenario.
            _BallRigidbody = player.ballRigidbody;
    }

    /// <summary>
    /// Going out of currency saves the current effective AcceptingSwipes, which includes the
    /// kicked, result and bullet-time checks, and closes swipes; getting currency back reapplies
    /// that saved value through the setter.
    /// </summary>
    void HandleOnOutOfCurrency(bool inStatus)
    {
        if (!inStatus)
        {
            mPreviousSwipeFlag = AcceptingSwipes;
            AcceptingSwipes = inStatus;
        }
        else
        { 
            AcceptingSwipes = mPreviousSwipeFlag;
        }
    }

    /// <summary>
    /// Called both by the countdown event and directly by TryStartAcceptingSwipes; while the
    /// countdown is still running it returns and stays subscribed, and on a later call it
    /// unsubscribes and opens swipes.
    /// </summary>
    void HandleOnCountDownDone()
    {
        if (_Countdown != null)
        {
            if (_Countdown.IsCountingDown())
                return;
            _Countdown.OnCountDownDone -= HandleOnCountDownDone;
            // The pause button stays hidden during the climax shot.
            hud._PauseBtn.SetActive(!mClimaxShot);
        }
        // A climax shot activates the BonusShot powerup at the ball before opening swipes; for
        // turn-based matches, or when the match is ending, swipes are left closed here.
        if (mClimaxShot)
        {
            PowerupManager.ActivatePowerup(PowerupType.BonusShot, true, ball.transform, player.ImpactBone, goal.bottomCenter.position);
            AcceptingSwipes = true;
        }
        else if(!MatchLogic.pIsMatchingEndingNow && StageManager.CurrentMatchType != MatchData.Type.TurnBasedMultiplayer)//for TBMP.AcceptSwipe true will be handled in `HandleOnApproachComplete`
            AcceptingSwipes = true;
    }

    public void StartClimaxShot()
    {
        StartCoroutine(ShowClimaxEffects());
    }
    public void ShowObjectiveCompletePanel()
    {      
        if (_ObjectiveCompletePanel != null)
            _ObjectiveCompletePanel.ShowRoundComplete();
    }

    /// <summary>
    /// Clears the field, hides the player and moves the goalie to the same off-field position
    /// SetupScenario uses when no goalie is wanted, waits 3.5 seconds, then turns the remaining
    /// kicks or remaining time into bonus points before telling MatchLogic the climax is done.
    /// </summary>
    IEnumerator ShowClimaxEffects()
    {
        RemoveDefendersAndTeammates();
        RemoveCollectibles();
        RemoveBoats();
        player.gameObject.SetActive(false);
        goalieController.SetGoaliePosition(new Vector3(0, 0, -1000));
        ShowObjectiveCompletePanel();
        cam.SetState(FieldCameraController.State.ScenarioIntro);

        yield return new WaitForSeconds(3.0f);
        yield return new WaitForSeconds(0.5f);
        ScoreParticles3D scoreParticle3D = null;
        mClimaxEffects = Instantiate(_ClimaxEffects);

        if (mClimaxEffects != null)
        {
            scoreParticle3D = mClimaxEffects.GetComponent<ScoreParticles3D>();
        }
        mStreakBonus = 0;
        // Kick-quest branch: each pass uses up one scenario and one kick; for example, with 10
        // scenarios per match and currentScenario at 7 there are three passes, giving a bonus of
        // 15 and taking 30 seconds at the default values.
        if (QuestManager.Instance.IsKickQuest())//Objective is set to 0. Remaining shots will convert to points here.
        {
            // The loop stops only on exact equality, so it relies on currentScenario being no
            // greater than ScenariosPerMatch when it starts.
            while (StageManager.matchStateData.currentScenario != StageManager.matchStateData.ScenariosPerMatch)//Making sure we don't start to process points if match has ended on last scenario Kick. 
            {
                if (_LifeCountPanel != null)
                    _LifeCountPanel.PlayClimaxAnimations("Baloon");
                yield return new WaitForSeconds(_ClimaxEffectsDelay);
                StageManager.matchStateData.currentScenario++;
                _LifeCountPanel._KicksLeft--;
                mStreakBonus+=_ClimaxMultiplierPerShot;
                scoreParticle3D.SetValues(0, mStreakBonus, "Baloon");
                yield return new WaitForSeconds(_ClimaxEffectsDelay);
             
            }

        }
        else// Here objective is timer.
        {
            // Timer branch: nothing in this method lowers mTimer, so the loop ends only once
            // HandleQuestTimer receives a time of 1 or less after the timer has been reduced.
            while (mTimer > 1.0f)
            {
                if (_LifeCountPanel != null)
                    _LifeCountPanel.PlayClimaxAnimations("Baloon");
                yield return new WaitForSeconds(_ClimaxEffectsDelay);
                QuestManager.Instance.OnTimerCollected(-_SecondsPerMultiplier);
                mStreakBonus += _ClimaxMultiplierPerShot;
                scoreParticle3D.SetValues(0, mStreakBonus, "Baloon");
                yield return new WaitForSeconds(_ClimaxEffectsDelay);
            }
         
        }

        // The counters are hidden before MatchLogic is notified, on both branches.
        if (_LifeCountPanel != null)
            _LifeCountPanel.HideCounters();//Disabling LifePanel now.
        if (_MatchLogic != null)
            _MatchLogic.ClimaxEffectComplete();
    }

    /// <summary>
    /// With inStatus, this closes swipes and shows the countdown outside FTUE, Career and kick
    /// quests, or for Blitz; HandleOnCountDownDone is subscribed even when no countdown is shown.
    /// </summary>
    public void ShowCountDown(bool inStatus, bool inTimePurchased = false)
    {
        if (inStatus)
        {
            if (_Countdown != null)
            {
                AcceptingSwipes = false;
                if (StageManager.currentStage != Stage.FTUE && StageManager.CurrentMatchType != MatchData.Type.Career
                    && !QuestManager.Instance.IsKickQuest())
                {
                    hud._PauseBtn.SetActive(false);
                    _Countdown.ShowCountDown();
                }
                else if (StageManager.CurrentMatchType == MatchData.Type.Blitz)
                {
                    _Countdown.ShowCountDown();
                }
                if (_Countdown != null)
                    _Countdown.OnCountDownDone += HandleOnCountDownDone;
            }
        }

      if (StageManager.CurrentMatchType == MatchData.Type.Career)
      {
            if (inStatus)
            {
                // In Career the close above is undone at once if the approach has already
                // finished; otherwise swipes wait for HandleOnApproachComplete.
                AcceptingSwipes = approachComplete;
            }
            if(_LifeCountPanel != null)
            {
                // The world-tour counters are shown only for timer objectives.
                if (inStatus && !QuestManager.Instance.IsKickQuest())
                {
                    _LifeCountPanel.ShowingWorldTour(true, inTimePurchased);
                }
                else
                {
                    _LifeCountPanel.ShowingWorldTour(false, inTimePurchased);
                }
            }
      }   
    }

    /// <summary>
    /// Parameterless overload that treats the time as purchased.
    /// </summary>
    public void ShowCountDown()
    {
        ShowCountDown(true, true);
    }

    /// <summary>
    /// Always takes the first element until the list is empty, handing each object back to its pool
    /// parent so that GetDefender can find it again by name.
    /// </summary>
    public void RemoveDefendersAndTeammates()
    {
        while (teammates.Count > 0)
        {
            GameObject team = teammates[0];
            teammates.Remove(team);
            team.GetComponent<Teammate>().Deinitialize();
            if (_TeammatesParent != null)
            {
                team.transform.parent = _TeammatesParent;
            }
        }
        
        while (defenders.Count > 0)
        {
            GameObject defender = defenders[0];
            defenders.Remove(defender);
            Defender defCont = defender.GetComponent<Defender>();
            if (defCont != null)
            {
              defCont.Deinitialize();
            }
            if (_DefendersParent != null)
            {
                defender.transform.parent = _DefendersParent;
            }
        }
    }

    /// <summary>
    /// Destroys every pooled defender, including inactive ones; only objects with a Defender
    /// component are found, so training dummies, which SetupScenario handles as having none, stay
    /// in the pool.
    /// </summary>
    public void CleanUpDefenders()
    {
        if (_DefendersParent != null)
        {
            // Destroy defenders in offline
            Defender[] children = _DefendersParent.GetComponentsInChildren<Defender>(true);
            if (children != null)
            {
                for (int i = 0; i < children.Length; i++)
                {
                    Destroy(children[i].gameObject);
                }
            }
        }
    }

    /// <summary>
    /// One-shot gate: set when an approach is armed and cleared by the first StartPlayerApproach
    /// call that uses it, so repeated triggers such as closing the objective panel start only one
    /// approach.
    /// </summary>
    bool mStartIntro = false;
    /// <summary>
    /// Also subscribed to UiObjectivePanel.OnObjectiveUIClosed, which is how the deferred Career
    /// objective path finally starts the approach.
    /// </summary>
    public void StartPlayerApproach()
    {
        if (mStartIntro)
        {
            mStartIntro = false;

            ApproachStart();
            CameraOnStartScenario();
            ShowCountDown(mShowingObjective, false);
        }
    }

    public void StartApproach()
    {
        mStartIntro = true;
        StartPlayerApproach();
    }

    /// <summary>
    /// Rebuilds the scene from the stored data; this overload passes no climax flag, so mClimaxShot
    /// goes back to false, and doAppraoch set to false leaves the gate closed.
    /// </summary>
    public void SetupScenario(bool doAppraoch = true)
    {
        SetupScenario(data);
        mStartIntro = doAppraoch;
        StartPlayerApproach();
    }

    private void HandleOnGoodGoalViz()
    {
        goodGoalCount++;
    }

    void Start()
    {
        kickHandler.OnKickScrubUpdate += HandleOnKickScrubUpdate;
        ScoringSystem.LoadScoreSetup();
    }


    /// <summary>
    /// Null data is ignored; a null outfit keeps the previously stored outfit rather than clearing
    /// it.
    /// </summary>
    public void Initialize(ScenarioData newData, DefenderOutfitData defenderOutfit = null, bool showObjectiveUI = false, bool inClimaxShot = false)
    {
        if (newData == null)
        {
            return;
        }

        newData.GrabCamSettings(_ScenariosCamSettings._CamSettings);
        if (defenderOutfit != null)
        {
            this.defenderOutfit = defenderOutfit;
        }
        DoInitialization(newData, showObjectiveUI, inClimaxShot);
    }

    public void InitDefenderOutfit(DefenderOutfitData inOutfit)
    {
        if (inOutfit != null)
        {
            defenderOutfit = inOutfit;
        }
    }

    /// <summary>
    /// Stopping all coroutines cancels any pending FailMissCountdown, climax sequence or
    /// objective-panel delay from the previous scenario before the new one is set up.
    /// </summary>
    private void DoInitialization(ScenarioData newData, bool showObjectiveUI = false, bool inClimaxShot = false)
    {
        PowerupManager.Deinitialize();
        StopAllCoroutines();

        if (StageManager.CurrentMatchType != MatchData.Type.FREEKICK)
        {
            player.gameObject.SetActive(true);
            ball.gameObject.SetActive(true);
        }

        mStartIntro = true;
        // The objective UI is only honored in Career.
        showObjectiveUI &= StageManager.CurrentMatchType == MatchData.Type.Career;
        mShowingObjective = showObjectiveUI;
        if (StageManager.CurrentMatchType == MatchData.Type.RealTimeMultiplayer || StageManager.CurrentMatchType == MatchData.Type.Blitz)
        {
            SetupScenario(newData, inClimaxShot);
            StartPlayerApproach();
        }
        else if (StageManager.CurrentMatchType == MatchData.Type.FREEKICK)
        {
            player.gameObject.SetActive(true);
            ball.gameObject.SetActive(true);
            SetupScenario(newData, inClimaxShot);
            ApproachStart(); 
            CameraOnStartScenario();
            player.ghostBall.transform.position = player.GhostBallPosition;
        }
        else if (StageManager.CurrentMatchType == MatchData.Type.FTUE)
        {
            SetupScenario(newData, inClimaxShot);
            StartPlayerApproach();
        }
        else if (_ObjectivePanel != null && showObjectiveUI)
        {
            cam.SetupCamera(StageManager.currentStage);

            StartCoroutine(ShowObjectivesPanel());
            SetupScenario(newData, inClimaxShot);
            // do not start:
            // - CameraOnStartScenario()
            // - ApproachStart()
        }
        else
        {
            SetupScenario(newData, inClimaxShot);
        }


        if(StageManager.CurrentMatchType == MatchData.Type.FREEKICK || StageManager.CurrentMatchType == MatchData.Type.FTUE)
        {
            GuiManager.HideTransitionPanel(_ObjectivePanelDelay);
        }
        // These resets run after the branch above, so any swipe state it set is cleared and the
        // kick handler is deinitialized; swipes open again later through TryStartAcceptingSwipes.
        goodGoalCount = 0;
        AcceptingSwipes = false;
        GoalMissHappened = false;
        kicked = false;
        isInBulletTime = false;
        if(!showObjectiveUI && StageManager.CurrentMatchType == MatchData.Type.Career)
        {
            StartPlayerApproach();//Making sure to start appraoch only in career mode. In FTUE this event is taking player out of Angle.          
        }
        CrowdManager.Instance.ScenarioInitialized();
        // data has already been replaced by SetupScenario, so the event carries the new scenario's
        // name.
        OnScenarioStart(data.name, inClimaxShot);
        initialized = true;
        if (hud._TargetObjective != null && inClimaxShot)
        {
            hud._TargetObjective.HandleOnClimaxActivated(true);
        }
    }

    IEnumerator StartTutorial(string inTutName, float inDelay)
    {
        yield return new WaitForSeconds(inDelay);
        TutorialManager.Instance.StartTutorial(inTutName);
    }

    /// <summary>
    /// Waits the configured delay, hides the transition panel, then waits another 0.3 seconds
    /// before showing the objectives.
    /// </summary>
    IEnumerator ShowObjectivesPanel()
    {
        yield return new WaitForSeconds(_ObjectivePanelDelay);
        
        GuiManager.HideTransitionPanel();
        yield return new WaitForSeconds(0.3f);
        _ObjectivePanel.Show();

    }

    /// <summary>
    /// Only the first scenario after StageManager asks for a stage introduction gets MatchIntro;
    /// clearing the flag makes later scenarios use ScenarioIntro.
    /// </summary>
    void CameraOnStartScenario()
    {
        CGDebug.Assert(cam != null);
        if (cam != null && StageManager.Instance != null)
        {
            if (StageManager.shouldIntroduceStage)
            {
                cam.SetState(FieldCameraController.State.MatchIntro);
                StageManager.shouldIntroduceStage = false;
            }
            else
            {
                cam.SetState(FieldCameraController.State.ScenarioIntro);
            }
        }
    }

    /// <summary>
    /// With a pool parent, each obstacle goes back into _ObstaclesCached for SetUpObstacle to
    /// reuse; without one, it is destroyed.
    /// </summary>
    public void RemoveBoats()
    {
        while (mObstacles.Count > 0)
        {
            GameObject child = mObstacles[0].gameObject;
            if (_ObstaclesParent != null)
            {
                child.transform.parent = _ObstaclesParent.transform;
                _ObstaclesParent._ObstaclesCached.Add(mObstacles[0]);
            }
            else
            {
                Destroy(child);
            }
            mObstacles.Remove(mObstacles[0]);
        }
    }

    /// <summary>
    /// FREEKICK and a missing pool parent both destroy collectibles; otherwise they are reparented
    /// so SetUpCollectibles can match them by type name.
    /// </summary>
    public void RemoveCollectibles()
    {
        while (mCollectibleItems.Count > 0)
        {
            GameObject child = mCollectibleItems[0];
            mCollectibleItems.Remove(child);
            if (_CollectibleParent != null && StageManager.CurrentMatchType != MatchData.Type.FREEKICK)
            {
                child.transform.parent = _CollectibleParent;
            }
            else
            {
                Destroy(child);
            }
        }
    }

    /// <summary>
    /// Returns a pooled or new defender, or null, in which case SetupScenario skips the obstacle.
    /// Training dummies are refused outside Career, and in Career rounds whose quest data says they
    /// are not training rounds.
    /// </summary>
    private GameObject GetDefender(Vector3 inPos, Quaternion inRot, string inGender, ObstacleType type, int index)
    {
        if (ObstacleData.IsTypeDummy(type))
        {
            if (StageManager.CurrentMatchType != MatchData.Type.Career || (_MatchLogic.pMatchData._QuestData != null && !_MatchLogic.pMatchData._QuestData._RoundData[StageManager.pCurrentRound]._TrainingRound))
            {
                return null;
            }
        }
        if (_DefendersParent != null)
        {
            if (_DefendersParent.childCount > 0)
            {
                Transform p_Defender = null;
                if(ObstacleData.IsTypeDummy(type))
                {
                    for(int i = 0; i < _DefendersParent.childCount; ++i)
                    {
                        Transform child = _DefendersParent.GetChild(i);
                        if(child.name == type.ToString())
                        {
                            p_Defender = child;
                            break;
                        }
                    }
                }
                else
                {
                    // For example, the defender created for the obstacle at position 2 is named
                    // "2" and is reused for that slot in later scenarios.
                    Transform child = _DefendersParent.Find(index.ToString());
                    if (child != null)
                    {
                        p_Defender = child;
                    }
                }
                
                // A pooled object is reused only when its tag matches the requested gender;
                // otherwise a new one is created and the pooled one stays under the parent.
                if (p_Defender != null && p_Defender.tag.Equals(inGender))
                {// Reuse from pool
                    // Detaching takes it out of the pool parent's children, so the same object
                    // cannot be found twice.
                    p_Defender.transform.parent = null;
                    Transform playerModel = p_Defender.GetComponent<Defender>()._PlayerModel;
                    if (playerModel != null)
                    {
                        // The model's local offset and rotation are zeroed because they can differ
                        // after earlier play.
                        playerModel.transform.localPosition = Vector3.zero;
                        playerModel.transform.localRotation = Quaternion.Euler(Vector3.zero);
                    }
                    p_Defender.transform.position = inPos;
                    p_Defender.transform.rotation = inRot;
                    return p_Defender.gameObject;
                }
                else
                {// Instantiate new
                    return CreateNewDefender(inGender, inPos, inRot, type, index);
                }
            }
            else
            {// Instantiate new
                return CreateNewDefender(inGender, inPos, inRot, type,index); 
            }
        }
        return CreateNewDefender(inGender, inPos, inRot, type, index);
    }

    /// <summary>
    /// In Career, dummy types get the training dummy named after their type; every other type
    /// clones a gendered template named by index, and any gender other than "Male" uses the female
    /// template.
    /// </summary>
    private GameObject CreateNewDefender(string inGender, Vector3 inPos, Quaternion inRot, ObstacleType type, int index)
    {
        GameObject newDef = null;
        if (ObstacleData.IsTypeDummy(type) && StageManager.CurrentMatchType == MatchData.Type.Career)
        {
            newDef = Instantiate(_TrainingDummy, inPos, inRot);
            newDef.name = type.ToString();
        }   
        else
        {
            newDef = Instantiate((inGender == "Male") ? maledefenderPrefab : femaleDefenderPrefab, inPos, inRot);
            Transform playerModel = newDef.GetComponent<Defender>()._PlayerModel;
            newDef.name = index.ToString();
            if (playerModel != null)
            {
                playerModel.transform.localPosition = Vector3.zero;
                playerModel.transform.localRotation = Quaternion.Euler(Vector3.zero);
            }
        }
        
        return newDef;
    }

    /// <summary>
    /// Looks first for a cached obstacle with the same type and difficulty and takes it out of the
    /// cache; failing that, it loads asynchronously from the matching path, or does nothing if no
    /// path matches.
    /// </summary>
    void SetUpObstacle(ObstacleData od)
    {
        ScenarioObstacles cachedObs = _ObstaclesParent._ObstaclesCached.Find(delegate (ScenarioObstacles obs) { return obs._Type == od.type && obs._Difficulty == od._DefenderDifficulty; });
        if (cachedObs == null)
        {
            ObstcalesPath obsPath = _ObstaclesPath.Find(delegate (ObstcalesPath ob) { return ob._Type == od.type && ob._Difficulty == od._DefenderDifficulty; });
            if (obsPath != null)
            {
                // The ObstacleData is passed through as user data so OnObstacleLoaded can place
                // the instance.
                ResourceManager.Load(obsPath._Path, OnObstacleLoaded, ResourceManager.ResourceType.Object, od, true);
            }
        }
        else
        {
            _ObstaclesParent._ObstaclesCached.Remove(cachedObs);
            UpdateObstacles(cachedObs.gameObject, od);
        }
    }

    void OnObstacleLoaded(ResourceEvent inEvent, string inURL, System.Object inObject, System.Object inUserData)
    {
        if (inEvent == ResourceEvent.COMPLETE)
        {
            if (inObject != null)
            {
                GameObject newScenObj = GameObject.Instantiate(inObject as GameObject);
                ObstacleData od = (ObstacleData)inUserData;
                UpdateObstacles(newScenObj, od);   
            }
            else
            {
                CGDebug.LogError("Could not find data for " + inURL);
            }
        }
        else if (inEvent == ResourceEvent.ERROR)
        {
            CGDebug.LogError("Failed to load " + inURL);
        }
    }

    /// <summary>
    /// Detaches the obstacle, places it from the data and tracks it for RemoveBoats; boats and
    /// cliff obstacles get their lightmaps restored along with the stage and platform.
    /// </summary>
    void UpdateObstacles(GameObject inObj, ObstacleData inData)
    {
        inObj.transform.parent = null;
        inObj.transform.position = inData.position;
        inObj.transform.eulerAngles = inData.rotation;
        ScenarioObstacles obj = inObj.GetComponent<ScenarioObstacles>();
        mObstacles.Add(obj);
        if (inData.type == ObstacleType.Boat || inData.type == ObstacleType.CliffObstacles)
        {
            LightMapUtilities.RestoreAll(new GameObject[] { _MatchLogic.GetLoadedStage(), mPlayerPlatformParent, inObj });
        }
    }

    /// <summary>
    /// Only OverSea and SnowCliff stages have a platform; it is instantiated on the first call,
    /// then moved to this scenario's position and reactivated on every call.
    /// </summary>
    public void SetupSeaItems(ScenarioData inData)
    {
        if (StageManager.currentStage == Stage.OverSea || StageManager.currentStage == Stage.SnowCliff)
        {
            if (mPlayerPlatformParent == null)
            {
                GameObject loadRef = null;
                if (StageManager.currentStage == Stage.OverSea)
                {
                    loadRef = _SeaPlayerPlatform;
                }
                else if (StageManager.currentStage == Stage.SnowCliff)
                {
                    loadRef = _CliffPlayerPlatform;
                }
                mPlayerPlatformParent = GameObject.Instantiate(loadRef, inData._PlayerPlatformPosition, Quaternion.identity);
            }
            
            if (mPlayerPlatformParent != null)
            {
                LightMapUtilities.RestoreAll(new GameObject[] { mPlayerPlatformParent, _MatchLogic.GetLoadedStage() });
                mPlayerPlatformParent.transform.position = inData._PlayerPlatformPosition;
                if (mPlatform == null)
                {
                    mPlatform = Utilities.FindChildTransform(mPlayerPlatformParent, "PlayerPlatform_Gr");
                }
                if (mPlatform != null)
                {
                    // Attaches the player's parent transform under the platform child so the
                    // player moves with it; RemovePlayerPlatform undoes this.
                    player.transform.parent.transform.parent = mPlatform;
                }
                mPlayerPlatformParent.gameObject.SetActive(true);
                Animator anim = mPlayerPlatformParent.GetComponent<Animator>();
                // The platform animation is triggered only when a trigger name is supplied.
                if (anim != null && !string.IsNullOrEmpty(inData._PlatformAnimName))
                {
                    anim.SetTrigger(inData._PlatformAnimName);
                }
            }
        }
    }

    /// <summary>
    /// Puts the player's parent back under _ContentObject at the origin before hiding or destroying
    /// the platform; after DestroyImmediate, Unity's null comparison lets SetupSeaItems create a
    /// new one next time.
    /// </summary>
    public void RemovePlayerPlatform(bool inDestroy = true)
    {
        if (mPlayerPlatformParent != null)
        {
            player.transform.parent.transform.parent = _ContentObject.transform;
            player.transform.parent.transform.position = Vector3.zero;
            if (inDestroy)
            {
                DestroyImmediate(mPlayerPlatformParent, true);
            }
            else
            {
                mPlayerPlatformParent.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The order matters: the old platform is hidden and the old objects cleared before the new
    /// platform, goalie, collectibles, camera, player, wind and defenders are placed from newData.
    /// </summary>
    void SetupScenario(ScenarioData newData,bool inClimaxShot = false)
    {
        RemovePlayerPlatform(false);
        // When positionFixed is false, every goalie and defender position is shifted by this z
        // offset; for example, a goalie at z 10 ends up at z -43.
        float zOffset = newData.positionFixed ? 0f : -53f;
        var offset = new Vector3(0, 0, zOffset);
        
        data = newData;
        mClimaxShot = inClimaxShot;

        bool supriseMode = false;

        RemoveDefendersAndTeammates();
        RemoveCollectibles();
        RemoveBoats();
        SetupSeaItems(newData);
        if (StageManager.CurrentMatchType == MatchData.Type.Career)
        {
            MatchData[] matches = StageManager.GetMatches();
            // If the match list is missing or too short, the goalie is neither placed nor moved
            // away.
            if (matches != null && matches.Length > StageManager.currentMatch)
            {
                MatchData matchData = matches[StageManager.currentMatch];
                // A match override takes the match's goalie difficulty instead of the scenario's;
                // a difficulty of 0 or a climax shot sends the goalie off the field.
                int currentDifficulty = (matchData._OverridScenarioGoalieDifficulty) ? matchData.goalieDifficulty : data.goalieDifficulty;
                if (matchData != null && currentDifficulty > 0 && !supriseMode && !mClimaxShot)
                {
                    // The rotation's forward axis runs along the line from the offset player
                    // position to the offset goalie position.
                    goalieController.SetGoaliePosition(newData.goaliePos + offset, Quaternion.LookRotation((newData.goaliePos + offset) - (newData.playerPosition + offset), Vector3.up));                   
                    goalieController.SetGoalieDifficulty(currentDifficulty);
                    goalieController.Init(kickHandler);
                }
                else
                {
                    goalieController.SetGoaliePosition(new Vector3(0, 0, -1000));
                }
            }
            
            SetUpCollectibles(newData._CollectibleData);
        }
        else
        {
            if (newData.goalieDifficulty > 0 && !supriseMode)
            {
                goalieController.SetGoaliePosition(newData.goaliePos + offset, Quaternion.LookRotation((newData.goaliePos + offset) - (newData.playerPosition + offset), Vector3.up));
                goalieController.SetGoalieDifficulty(newData.goalieDifficulty);
                goalieController.Init(kickHandler);
            }
            else
            {
                goalieController.SetGoaliePosition(new Vector3(0, 0, -1000));
            }

        }

        // Turn-based matches set up collectibles too; Career did so above.
        if(StageManager.CurrentMatchType == MatchData.Type.TurnBasedMultiplayer)
        {
            SetUpCollectibles(newData._CollectibleData);
        }
        cam.SetupScenarioData(newData);
        player.SetPosition(newData.playerPosition, newData.lookAt, newData.goaliePos);
        // Wind direction and force are set relative to the camera transform.
        WindManager.Instance.SetWindDirectionAndForce(newData._WindForce, newData._WindAngle, this.cam.transform);

        if (!supriseMode)
        {
            int orderingNumber = 0;
            int finalApproachCounter = 0;
            
            // An outfit with no gender is given "Male", the same default used when there is no
            // outfit.
            if (defenderOutfit != null)
            {
                if (string.IsNullOrEmpty(defenderOutfit._Gender))
                {
                    defenderOutfit._Gender = "Male";
                } 
            }

            int playerIndex = 0;
            bool hasSecondApproach = false;
            // True when the scenario has more than one ApproachDefender, which tells each approach
            // defender which final target layout to use.
            hasSecondApproach = newData.obstacles.FindAll(e => e.type == ObstacleType.ApproachDefender).Count > 1;
            // playerIndex advances for every obstacle, including boats and skipped dummies, so
            // pool names stay tied to positions in the obstacle list.
            foreach (var item in newData.obstacles)
            {
                if (item.type == ObstacleType.Boat || item.type == ObstacleType.CliffObstacles)
                {
                    SetUpObstacle(item);
                }
                else
                {
                    // The rotation faces from the offset obstacle toward the player; GetDefender
                    // is given the origin because the real position is set after activation.
                    Quaternion rot = Quaternion.LookRotation(newData.playerPosition - (item.position + offset));
                    var defender = GetDefender(Vector3.zero, rot, (defenderOutfit != null) ? defenderOutfit._Gender : "Male", item.type, playerIndex);

                    if (defender != null)
                    {
                        defender.transform.parent = Singleton<ContentLoader>.Instance.contentParent;
                        Defender defenderController = defender.GetComponent<Defender>();
                        // orderingNumber counts every placed defender, dummies included; odd
                        // counts (1, 3, 5) get variation 0 and even counts get variation 1.
                        orderingNumber++;
                        if (defenderController != null)
                        {
                            if (item.type != ObstacleType.StrafingDefender && item.type != ObstacleType.MovingDefender)
                            {
                                int randomizedVariation = (orderingNumber % 2 != 0) ? 0 : 1;
                                defenderController.SetVariation(randomizedVariation);
                            }
                            else if (item.type == ObstacleType.StrafingDefender || item.type == ObstacleType.MovingDefender)
                            {
                                if (orderingNumber % 2 != 0)
                                {
                                    // This writes into the scenario's own obstacle data, so the
                                    // 0.7 starting position stays for later uses of the same data.
                                    item.normalizedPos = 0.7f;
                                }
                            }
                            if (item.type == ObstacleType.ApproachDefender)
                            {
                                // Approach defenders get targets 0, 1 and so on, in list order.
                                defenderController.SetFinalApproachTarget(finalApproachCounter, hasSecondApproach);
                                finalApproachCounter += 1;
                            }

                            // The defender is activated and announced before it is positioned and
                            // initialized with the obstacle data, outfit and index.
                            defender.SetActive(true);
                            OnDefenderReady(defender.GetComponent<Defender>());
                            defender.transform.position = item.position + offset;
                            defenderController.Initialize(item, item.moveDistance, item.normalizedPos, defenderOutfit, playerIndex);
                        }
                        else
                        {// Set Only position of Training Dummy 
                            defender.transform.position = item.position;
                            Animator anim = defender.GetComponentInChildren<Animator>();
                            if(anim != null)
                            {
                                anim.SetTrigger("Reset");
                                anim.SetInteger("AnimState", (int)item._DefenderDifficulty);
                            }
                            Transform stand = defender.transform.Find("MainBase");
                            if(stand != null)
                            {
                                stand.gameObject.SetActive(item._DefenderDifficulty == ObstaclesDifficulty.HARD);
                            }
                        }
                        defenders.Add(defender);
                    }
                }
                playerIndex++;
            }
        }
    }
    
    /// <summary>
    /// The shuffled copy is built every time but only placed in FREEKICK.
    /// </summary>
    public void SetCollectiblesForFreeKick()
    {
        List<CollectibleData> data = ShuffleCollectables();
        if (StageManager.CurrentMatchType == MatchData.Type.FREEKICK)
        {
            SetUpCollectibles(data);

        }
    }

    /// <summary>
    /// Builds copies of the scenario's collectibles, shuffles the original starting positions, and
    /// hands them back by index, so the same spots are used in a new order. When energy is full,
    /// each ENERGY entry takes the type and rewards of a random cash or game-currency entry, chosen
    /// 50/50; it stays ENERGY if the scenario has none of the chosen type.
    /// </summary>
    private List<CollectibleData> ShuffleCollectables()
    {
        List<CollectibleData> returnData = new List<CollectibleData>();
        if (data._CollectibleData != null && data._CollectibleData.Count > 0)
        {
            var copyPosList = new List<Vector3>();
            foreach (CollectibleData current in data._CollectibleData)//Obtaining collectibles in same position
            {
                // Store created copy of current object
                copyPosList.Add(current._StartingPosition);
                CollectibleData newCopyCollectible = new CollectibleData();
                newCopyCollectible._Type = current._Type;
                newCopyCollectible._Rewards = current._Rewards;
                newCopyCollectible._Speed = current._Speed;
                newCopyCollectible._MovementDirection = current._MovementDirection;
                newCopyCollectible._FloatingValues = current._FloatingValues;
                newCopyCollectible._Rewards = current._Rewards;
                returnData.Add(newCopyCollectible);
            }

            if (copyPosList != null && copyPosList.Count > 0)
            {
                Utilities.ShuffleList(copyPosList);//shuffle the same position
                for (var index = 0; index < returnData.Count; index++)//Shuffling Collectibles
                {
                    if (EnergyManager.GetInstance().pHasFullEnergy)//replace energy with other collectibles
                    {
                        if (returnData[index]._Type == CollectibleType.ENERGY)//replace energy with other collectibles
                        {
                            // Random.Range with integer bounds excludes the upper bound, so this
                            // gives 0 or 1.
                            int rand = UnityEngine.Random.Range(0, 2);
                            CollectibleData energyCollectible = null;
                            if (rand == 1)//swap with cerdit
                            {
                                energyCollectible = GetRandomCollectData(CollectibleType.CASH_CURRENCY);
                                if (energyCollectible != null)
                                {
                                    returnData[index]._Type = energyCollectible._Type;
                                    returnData[index]._Rewards = energyCollectible._Rewards;
                                }
                            }
                            else//swap with gold 
                            {
                                energyCollectible = GetRandomCollectData(CollectibleType.GAME_CURRENCY);
                                if (energyCollectible != null)
                                {
                                    returnData[index]._Type = energyCollectible._Type;
                                    returnData[index]._Rewards = energyCollectible._Rewards;
                                }
                            }
                        }
                    }
                    returnData[index]._StartingPosition = copyPosList[index];
                }
            }
        }
        return returnData;
    }

    /// <summary>
    /// Picks uniformly among the scenario collectibles of the given type, or returns null when
    /// there are none.
    /// </summary>
    private CollectibleData GetRandomCollectData(CollectibleType inType)
    {
        List<CollectibleData> randomTypeList = new List<CollectibleData>();
        if (data._CollectibleData != null && data._CollectibleData.Count > 0)
        {
            foreach (CollectibleData current in data._CollectibleData)
            {
                if (current._Type == inType)
                {
                    randomTypeList.Add(current);
                }
            }
            if (randomTypeList.Count > 0)
            {
                return randomTypeList[UnityEngine.Random.Range(0, randomTypeList.Count)];
            }
        }
        return null;
    }

    /// <summary>
    /// In Career, the first collectible's type is overwritten with the round's first collect
    /// target, which changes the list passed in. Entries whose quest target is already met are
    /// skipped, as are energy, bottles, studs and target boards that have no quest entry; each
    /// remaining entry reuses a pooled object of the same type name or is loaded.
    /// </summary>
    void SetUpCollectibles(List<CollectibleData> inCollectiblesData)
    {
        if (inCollectiblesData != null)
        {
            CGQuestData qData = null;
            if (StageManager.CurrentMatchType == MatchData.Type.Career)
            {
                MatchData[] matches = StageManager.GetMatches();
                if (matches != null && matches.Length > StageManager.currentMatch)
                {
                    qData = matches[StageManager.currentMatch]._QuestData;
                }
            }
            if (qData != null && inCollectiblesData.Count >= 1 && qData._RoundData[StageManager.pCurrentRound]._CollectData != null && qData._RoundData[StageManager.pCurrentRound]._CollectData.Count >= 1)
            {
                inCollectiblesData[0]._Type = qData._RoundData[StageManager.pCurrentRound]._CollectData[0].collectibleType;
            }

            foreach (CollectibleData data in inCollectiblesData)
            {
                var inData = data; //To avoid access to modified closure error
                QuestCollectData questCollectData = null;
                if (qData != null && qData._RoundData[StageManager.pCurrentRound]._CollectData != null)
                {
                    questCollectData = qData._RoundData[StageManager.pCurrentRound]._CollectData.Find(delegate (QuestCollectData p) { return p.collectibleType == inData._Type; });
                    // For example, a target of 3 with 3 already collected skips that collectible.
                    if (questCollectData != null &&
                        questCollectData.GetCollectCount() >= questCollectData.collectCount)
                    {
                        continue;
                    }
                }
                if (questCollectData == null)
                {
                    if (inData._Type == CollectibleType.ENERGY || inData._Type == CollectibleType.DRINK_BOTTLE
                       || inData._Type == CollectibleType.STUDS || inData._Type == CollectibleType.TARGET_BOARD) // Dont auto collect energy , bottles and studs
                    {
                        continue;
                    }
                }

                if (_CollectibleParent != null)
                {
                    if (_CollectibleParent.childCount > 0)
                    {
                        bool objectFound = false;
                        for (int i = 0; i < _CollectibleParent.childCount; i++)
                        {
                            // Pooled collectibles are named after their type in
                            // OnCollectibelLoaded; ProcessCollectible detaches the match, so the
                            // next entry of the same type finds another object or loads a new one.
                            if (inData._Type.ToString().Equals(_CollectibleParent.GetChild(i).name))
                            {
                                objectFound = true;
                                ProcessCollectible(_CollectibleParent.GetChild(i).gameObject, inData);
                                break;
                            }
                        }
                        if (!objectFound)
                        {
                            LoadCollectible(inData);
                        }
                    }
                    else
                    {
                        LoadCollectible(inData);
                    }
                }
                else
                {
                    LoadCollectible(inData);
                }
            }
        }
    }

    /// <summary>
    /// Types with no bundle path are not loaded.
    /// </summary>
    void LoadCollectible(CollectibleData inData)
    {
        string assetPath = QuestManager.Instance.GetBundlePathByType(inData._Type);
        if (!string.IsNullOrEmpty(assetPath))
        {
            ResourceManager.Load(assetPath, OnCollectibelLoaded, ResourceManager.ResourceType.Object, inData, true);
        }
    }

    void HandleQuestTimer(float inTime, int inValue, bool inBoolean, bool inWarning)
    {
        mTimer = inTime;
    }

    void OnCollectibelLoaded(ResourceEvent inEvent, string inURL, System.Object inObject, System.Object inUserData)
    {
        if (inEvent == ResourceEvent.COMPLETE)
        {
            if (inObject != null)
            {
                GameObject newScenObj = GameObject.Instantiate(inObject as GameObject);
                CollectibleData data = (CollectibleData)inUserData;
                newScenObj.name = data._Type.ToString();
                ProcessCollectible(newScenObj, data);
            }
            else
            {
                CGDebug.LogError("Could not find data for " + inURL);
            }
        }
        else if (inEvent == ResourceEvent.ERROR)
        {
            CGDebug.LogError("Failed to load " + inURL);
        }
    }

    /// <summary>
    /// Detaches, activates and tracks the object for RemoveCollectibles. Career and turn-based
    /// matches initialize the root Collectibles component with QuestManager's callback; FREEKICK
    /// initializes every Collectibles component in the children, but only when the root has none;
    /// other cases get no initialization.
    /// </summary>
    void ProcessCollectible(GameObject inObj, CollectibleData inData)
    {
        inObj.transform.parent = null;
        inObj.SetActive(true);
        mCollectibleItems.Add(inObj);
        Collectibles colComp = inObj.GetComponent<Collectibles>();
        if (colComp != null)
        {
            if ((StageManager.CurrentMatchType == MatchData.Type.Career) ||
                StageManager.CurrentMatchType == MatchData.Type.TurnBasedMultiplayer)
            {
                colComp.Init(inData, QuestManager.Instance.ItemCollected, this);
                OnProcessCollectible(colComp);
            }
        }
        else if (StageManager.CurrentMatchType == MatchData.Type.FREEKICK)
        {
            Collectibles [] arr = inObj.GetComponentsInChildren<Collectibles>();
            for(int i = 0 ; i < arr.Length; i++)
            {
                arr[i].Init(inData, FreeKickManager.Instance.ItemCollected, this);
                OnProcessCollectible(arr[i]);
            }
        }
    }

    /// <summary>
    /// Resets all per-scenario state, returns pooled objects, and deinitializes the goalie,
    /// powerups and goal; the powerup panel is closed from the third miss on.
    /// </summary>
    public void Cancel()
    {
        if(StageManager.matchStateData.misses >= 3)//we disable hud panel on 3rd miss due to level restart.
        {
            hud.powerUpPanel.TogglePowerupPanelOpen(false);
        }

        StopAllCoroutines();
        isInBulletTime = false;
        kicked = false;
        GoalMissHappened = false;
        initialized = false;
        mGoalHappened = false;
        // Setting this to false also deinitializes the kick handler.
        AcceptingSwipes = false;
        RemoveDefendersAndTeammates();
        RemoveCollectibles();
        RemoveBoats();
        goalieController.DeInit("Scenario Cancel");
        player.Reset(false);
        PowerupManager.Deinitialize();
        goal.Deinitialize();
        ResetScoringSystem();
        // The static pending multiplier is cleared so it does not carry into the next scenario.
        mScoreMultiplier = 0;
        mStreakBonus = 0;
        if (mClimaxEffects != null)
        {
            Destroy(mClimaxEffects);
        }
    }

    /// <summary>
    /// Hands the retake and its goal flag to the scoring system, then refreshes the HUD with the
    /// result.
    /// </summary>
    public void HandleOnRetake(bool inGoalHappened)
    {
        mScoringSystem.OnShotRetake(inGoalHappened);
        hud.OnPlayerShotCompleted(mScoringSystem, true);
    }

    void HandleOnKickScrubUpdate(float obj)
    {
        // Scrub updates are ignored for the first half second of accepting swipes and once the
        // ball has been kicked.
        if (timeSinceAcceptingSwipes < 0.5f || kicked)
            return;
        player.SetScrubGoal(obj);
        matchCrowdAudio.UpdateCrowdPitch(obj);
    }

    public void SetAnimationSpeeds(float speed)
    {
        player.AnimSpeed = speed;
    }

    /// <summary>
    /// Grows only while the scenario is initialized and the effective AcceptingSwipes is true.
    /// </summary>
    float timeSinceAcceptingSwipes = 0f;
    private void Update()
    {
        if (initialized && AcceptingSwipes)
        {
            timeSinceAcceptingSwipes += Time.deltaTime;
        }

        DoApproachBulletTime();
    }


    /// <summary>
    /// While the ball is in flight with no result and no multi-ball or magnet powerup, a ball that
    /// has stopped or is moving back while still short of the goal's z plane is reported as a miss
    /// with code 1; for example, a goal at z 20 and a ball at z 15 with z velocity -0.1.
    /// </summary>
    void FixedUpdate()
    {
        if (kicked && !GoalMissHappened
            && !PowerupManager.PowerupIsActive(PowerupType.MagnetBall)
            && !PowerupManager.PowerupIsActive(PowerupType.MultiBall)
            && !PowerupManager.PowerupIsActive(PowerupType.MultiBallCurveCone))
        {
            if (ball.velocity.z <= 0 )
            {
                if(ball.position.z < goal.bottomCenter.position.z )
                {
                    goal.TriggerMissHelper(1);
                }
            }
        }
    }

    /// <summary>
    /// The ball is kinematic during the approach so it stays put until
    /// HandlePlayerOnKickImpactTrigger turns physics back on.
    /// </summary>
    void ApproachStart()
    {
        ball.isKinematic = true;

        player.ResetAndStart(data.kickType, false);
        SetAnimationSpeeds(1.0f);
    }

    void HandleOnApproachAnimationStart(float len, PrototypePlayer playerApproached)
    {
        approachComplete = false;
        var isTurnBasedMatch = StageManager.CurrentMatchType == MatchData.Type.TurnBasedMultiplayer;
        // Turn-based matches do not record the length, and neither do events from a player other
        // than the current one.
        if (!isTurnBasedMatch && playerApproached == player)
        {
            currentApproachAnimLength = len;
        }
    }

    /// <summary>
    /// Once the swipe has produced kick data, the player takes over the kick, the goalie reacts and
    /// no further flicks are accepted.
    /// </summary>
    void HandleOnKickDataReady(KickData kickData)
    {
        player.FlickKickTakeover(false, string.Empty);
        goalieController.PlayerKicked();

        kickHandler.StopNewFlicks();
    }

    /// <summary>
    /// The ball is made non-kinematic before ApplyKickImpact because Unity ignores forces on
    /// kinematic rigidbodies; kicked is set and the timeout started before the impact is applied.
    /// </summary>
    void HandlePlayerOnKickImpactTrigger()
    {
        TalmeVia.GamePlay.SwipeTracker.pShowTrail = false;
        TalmeVia.GamePlay.SwipeTracker.DisableTrail();
        ball.isKinematic = false;
        PowerupManager.Instance._HasCompletedApproachAnimation = false;
        TrailRenderer trail = ball.GetComponent<TrailRenderer>();
        trail.enabled = true;
        trail.time = ballTrailTime;
        matchCrowdAudio.UpdateCrowdPitch(1);
        PowerupManager.DisablePurchasing();
        QuestTimer.pStartTimer = true;
        if (hud.gameObject.activeInHierarchy)
        {
            hud.powerUpPanel.DisablePowerUpSlot();
        }

        kicked = true;
        goal.SetKickedState(kicked);
        PowerupManager.HandleOnKick();
        StartCoroutine(FailMissCountdown());

        // kick swipe created all info, start the ball.
        kickHandler.ApplyKickImpact();
        cam.SetState(FieldCameraController.State.PostKick);
        OnKick();
    }

    /// <summary>
    /// Freezes the player at the end of the approach and prepares powerups and the goal.
    /// Bullet-time audio starts here only when there is no gesture, because otherwise
    /// HandleOnBulletTimeStart has already started it.
    /// </summary>
    void HandleOnApproachComplete(PrototypePlayer playerCompleted)
    {
        // stops the idle anims
        SetAnimationSpeeds(0);

        if(!data.HasBulletTimeGesture)
            matchCrowdAudio.StartBulletTimeAudio();
        if (!mClimaxShot && StageManager.CurrentMatchType == MatchData.Type.Career)
        {
            hud.powerUpPanel.UpdateAllPowerUpSlots();
        }
        // Powerups are initialized here only if the camera has already reached PreKickUnlocked or
        // ScenarioIntro; otherwise HandleCameraOnStateChange does it.
        if(cam.GetState() == FieldCameraController.State.PreKickUnlocked || cam.GetState() == FieldCameraController.State.ScenarioIntro)
        {
            PowerupManager.Initialize(ball.transform, player.ghostBall.transform, goal.bottomCenter.position);
            PowerupManager.Instance._HasCompletedApproachAnimation = true;
        }

        // FTUE forces the powerup panel open on scenario 4.
        if (StageManager.currentStage == Stage.FTUE && StageManager.Instance._matchStateData.currentScenario == 4)
        {
            if (!hud.powerUpPanel.gameObject.activeSelf)
            {
                hud.powerUpPanel.gameObject.SetActive(true);
                hud.powerUpPanel.TogglePowerupPanelOpen(true);
            }
        }

        approachComplete = true;
        // The kick handler measures swipes from the ghost-ball position the approach ended at.
        kickHandler.pBallInitialPosition = player.GhostBallPosition;

        TryStartAcceptingSwipes();
        TalmeVia.GamePlay.SwipeTracker.pShowTrail = true;
        isInBulletTime = false;
        ball.GetComponent<TrailRenderer>().time = 0;
 
        goal.Initialize();
    }

    /// <summary>
    /// The camera and the approach each call TryStartAcceptingSwipes, so whichever finishes last
    /// opens input.
    /// </summary>
    void HandleCameraOnStateChange(FieldCameraController.State inState)
    {
        if (inState == FieldCameraController.State.PreKickUnlocked || inState == FieldCameraController.State.ScenarioIntro)
        {
            TryStartAcceptingSwipes();
        }
        else if(inState == FieldCameraController.State.MatchIntro)
        {
            mCamIntroHappened = true;
        }
        if (mCamIntroHappened)
        {
            if(inState == FieldCameraController.State.PreKickUnlocked)
            {
                if(!PowerupManager.Initialized)
                {
                    PowerupManager.Initialize(ball.transform, player.ghostBall.transform, goal.bottomCenter.position);
                }
                mCamIntroHappened = false;
            }
        }
    }

    /// <summary>
    /// Needs swipes closed, the approach finished and the camera at PreKickUnlocked. Kick quests
    /// with a countdown open input at once, timer quests wait for the approach to complete, and
    /// FTUE opens it when the objective was shown. The camera then locks, so later calls fail the
    /// state check until it unlocks again.
    /// </summary>
    void TryStartAcceptingSwipes()
    {
        if (!_acceptingSwipes && !player.IsApproaching && cam.GetState() == FieldCameraController.State.PreKickUnlocked)
        {
            if ((_Countdown != null && StageManager.currentStage != Stage.FTUE && QuestManager.Instance.IsKickQuest()) ||
                (approachComplete && !QuestManager.Instance.IsKickQuest()))//Don't want to show countdown for first scenario in FTUE 
            {
                HandleOnCountDownDone();
            }
            else if (StageManager.currentStage == Stage.FTUE && mShowingObjective)
            {
                HandleOnCountDownDone();
            }

            cam.SetState(FieldCameraController.State.PreKickLocked);
        }
    }

    void DoSetItemPowerups(string[] freePowerups)
    {
        if (freePowerups != null)
        {
            foreach (string name in freePowerups)
            {
                // Enum.Parse throws for a name that is not a PowerupType member.
                PowerupType type = (PowerupType)Enum.Parse(typeof(PowerupType), name);
                PowerupManager.ActivatePowerup(type, 0, true);
            }
        }
    }

    /// <summary>
    /// Runs every frame, but only changes the speed during bullet time in scenarios with a gesture.
    /// </summary>
    void DoApproachBulletTime()
    {
        if (initialized && data != null && data.HasBulletTimeGesture && isInBulletTime)
        {
            float animRate = CalcWeightedAnimRate();
            SetAnimationSpeeds(animRate);
        }
    }

    /// <summary>
    /// Blends the two curves linearly by difficulty; for example, with difficulty 0.25, an easy
    /// rate of 0.4 and a hard rate of 0.1, the result is 0.4 × 0.75 + 0.1 × 0.25 = 0.325.
    /// </summary>
    float CalcWeightedAnimRate()
    {
        // weight the from/too between two anim curves
        float curve1Rate = btAnimRate_Easy.Evaluate(NormalizedBulletTimeStamp);
        float curve2Rate = btAnimRate_Hard.Evaluate(NormalizedBulletTimeStamp);
        float rate = (curve1Rate * (1f - data.gestureDifficulty)) + (curve2Rate * data.gestureDifficulty);

        return rate;
    }

    /// <summary>
    /// Bullet time covers the rest of the approach: the recorded approach length minus the
    /// animation time at the trigger.
    /// </summary>
    void HandleOnBulletTimeStart()
    {
        if (!data.HasBulletTimeGesture)
            return;
        matchCrowdAudio.StartBulletTimeAudio();
        animTimeWhenBulletTimeStarted = player.AnimTime;
        BulletTimeLength = currentApproachAnimLength - animTimeWhenBulletTimeStarted;
        isInBulletTime = true;
    }

    /// <summary>
    /// Puts the animation back to normal speed and stops the bullet-time crowd audio.
    /// </summary>
    public void EndBulletTime()
    {
        SetAnimationSpeeds(1f);
        matchCrowdAudio.StopBulletTimeAudio();
        
    }

    /// <summary>
    /// Started at kick impact and stopped by StopAllCoroutines in Cancel or DoInitialization; if it
    /// runs to the end, it reports a miss with code 21.
    /// </summary>
    IEnumerator FailMissCountdown()
    {
        yield return new WaitForSeconds(goalTimeout);
        goal.TriggerMissHelper(21); // out of time!
    }

    /// <summary>
    /// Static pending bonus set through OnScoreMultiplier; the next goal adds it to the multiplier,
    /// and it is cleared after each goal and in Cancel.
    /// </summary>
    static int mScoreMultiplier = 0;
    public static void OnScoreMultiplier(int inValue)
    {
        mScoreMultiplier = inValue;
    }

    public int pMultiplier => mScoringSystem.pCurrentMultiplier;
   public int GetStreakBonus()
    {
        return mStreakBonus;
    }
    public float GetMultiplierProgressValue()
    {
        return mScoringSystem.pMultiplierInProgress;
    }
    #region GOAL / MISS

    void RecordClimaxCompleted()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(CGAnalyticEventsData.pInstance.MatchAction, "climax_completed");
        CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.MatchEvent, parameters);
    }

    /// <summary>
    /// Only exact matches count; with values {3, 5}, a streak of 5 is a combo and a streak of 4 is
    /// not.
    /// </summary>
    bool ReachedBonusCombo()
    {
        for (int i = 0; i < _BonusValues.Length; i++)
        {
            if (mStreakBonus == _BonusValues[i])
            {
                return true;
            }
        }
        return false;
    }
    private bool approachComplete;


    /// <summary>
    /// Works out the hit point in the goal's local space and the points for it, picks the
    /// multiplier by mode, raises OnGoal, then ends the scenario and updates stats, feedback and
    /// the HUD.
    /// </summary>
    void HandleGoal(Rigidbody scoredBall)
    {
        if (!mClimaxShot)
        {
            mStreakBonus++;
        }
        else
        {
            // In a climax shot, mClimaxEffects is expected to have been created by
            // ShowClimaxEffects and to carry an Animator.
            mClimaxEffects.GetComponent<Animator>().Play("BonusHit");
            RecordClimaxCompleted();
        }

        // A goal is ignored before initialization, or when a result is already latched after the
        // kick.
        if (!initialized || (GoalMissHappened && kicked))
        {
            return;
        }

        Vector3 hitPoint = goal.bottomCenter.InverseTransformPoint(scoredBall.position);
        int nPoint = goal.ShowHitPointSprite(hitPoint, scoredBall.position);
        int finalMultiplier;
        if (mClimaxShot)
        {
            finalMultiplier = mStreakBonus;
        }
        else if(StageManager.CurrentMatchType != MatchData.Type.TurnBasedMultiplayer)
        {
            mScoringSystem.OnGoal(nPoint, false);
            // For example, a scoring multiplier of 2 plus a pending bonus of 3 sends 5, while the
            // scoring system keeps 2.
            finalMultiplier = mScoringSystem.pCurrentMultiplier + mScoreMultiplier; //DO NOT SET to mScoringSystem to preserve the value for the next shot
        }
        else
        {
            // Turn-based matches use the pending bonus alone, or 1 when there is none.
            int multiplier = mScoreMultiplier == 0 ? 1 : mScoreMultiplier;
            mScoringSystem.pCurrentMultiplier = multiplier;
            finalMultiplier = multiplier;
        }
        ShotFeedbackPanel.ShowScoreParticleAtPosition(scoredBall.position, mScoringSystem.pCurrentMultiplier);

        OnGoal(this, finalMultiplier, hitPoint, nPoint);
        mScoreMultiplier = 0;
        PowerupManager.HandleOnGoal();
        matchCrowdAudio.AddGoal(ReachedBonusCombo());
        EndScenario(true);
        if(StageManager.CurrentMatchType != MatchData.Type.FREEKICK)
        {
            // update stat
            UserData.pInstance.TotalGoals++;
        }

        if (StageManager.CurrentMatchType == MatchData.Type.Career)
        {
            shotFeedbackPanel.HandleOnGoal();
        }

        goal.Deinitialize();
        hud.OnPlayerShotCompleted(mScoringSystem, true);
    }

    /// <summary>
    /// Records the miss with the scoring system and resets the streak, then, unless the result is
    /// ignored, raises OnMiss, ends the scenario, closes swipes and updates feedback and the HUD.
    /// </summary>
    void HandleMiss()
    {
        if (mClimaxShot)
        {
            RecordClimaxCompleted();
        }
        mScoringSystem.OnMiss();
        mStreakBonus = 0;

        if (!initialized || (GoalMissHappened && kicked))
        {
            return;
        }

        OnMiss(this);
        PowerupManager.HandleOnMiss();
        matchCrowdAudio.AddMiss();
        EndScenario(false);

        AcceptingSwipes = false;
        if (StageManager.CurrentMatchType == MatchData.Type.Career)
        {
            shotFeedbackPanel.HandleOnMiss();
        }

        goal.Deinitialize();
        hud.OnPlayerShotCompleted(mScoringSystem, false);
    }

    /// <summary>
    /// Only the first result per scenario counts, since GoalMissHappened stays set until the next
    /// initialization or Cancel. A climax shot outside a kick quest ends the match after a delay;
    /// every other case raises OnScenarioComplete.
    /// </summary>
    void EndScenario(bool goal)
    {
        if (GoalMissHappened)
        {
            return;
        }
        goalHappened = goal;
        misshappened = !goal;
        mGoalHappened = goal;

        PowerupManager.HandleScenarioEnd();

        ball.GetComponent<TrailRenderer>().time = 0;
        // Leftover climax effects are destroyed on a miss outside the climax shot.
        if (mClimaxEffects && !mClimaxShot && !goal)
        {
            Destroy(mClimaxEffects);
        }
        if (QuestManager.Instance.IsKickQuest() || !mClimaxShot)
        {
            OnScenarioComplete(this, mClimaxShot, goal);
        }
        else
        {
            StartCoroutine(EndMatch());
        }

    }

    /// <summary>
    /// Waits half a second before asking MatchLogic to show the final UI.
    /// </summary>
    IEnumerator EndMatch()
    {
        yield return new WaitForSeconds(0.5f);
        if (_MatchLogic != null)
        {
            _MatchLogic.DisplayFinalUI();
        }
    }

    public void OnFinalScenarioOver ()
    {
        goalieController.DeInit("OnFinalScenarioOver");
    }

    public void ResetScoringSystem()
    {
        mScoringSystem.ResetToDefault();
    }
    #endregion
}
