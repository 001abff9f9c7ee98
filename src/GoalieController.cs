/*
 * Drives an AI goalkeeper. It creates or adopts a GoalieBody under this transform, dresses it from
 * per-stage outfit lists, and on each physics step decides whether to idle, strafe, swipe with its
 * hands or dive. Init must run before any of this, because FixedUpdate runs GuardRoutine only
 * while mInitDone is set, and DeInit clears that flag again. Scenario events feed in: a kick
 * stores the aim system's predicted end point and re-enables one strafe, while goals and misses
 * reset strafing in the animator. A difficulty from 0 to 11 becomes a fraction that interpolates
 * each min/max tuning pair, and the integer also decides which reactions GuardRoutine unlocks.
 */
using UnityEngine;
using System.Collections;
using SelneRa;
using SelneRa.SoccerHeroes.Gameplay.Ball;
using SelneRa.SoccerHeroes.Gameplay.Avatar;
using System.Collections.Generic;
using SelneRa.SoccerHeroes.Gameplay;

public class GoalieController : BaseBehaviour
{
    /// <summary>
    /// Idle is the only state in which StrafeToLocation and CheckProximity act. Diving and Swipping
    /// are set when a dive or hand reaction starts, and only Init sets the state back to Idle.
    /// </summary>
    public enum GoalieState
    {
        Idle = 0,
        Diving = 1,
        Swipping = 2
    }
    /// <summary>
    /// Inspector data that maps a Stage to its candidate goalie outfits. GetOutfitData searches
    /// these entries by StageManager.currentStage.
    /// </summary>
    [System.Serializable]
    public class GoalieStageOutfits
    {
        /// <summary>
        /// One candidate outfit: article IDs by type, plus a glove ID. GetOutfitData reads the ID
        /// straight from the Shirt entry's Find result, so each candidate needs a Shirt entry.
        /// </summary>
        [System.Serializable]
        public class StageOutfits
        {
            [System.Serializable]
            public class OutfitData
            {
                public string _ID;
                public ArticleType _Type;
            }

            public List<OutfitData> _Outfit = new List<OutfitData>();
            public string gloveId;
        }

        public Stage _Stage;
        public List<StageOutfits> _StageOutfitData = new List<StageOutfits>();
    }

    /// <summary>
    /// Local x bounds read by RandomizeGoaliePlacement.
    /// </summary>
    public Vector2 goaliePosRange = new Vector2(-2.5f, 2.5f);

    /// <summary>
    /// Seconds without a kick after Init before GuardRoutine switches the animator to the bored
    /// idle. boredTimeInTuts is used instead until the Tutorial_Explore tutorial is complete.
    /// </summary>
    public float boredTime = 30f;
    public float boredTimeInTuts = 10.0f;
    /// <summary>
    /// Raised after the parameterless ReplaceGoalie has attached the body, which happens in Awake
    /// and in every Init.
    /// </summary>
    public System.Action OnGoalieReplaced;
    public bool InitOnAwake = false;

    /// <summary>
    /// Layers hit by the sideways raycasts in GoalieAtPositionWouldRunIntoGoal.
    /// </summary>
    public LayerMask goalCastMask = new LayerMask();

	public KickHandler _kickHandler = null;

    /// <summary>
    /// Bounds for the difficulty level. MAX_DIFFICULTY is also the divisor that turns the level
    /// into the 0..1 fraction used to interpolate the tuning values.
    /// </summary>
    private const int MIN_DIFFICULTY = 0;
    private const int MAX_DIFFICULTY = 11;

    /// <summary>
    /// Named difficulty levels. Value 2 has no name, although GuardRoutine treats 2 and above as
    /// the level where strafing starts.
    /// </summary>
    public enum Difficulty
    {
        NoGoalie = MIN_DIFFICULTY,
        Stationary = 1,
        EasiestMoving = 3,
        MovingTwo = 4,
        MovingThree = 5,
        MovingFour = 6,
        MovingFive = 7,
        MovingSix = 8,
        MovingSeven = 9,
        HardestMoving = 10,
        Manual = MAX_DIFFICULTY
    }

    /// <summary>
    /// Inspector difficulty. Update copies it into _difficulty only while difficultyOverride or the
    /// persistent hardGoalies flag is set; otherwise SetGoalieDifficulty sets the level.
    /// </summary>
    [Range(MIN_DIFFICULTY, MAX_DIFFICULTY)]
    public int difficulty = 10;

    public bool experimentalFollow = false;
    public bool difficultyOverride = false;

    /// <summary>
    /// RefreshDifficulty interpolates each min/max pair by _difficultyPercent, so level 0 takes the
    /// min value and level 11 the max. The reaction-delay pair is the exception: it is interpolated
    /// by ball speed.
    /// </summary>
    public float minGoalieCheckRadius = 5.11f;
    public float maxGoalieCheckRadius = 5.11f;
    public float minGoalieStrafeRadius = 25.5f;
    public float maxGoalieStrafeRadius = 25.5f;
    public float minStrafeDeadDistance = 0.5f;
    public float maxStrafeDeadDistance = 0.5f;
    public float minJumpDeadDistance = 1.14f;
    public float maxJumpDeadDistance = 1.14f;
    public float minJumpCheckThreshHold = 0.36f;
    public float maxJumpCheckThreshHold = 0.36f;
    public float minGoalieReactionDelay = 0.000001f;
    public float maxGoalieReactionDelay = 0.000001f;

    /// <summary>
    /// Editor toggles for drawing the min and max radii in OnDrawGizmos.
    /// </summary>
    public bool drawMinGizmos = true;
    public bool drawMaxGizmos = true;

    public Transform testPerdictLocation = null;

    private GoalieState _goalieState = GoalieState.Idle;

    /// <summary>
    /// Sideways distance, measured in the center of mass's local x, beyond which CheckProximity
    /// considers a dive instead of a hand reaction.
    /// </summary>
    [SerializeField]
    private float mJumpDetectRange = 0.5f;

    /// <summary>
    /// Set by PlayerKicked or TestKick. Before it is set, GuardRoutine only runs the bored timer;
    /// after it, GuardRoutine runs the reaction countdown and guarding.
    /// </summary>
    private bool _ballMoved = false;
    /// <summary>
    /// Set by Freeze; while it is true, GuardRoutine returns before any guarding logic.
    /// </summary>
    private bool _frozen = false;

    /// <summary>
    /// When set, CalculatePredictSpot uses this point instead of asking the kick handler. TestKick
    /// fills it from testPerdictLocation, and Init clears it.
    /// </summary>
    private Vector3? _debugPredictedSpot = null;
    /// <summary>
    /// Becomes true once the reaction delay has counted down after a kick; guarding starts only
    /// after that.
    /// </summary>
    private bool _waited = false;

    /// <summary>
    /// PlayGoalieIdle picks an idle variation from 0 to this count minus one.
    /// </summary>
    public int _NumberOfIdleVariations = 4;
    public float forwardPushThreshhold = 0.5f;
    /// <summary>
    /// CloseCourtersReact jumps high when the scaled vertical offset exceeds this value and the
    /// ball is within 1 unit sideways.
    /// </summary>
    public float _MinRangeToJumpHigh = 1.5f;

    public Color[] difficultyColors = new Color[10];

    private int mCurrentIdleVariation = 0;

    /// <summary>
    /// _difficulty divided by MAX_DIFFICULTY; for example, level 10 gives 10/11 ≈ 0.909.
    /// </summary>
    private float _difficultyPercent = 1f;

    /// <summary>
    /// Working values that RefreshDifficulty derives from the min/max pairs. These, not the public
    /// pairs, drive guarding.
    /// </summary>
    private int _difficulty = 0;
    private float _goalieCheckRadius = 5.11f;
    private float _goalieStrafeRadius = 25.5f;
    private float _strafeDeadDistance = 1f;
    private float _jumpDeadDistance = 1.14f;
    private float _jumpCheckThreshHold = 0.36f;
    private float _goalieReactionDelay = 0.000001f;
    /// <summary>
    /// Unlocked by GuardRoutine according to difficulty. _useDive is also cleared by
    /// SetGoalieDifficulty and by a high jump.
    /// </summary>
    private bool _useHands = false;
    private bool _useDive = false;
    /// <summary>
    /// Allows one strafe command. It is set on Init and on each kick event, and cleared when
    /// StrafeToLocation sets a nonzero direction.
    /// </summary>
    private bool _canMove = false;
    /// <summary>
    /// Keeps SideStepCoroutine looping; clearing it ends the loop at its next check.
    /// </summary>
    private bool mDoSideStep = false;

    /// <summary>
    /// World point where the ball is expected to cross the goal plane, written by the kick event
    /// and by CalculatePredictSpot.
    /// </summary>
    private Vector3 _predictedSpot;
    private System.Action mOnKick;
    /// <summary>
    /// StrafeToLocation only sets this on its first Idle call after Init, so strafing begins from
    /// the following physics step.
    /// </summary>
    private bool _perdictionSkipped = false;

    private bool mInitDone = false;
    private Transform mBall = null;

    public GoalieStageOutfits[] _GoalieOutfitsForStages;
    /// <summary>
    /// The outfit is applied to the body only once per match. DeInit with the OnFinalScenarioOver
    /// context resets this flag and mIsOutfitDecided, so the next match picks an outfit again.
    /// </summary>
    private bool mIsFreshMatch = true;
    private bool mIsOutfitDecided = false;

    /// <summary>
    /// Static, so all goalie instances share the count, and it survives their destruction until
    /// ResetGoalsBlocked runs.
    /// </summary>
    private static int mGoalsBlocked = 0;
    private OutfitData mGoalieOutfitData = new OutfitData();

    public GameObject goalieModelPrefab = null;
    public GoalieBody goalieBody = null;
    /// <summary>
    /// These accessors forward to goalieBody and fail when no body is attached, unlike animator,
    /// which returns null.
    /// </summary>
    public GameObject goalieRoot { get { return goalieBody.gameObject; } }
    public Transform goalieLookRoot { get { return goalieBody.head; } }
    public Transform centerMass { get { return goalieBody.CenterMass; } }
    public SkinnedMeshRenderer shirt { get { return goalieBody.shirt; } }
    public SkinnedMeshRenderer shorts { get { return goalieBody.shorts; } }
    public SkinnedMeshRenderer skin { get { return goalieBody.skin; } }

    public int pCurrentDifficulty { get { return _difficulty; } }
    /// <summary>
    /// Returns null when there is no body. Otherwise it fetches and caches the body's Animator
    /// component on first use if none was assigned.
    /// </summary>
    public Animator animator
    {
        get
        {
            if (goalieBody == null)
            {
                return null;
            }
            if (goalieBody.animator == null)
            {
                goalieBody.animator = goalieBody.GetComponent<Animator>();
            }
            return goalieBody.animator;
        }
    }

    public GameObject _GoalieRightThreshold = null;
    public GameObject _GoalieLeftThreshold = null;
    public Vector3 pPredictedPoint { get { return _predictedSpot; } }
    public GoalieHandControler handController { get { return goalieBody.handController; } }
    public CollisionAnnouncer[] colliders { get { return goalieBody.colliders; } }


    /// <summary>
    /// Prefers the current player's ball rigidbody transform. The mBall value given through the
    /// setter is used only when no current player exists.
    /// </summary>
    public Transform lookAtTarget
    {
        get
        {
            if (AvatarManager.pCurrentPlayer != null)
            {
                return AvatarManager.pCurrentPlayer.ballRigidbody.transform;
            }
            return mBall;
        }
        set
        {
            mBall = value;
        }
    }

    /// <summary>
    /// Returns null when there is no current player. CheckProximity reads velocity from it when it
    /// reaches the hand-reaction branch.
    /// </summary>
    public Rigidbody lookAtTargetRigidBody
    {
        get
        {
            if (AvatarManager.pCurrentPlayer != null)
            {
                return AvatarManager.pCurrentPlayer.ballRigidbody;
            }
            return null;
        }
    }

	Transform mTransform {
		get {
			return transform;
		}
	}

    void Awake()
    {
        ReplaceGoalie();

        if (InitOnAwake)
        {
            CGDebug.Assert(false);
            Init(null);
        }

        // Subscribes only after ReplaceGoalie has attached the body.
        ScenarioLogic.OnGoal += HandleOnGoal;
        ScenarioLogic.OnMiss += HandleOnMiss;
        // The kick handler is kept in mOnKick so that OnDestroy can unsubscribe the same delegate
        // instance; an anonymous lambda could not be removed otherwise.
        mOnKick = delegate {
            _predictedSpot = TalmeVia.GamePlay.AimControlSystem.AimControlManager.GetPredictedEndPointOnKick();
            _canMove = true;
        };
        ScenarioLogic.OnKick += mOnKick;
    }

    /// <summary>
    /// Unsubscribes from the static ScenarioLogic events, which would otherwise keep calling into a
    /// destroyed controller.
    /// </summary>
    void OnDestroy()
    {
        ScenarioLogic.OnGoal -= HandleOnGoal;
        ScenarioLogic.OnMiss -= HandleOnMiss;
        ScenarioLogic.OnKick -= mOnKick;
    }

    void HandleOnGoal (ScenarioLogic sl, float scoreMultiplier, Vector2 relBallPos, int inScoreRangeIdx)
    {
        ResetStrafingAnimation();
    }

    void HandleOnMiss (ScenarioLogic sl)
    {
        ResetStrafingAnimation();
    }

    void ResetStrafingAnimation()
    {
        StartCoroutine(ResetStrafingState());
    }

    /// <summary>
    /// Waits 0.1 s, then, unless a dive is in progress, clears the strafe direction and restores
    /// the chosen idle variation on separate physics steps.
    /// </summary>
    IEnumerator ResetStrafingState()
    {
        yield return new WaitForSeconds(0.1f);

        if (_goalieState != GoalieState.Diving)
        {
            yield return new WaitForFixedUpdate();
            animator.SetInteger("StrafeDirection", 0);
            yield return new WaitForFixedUpdate();
            animator.SetInteger("IdleVariation", mCurrentIdleVariation);
        }
    }

    /// <summary>
    /// Called by each body collider's trigger. It counts a block unless a FireBall powerup is
    /// active, and gives col's rigidbody, if it is not kinematic, a velocity of 10 units per second
    /// along this transform's negative forward.
    /// </summary>
    void HandleOnTrigger(Collider col, Collider other)
    {
        if (PowerupManager.Instance != null && PowerupManager.PowerupIsActive(PowerupType.FireBall))
        {
            return;
        }

        mGoalsBlocked++;
        if (!col.GetComponent<Rigidbody>().isKinematic)
        {
            col.GetComponent<Rigidbody>().velocity = -transform.forward * 10f;
        }
    }

    /// <summary>
    /// Uses the assigned body if there is one, otherwise instantiates goalieModelPrefab, then
    /// reparents the body and raises OnGoalieReplaced.
    /// </summary>
    void ReplaceGoalie()
    {
        GameObject newGoalie = null;

        if (goalieBody == null)
        {
            newGoalie = Instantiate(goalieModelPrefab);
            goalieBody = newGoalie.GetComponent<GoalieBody>();
        }
        else
        {
            newGoalie = goalieBody.gameObject;
        }

        ReplaceGoalie(newGoalie);

        if (OnGoalieReplaced != null)
        {
            OnGoalieReplaced();
        }
    }

    public static void ResetGoalsBlocked()
    {
        mGoalsBlocked = 0;
    }

    public static int GetGoalsBlockedCount()
    {
        return mGoalsBlocked;
    }

    /// <summary>
    /// Parents the body at this transform's origin with a 180° yaw, points the hand controller at
    /// the current look target, and applies the outfit when a StageManager exists. The object
    /// passed in is used only when no body is assigned.
    /// </summary>
    public void ReplaceGoalie(GameObject newGoalie)
    {
        if (goalieBody == null)
        {
            goalieBody = newGoalie.GetComponent<GoalieBody>();
        }

        goalieBody.transform.parent = transform;
        goalieBody.transform.localPosition = Vector3.zero;
        goalieBody.transform.localRotation = Quaternion.Euler(0, 180, 0);

        goalieBody.handController.ball = lookAtTarget;


        // Any earlier handler is removed first, so this controller stays subscribed only once.
        foreach (var v in colliders)
        {
            v.OnTrigger -= HandleOnTrigger;
            v.OnTrigger += HandleOnTrigger;
        }
        if (StageManager.Instance != null)
        {
            UpdateOutfit();
        }
    }

    /// <summary>
    /// Resets the animator and all per-attempt state, reattaches the body, and records startTime
    /// for the bored timer. Setting mInitDone last lets FixedUpdate start guarding.
    /// </summary>
    public void Init(KickHandler kickHandler)
    {
        ResetAnimator();
        ReplaceGoalie();
        
        // Stops the side-step and reset coroutines left over from the previous attempt.
        StopAllCoroutines();
        _goalieState = GoalieState.Idle;
        _perdictionSkipped = false;
        _debugPredictedSpot = null;
        _waited = false;
        _canMove = true;
        mDoSideStep = false;

        handController.blocking = false;
        _kickHandler = kickHandler;

        goalieBody.SetBlobShadow();

        // Must come after StopAllCoroutines, because it can start SideStepCoroutine.
        PlayGoalieIdle();

        _ballMoved = false;

        startTime = Time.time;

        mInitDone = true;
    }
	
	/// <summary>
	/// Clears every trigger and parameter the guard logic sets, and Rebind returns the animator to
	/// its default state. Root motion is turned back on, as GuardRoutine also does on each physics
	/// step.
	/// </summary>
	public void ResetAnimator() {
		if (animator != null) {
            animator.StopPlayback ();
            animator.SetTrigger("Reset");
            animator.SetBool("Bored", false);
            animator.ResetTrigger("DiveLeft");
			animator.ResetTrigger("DiveRight");
			animator.ResetTrigger("ShuffleLeft");
			animator.ResetTrigger("ShuffleRight");
			animator.ResetTrigger("ReactToBall");
			animator.SetFloat("BallPosX", 1.0f);
			animator.SetFloat("BallPosY", 1.0f);
            animator.SetInteger("StrafeDirection", 0);
            animator.speed = 1f;

            if (animator != null && !animator.applyRootMotion)
            {
                animator.applyRootMotion = true;
            }
            animator.Rebind();
        }
	}

    /// <summary>
    /// Stops guarding and coroutines and resets the animator. Only the OnFinalScenarioOver context
    /// also clears the outfit flags, so the next ReplaceGoalie dresses the goalie again.
    /// </summary>
    public void DeInit(string context = "")
    {
        _ballMoved = false;

        StopAllCoroutines();

        if(context == "OnFinalScenarioOver")
        {
            mIsFreshMatch = true;
            mIsOutfitDecided = false;
        }

        mInitDone = false;
        ResetAnimator();
        if (goalieBody)
        {
            goalieBody.SetMarkerState(false);
        }
    }

    /// <summary>
    /// Pauses the animation and makes GuardRoutine skip its logic until Thaw.
    /// </summary>
    void Freeze()
    {
        animator.speed = 0;
        _frozen = true;
    }

    void Thaw()
    {
        animator.speed = 1;
        _frozen = false;
    }

    /// <summary>
    /// Places the goalie, forcing z to -1.5 when the requested z is not negative, then backs it off
    /// until GoalieAtPositionWouldRunIntoGoal is false. It ends with DeInit, so Init must run again
    /// before the goalie guards.
    /// </summary>
    public void SetGoaliePosition(Vector3 position)
    {
        Vector3 actual_position = position;
        if (actual_position.z >= 0.0f)
        {
            actual_position.z = -1.5f;
        }

        mTransform.position = actual_position;
        float step = -0.5f;
        int goalie_back = 0;

        // Tests n steps of forward × -0.5 from the placed spot, starting at n = 0, so a clear spot
        // is left unchanged. Example: if n = 0 and n = 1 hit but n = 2 does not, the goalie moves
        // by forward × -1.0. The loop gives up after 500 steps.
        while (GoalieAtPositionWouldRunIntoGoal(mTransform.position + (mTransform.forward * step * goalie_back)))
        {
            goalie_back++;
            if (goalie_back > 500)
            {
                break;
            }
        }

        mTransform.position += mTransform.forward * step * goalie_back;
        // Zeroes the body's local offset and restores its 180° yaw, since root motion may have
        // moved it.
        animator.transform.localPosition = Vector3.zero;
        animator.transform.localEulerAngles = new Vector3(0, 180, 0);
        DeInit("SetGoaliePosition");
    }

    /// <summary>
    /// True when the spot is at or beyond z 0, or when a ray cast left or right from 1 unit above
    /// the spot hits goalCastMask within 1.5 times the larger max dead distance. With the defaults
    /// that range is 1.14 × 1.5 = 1.71.
    /// </summary>
    bool GoalieAtPositionWouldRunIntoGoal(Vector3 testPos)
    {
        float raycast_distance = Mathf.Max(maxJumpDeadDistance, maxStrafeDeadDistance) * 1.5f;

        if (testPos.z >= 0.0f ||
            Physics.Raycast(testPos + Vector3.up, mTransform.right, raycast_distance, goalCastMask) ||
            Physics.Raycast(testPos + Vector3.up, -mTransform.right, raycast_distance, goalCastMask))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The rotation is applied first, because the back-off loop uses the transform's forward and
    /// right.
    /// </summary>
    public void SetGoaliePosition(Vector3 position, Quaternion rotation)
    {
        transform.rotation = rotation;
        SetGoaliePosition(position);
    }

    public void RandomizeGoaliePlacement()
    {
        float randX = UnityEngine.Random.Range(goaliePosRange.x, goaliePosRange.y+1);

        transform.localPosition = new Vector3(randX, 0, transform.localPosition.z);
    }

    /// <summary>
    /// Stores the level and its fraction of MAX_DIFFICULTY (for example, 5 gives 5/11 ≈ 0.455),
    /// then re-derives the working tuning values. Diving is cleared here, and GuardRoutine turns it
    /// back on only at level 3 or above.
    /// </summary>
    public void SetGoalieDifficulty(int difficulty)
    {
        CGDebug.Assert(difficulty >= MIN_DIFFICULTY && difficulty <= MAX_DIFFICULTY);

        _difficulty = difficulty;
        _difficultyPercent = _difficulty / (float)MAX_DIFFICULTY;

        _useDive = false;

        RefreshDifficulty();
    }

    /// <summary>
    /// Dresses the body only on the first call of a match. Later calls leave the outfit as it is
    /// until DeInit runs with OnFinalScenarioOver.
    /// </summary>
    void UpdateOutfit()
    {
        if (mIsFreshMatch)
        {
            goalieBody.UpdateOutfit(GetOutfitData());
            mIsFreshMatch = false;
        }
    }

    /// <summary>
    /// Decides an outfit once per match for the current stage, preferring candidates whose shirt no
    /// challenger wears, and caches it in mGoalieOutfitData. If the stage has no entry, nothing is
    /// decided. If every candidate's shirt is worn by a challenger, the flag is set without
    /// changing the data.
    /// </summary>
    public OutfitData GetOutfitData()
    {
        if (!mIsOutfitDecided)
        {
            for (int i = 0; i < _GoalieOutfitsForStages.Length; i++)
            {
                if (_GoalieOutfitsForStages[i]._Stage == StageManager.currentStage)
                {
                    GoalieStageOutfits.StageOutfits[] _tempStageOutfit = new GoalieStageOutfits.StageOutfits[_GoalieOutfitsForStages[i]._StageOutfitData.Count];
                    _GoalieOutfitsForStages[i]._StageOutfitData.CopyTo(_tempStageOutfit);
                    List<int> _TempUncommonOutfitsIndex = new List<int>();

                    // A candidate counts as uncommon when no challenger's shirt ID equals its
                    // shirt ID. Example: with three candidates where only candidate 1 matches a
                    // challenger, the list becomes 0 and 2.
                    for (int j = 0; j < _tempStageOutfit.Length; j++)
                    {
                        string shirtId = _tempStageOutfit[j]._Outfit.Find(o => o._Type == ArticleType.Shirt)._ID;
                        List<PrototypeChallenger> _TempChallenger = Singleton<ChallengerMannequin>.Instance.GetAllChallenger();
                        PrototypeChallenger matchingChallenger = _TempChallenger.Find(ch => (ch._OutfitData.shirt != null) && (shirtId == ch._OutfitData.shirt.ID));

                        if(matchingChallenger == null)
                        {
                            _TempUncommonOutfitsIndex.Add(j);
                        }
                    }

                    if(_TempUncommonOutfitsIndex.Count > 0)
                    {
                        List<GoalieStageOutfits.StageOutfits.OutfitData> _SelectedOutfit = null;
                        int randIndex = UnityEngine.Random.Range(0, _TempUncommonOutfitsIndex.Count);

                        // Outside turn-based multiplayer, the outfit is random among the uncommon
                        // candidates. In turn-based multiplayer, or without a StageManager, the
                        // first candidate is used.
                        if (StageManager.Instance != null && StageManager.CurrentMatchType != MatchData.Type.TurnBasedMultiplayer)
                        {
                            _SelectedOutfit = _tempStageOutfit[_TempUncommonOutfitsIndex[randIndex]]._Outfit;
                        }
                        else
                        {
                            _SelectedOutfit = _tempStageOutfit[0]._Outfit;
                        }

                        // Article lookups need a ready catalogue. Otherwise the cached data stays
                        // as it was, yet the decision is still marked final below.
                        if (_SelectedOutfit != null && ArticleCatalogue.pIsReady)
                        {
                            mGoalieOutfitData.shirt = CatalogueManager.GetArticleByID(_SelectedOutfit.Find(s => s._Type == ArticleType.Shirt)._ID) as Shirt;
                            mGoalieOutfitData.shorts = CatalogueManager.GetArticleByID(_SelectedOutfit.Find(s => s._Type == ArticleType.Shorts)._ID) as Shorts;
                            mGoalieOutfitData.socks = CatalogueManager.GetArticleByID(_SelectedOutfit.Find(s => s._Type == ArticleType.Socks)._ID) as Socks;
                            mGoalieOutfitData.hair = CatalogueManager.GetArticleByID(_SelectedOutfit.Find(s => s._Type == ArticleType.Hair)._ID) as Hair;
                            mGoalieOutfitData.shoes = CatalogueManager.GetArticleByID(_SelectedOutfit.Find(s => s._Type == ArticleType.Shoes)._ID) as Shoes;
                            mGoalieOutfitData.skin = CatalogueManager.GetArticleByID(_SelectedOutfit.Find(s => s._Type == ArticleType.Skin)._ID) as Skin;

                            mGoalieOutfitData.gloveId = _tempStageOutfit[randIndex].gloveId;
                        }
                    }
                    mIsOutfitDecided = true;
                    break;
                }
            }
        }

        return mGoalieOutfitData;
    }

    /// <summary>
    /// Interrupts the side-step or bored idles, ends the side-step loop, and sets _ballMoved so
    /// that GuardRoutine starts its reaction countdown.
    /// </summary>
    public void PlayerKicked()
    {
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Idle_SideStep_L") || animator.GetCurrentAnimatorStateInfo(0).IsName("Idle_SideStep_R"))
        {
            animator.SetInteger("SideStep", 0);
            animator.SetTrigger("Reset");
        }
        else if (animator.GetBool("Bored"))
        {
            animator.SetBool("Bored", false);
            animator.SetInteger("IdleVariation", mCurrentIdleVariation);
        }

        mDoSideStep = false;
        _ballMoved = true;
    }

    /// <summary>
    /// Example: with minStrafeDeadDistance 0.5, maxStrafeDeadDistance 1.5 and level 11, the strafe
    /// dead distance becomes 1.5; at level 0 it is 0.5.
    /// </summary>
    void RefreshDifficulty()
    {
        _goalieCheckRadius = Mathf.Lerp(minGoalieCheckRadius, maxGoalieCheckRadius, _difficultyPercent);
        _goalieStrafeRadius = Mathf.Lerp(minGoalieStrafeRadius, maxGoalieStrafeRadius, _difficultyPercent);
        _strafeDeadDistance = Mathf.Lerp(minStrafeDeadDistance, maxStrafeDeadDistance, _difficultyPercent);
        _jumpDeadDistance = Mathf.Lerp(minJumpDeadDistance, maxJumpDeadDistance, _difficultyPercent);
        _jumpCheckThreshHold = Mathf.Lerp(minJumpCheckThreshHold, maxJumpCheckThreshHold, _difficultyPercent);

        RefreshGoalieReactionDelayForCurrentBall();
    }

    // Get the current ball, then set the goalie's reaction delay based on the speed of the ball.
    void RefreshGoalieReactionDelayForCurrentBall()
    {
        if (!ArticleCatalogue.pIsReady)
        {
            return;
        }

        var currentBall = BallSystemManager.pCurrentBall;
        if (currentBall != null)
        {
            // Ball speed divided by 100 is the interpolation fraction, so a speed of 50 gives a
            // delay halfway between min and max. Mathf.Lerp clamps fractions outside 0..1.
            float speedModifier = (float)currentBall.levels[BallSystemManager.pCurrentBallLevel].speed / 100.0f;
            _goalieReactionDelay = Mathf.Lerp(minGoalieReactionDelay, maxGoalieReactionDelay, speedModifier);
        }
    }
    /// <summary>
    /// Set by Init; GuardRoutine measures idle time from it.
    /// </summary>
    private float startTime;
    /// <summary>
    /// Runs on each physics step after Init. Before a kick it only handles the bored idle. After a
    /// kick it first counts the reaction delay down, then on every step re-predicts the crossing
    /// point and applies the actions unlocked by difficulty: hands at 1, strafing at 2 and diving
    /// at 3 and above.
    /// </summary>
    void GuardRoutine()
    {

        if (animator != null)
        {
            animator.applyRootMotion = true;
        }
        // Don't guard the goal if freezed
        if (_frozen)
            return;

        if (!_ballMoved)
        {
            // Bored is set again on every step until a kick, and PlayerKicked clears it.
            if (Time.time - startTime > (Singleton<TutorialManager>.Instance.IsTutorialComplete("Tutorial_Explore") ? boredTime : boredTimeInTuts))
            {
                mDoSideStep = false;
                animator.SetInteger("IdleVariation", -1);
                animator.SetBool("Bored", true);
            }
        }

        if (_ballMoved)
        {
            if (!_waited)
            {
                // The countdown uses up _goalieReactionDelay itself. Once it reaches zero, _waited
                // is set and guarding runs from the next physics step.
                if (_goalieReactionDelay > 0.0f)
                {
                    _goalieReactionDelay -= Time.deltaTime;

                    if (_goalieReactionDelay <= 0.0f)
                    {
                        _waited = true;
                    }
                }
                else
                {
                    _waited = true;
                }
            }
            else
            {
                CalculatePredictSpot();

                if (_difficulty >= 1)
                {
                    _useHands = true;
                }

                if (_difficulty >= 2)
                {
                    StrafeToLocation();

                    if (_difficulty >= 3)
                    {
                        _useDive = true;
                    }
                }

                CheckProximity();
            }
        }
    }

    /// <summary>
    /// A debug point takes priority over the kick handler. Otherwise the ball path is intersected
    /// with a plane through this transform facing -forward, using the KickHandler passed to Init.
    /// _predictedSpot keeps its previous value when the handler reports no hit.
    /// </summary>
    void CalculatePredictSpot()
    {
        if (_debugPredictedSpot != null)
        {
            _predictedSpot = (Vector3)_debugPredictedSpot;
        }
        else
        {
            Transform goal = transform;
            Plane goalPlane = new Plane(-goal.forward, goal.position);

            Vector3 predictedTarget = Vector3.zero;
            if (_kickHandler.GetPredictedWorldTarget(goalPlane, out predictedTarget))
            {
                _predictedSpot = predictedTarget;
            }

        }
    }

    /// <summary>
    /// Acts only while Idle, from its second call on, and only when the ball is within the strafe
    /// radius of the center of mass. The sign of the spot's local x chooses direction -1 or 1, and
    /// within the dead distance the direction is reset to 0. Example: local x -0.8 with a dead
    /// distance of 0.5 gives -1 if _canMove is set.
    /// </summary>
    void StrafeToLocation()
    {
        if (_goalieState == GoalieState.Idle)
        {
            if (_perdictionSkipped)
            {
                var sqrDistance = (centerMass.position - lookAtTarget.position).sqrMagnitude;
                if (sqrDistance > (_goalieStrafeRadius * _goalieStrafeRadius))
                {
                    return;
                }

                Vector3 directionToTravel = centerMass.InverseTransformPoint(_predictedSpot);

                if (Mathf.Abs(directionToTravel.x) <= _strafeDeadDistance)
                {
                    animator.SetInteger("StrafeDirection", 0);
                }
                else
                {
                    if (directionToTravel.x < 0f)
                    {
                        if (_canMove)
                        {
                            animator.SetInteger("StrafeDirection", -1);
                            _canMove = false;
                        }
                    }
                    else if (directionToTravel.x > 0f)
                    {
                        if (_canMove)
                        {
                            animator.SetInteger("StrafeDirection", 1);
                            _canMove = false;
                        }
                    }
                }
            }
            else
            {
                _perdictionSkipped = true;
            }
        }
    }

    /// <summary>
    /// Acts only while Idle, when the ball is within _jumpCheckThreshHold and _goalieCheckRadius of
    /// the center of mass and has a smaller z than the predicted spot. With the defaults, 0.36 is
    /// the tighter of the two distance limits.
    /// </summary>
    void CheckProximity()
    {
        Vector3 delta = centerMass.position - lookAtTarget.position;
        float sqrCurrentDistance = delta.sqrMagnitude;
        float sqrDistance = (centerMass.position - _predictedSpot).sqrMagnitude;
        float distance = Mathf.Abs(centerMass.InverseTransformPoint(_predictedSpot).x);
        bool moving_towards_goal = sqrCurrentDistance < (_jumpCheckThreshHold * _jumpCheckThreshHold) && lookAtTarget.position.z < _predictedSpot.z;

        if (_goalieState == GoalieState.Idle && moving_towards_goal && sqrCurrentDistance <= (_goalieCheckRadius * _goalieCheckRadius))
        {
            // A spot farther sideways than mJumpDetectRange and farther away than the jump dead
            // distance leads to a dive, if dives are unlocked. Otherwise the goalie uses its
            // hands, if they are unlocked and the ball's z velocity is positive. Example: local x
            // 1.0 at distance 1.3 dives; local x 0.3 uses the hands.
            if (distance > mJumpDetectRange && sqrDistance > (_jumpDeadDistance * _jumpDeadDistance))
            {
                if (_useDive)
                {
                    DiveAfterBall();
                }
            }
            else
            {
                if (lookAtTargetRigidBody.velocity.z > 0f && _useHands)
                {
                    CloseCourtersReact();
                }
            }
        }
    }

    /// <summary>
    /// Enters Swipping and divides the spot's local offset by the jump dead distance, keeping its
    /// sign: local x -0.57 with 1.14 gives x = -0.5. A spot within 1 world unit sideways whose
    /// scaled y exceeds _MinRangeToJumpHigh triggers JumpHigh. Otherwise BallPosX gets the negated
    /// x and BallPosY gets y for ReactToBall.
    /// </summary>
    private void CloseCourtersReact()
    {
        Vector3 directionToTravel = centerMass.InverseTransformPoint(_predictedSpot);

        _goalieState = GoalieState.Swipping;

        float x = (Mathf.Abs(directionToTravel.x) / _jumpDeadDistance) * (directionToTravel.x / (Mathf.Abs(directionToTravel.x)));
        float y = (Mathf.Abs(directionToTravel.y) / _jumpDeadDistance) * (directionToTravel.y / (Mathf.Abs(directionToTravel.y)));

        if (((_predictedSpot.x - centerMass.transform.position.x) >= -1f) &&
            ((_predictedSpot.x - centerMass.transform.position.x) <= 1f) &&
            (y > _MinRangeToJumpHigh))
        {
            mDoSideStep = false;
            _useDive = false;
            animator.SetTrigger("JumpHigh");
        }
        else
        {
            animator.SetFloat("BallPosX", -x);
            animator.SetFloat("BallPosY", y);
            mDoSideStep = false;
            animator.SetTrigger("ReactToBall");
        }
    }

    /// <summary>
    /// Chooses a random idle variation. When the right threshold's x minus the body's x exceeds -1,
    /// or the left threshold's x minus the body's x is below 1, only variation 0 or 1 is allowed.
    /// Variations above 1 start the side-step loop once TutorialvsBot is complete; otherwise a
    /// nonzero SideStep is replaced by -2.
    /// </summary>
    void PlayGoalieIdle()
    {
        mCurrentIdleVariation = UnityEngine.Random.Range(0, _NumberOfIdleVariations);
        int sidestepDir = animator.GetInteger("SideStep");

        float delta_z_right = _GoalieRightThreshold.transform.position.x - goalieBody.transform.position.x;
        float delta_z_left = _GoalieLeftThreshold.transform.position.x - goalieBody.transform.position.x;

        if (delta_z_right > -1f || delta_z_left < 1f)
        {
            mCurrentIdleVariation = (UnityEngine.Random.value > 0.5f ? 1 : 0);
        }


        if (mCurrentIdleVariation > 1 && Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialvsBot"))
        {
            PlaySideStepAnimations();
        }
        else
        {
            if (sidestepDir > 0 || sidestepDir < 0)
            {
                animator.SetInteger("SideStep", -2);
            }
            animator.SetInteger("IdleVariation", mCurrentIdleVariation);
        }
    }

    /// <summary>
    /// Zeroes SideStep before writing the random direction. mDoSideStep keeps the coroutine alive
    /// until a kick, dive or hand reaction clears it, or until Init or DeInit stops all coroutines.
    /// </summary>
    void PlaySideStepAnimations()
    {
        animator.SetInteger("IdleVariation", -1);

        animator.SetInteger("SideStep", 0);
        int dir = (UnityEngine.Random.value < 0.5f) ? 1 : -1;
        animator.SetInteger("SideStep", dir);

        mDoSideStep = true;

        StartCoroutine(SideStepCoroutine(dir));
    }

    /// <summary>
    /// Each time the current state finishes (normalizedTime ≥ 1), it picks the next step. When the
    /// right threshold test holds it forces -1, and when the left one holds it forces 1, replaying
    /// that clip from its start over the next two decisions. Otherwise it alternates: starting at
    /// 1, the steps go -1, 1, -1.
    /// </summary>
    IEnumerator SideStepCoroutine(int inCurrentDir)
    {
        int new_dir = (inCurrentDir > 0) ? -1 : 1;
        bool change_dir = false;
        int interations = 0;

        while (mDoSideStep)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
            {
                float delta_z_right = _GoalieRightThreshold.transform.position.x - goalieBody.transform.position.x;
                float delta_z_left = _GoalieLeftThreshold.transform.position.x - goalieBody.transform.position.x;

                if (delta_z_right > -1f)
                {
                    change_dir = true;
                    new_dir = -1;
                    interations = 2;
                }
                else if (delta_z_left < 1f)
                {
                    change_dir = true;
                    new_dir = 1;
                    interations = 2;
                }
                else
                {
                    change_dir = false;
                }

                if (!change_dir && interations == 0)
                {
                    animator.SetInteger("SideStep", new_dir);
                    new_dir = (new_dir > 0) ? -1 : 1;
                }
                else
                {
                    animator.SetInteger("SideStep", new_dir);
                    string anim_name = (new_dir > 0) ? "Idle_SideStep_R" : "Idle_SideStep_L";
                    animator.Play(anim_name, 0, 0f);
                    interations--;
                }

                // With the outer yield, each decision step takes two frames.
                yield return null;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Clears hand blocking after one second.
    /// </summary>
    IEnumerator TurnOffIK()
	{
		yield return new WaitForSeconds(1);
        handController.blocking = false;
    }

    /// <summary>
    /// Enters Diving and triggers the dive toward the side given by the sign of the spot's local x.
    /// </summary>
    void DiveAfterBall()
    {
        _goalieState = GoalieState.Diving;

        Vector3 directionToTravel = centerMass.InverseTransformPoint(_predictedSpot);

        if (directionToTravel.x < 0f)
        {
            mDoSideStep = false;
            animator.SetTrigger("DiveLeft");
        }
        else if (directionToTravel.x > 0f)
        {
            mDoSideStep = false;
            animator.SetTrigger("DiveRight");
        }
    }

    /// <summary>
    /// Lets the inspector difficulty override the level at run time while difficultyOverride or the
    /// persistent hardGoalies flag is set. The level is reapplied only when it differs.
    /// </summary>
    void Update()
    {
        if (difficultyOverride || Data.Persistent.hardGoalies)
        {
            if (_difficulty != difficulty)
            {
                SetGoalieDifficulty(difficulty);
                RefreshDifficulty();
            }
        }
    }

    /// <summary>
    /// Guarding runs on the physics step, so the reaction countdown advances by the fixed time
    /// step.
    /// </summary>
    void FixedUpdate()
    {
        if (mInitDone)
        {
            GuardRoutine();
        }
    }

    /// <summary>
    /// Simulates a kick toward testPerdictLocation, which must be assigned.
    /// </summary>
    void TestKick()
    {
        _debugPredictedSpot = testPerdictLocation.position;
        _ballMoved = true;
    }

    /// <summary>
    /// Draws the min and max tuning radii around the center of mass. While playing, it also draws a
    /// red line to each side, twice the larger max dead distance long.
    /// </summary>
    void OnDrawGizmos()
    {
        if (goalieBody == null)
        {
            return;
        }

        if (drawMinGizmos)
        {
            DrawGizmos(minGoalieCheckRadius, minJumpCheckThreshHold, minJumpDeadDistance, minStrafeDeadDistance, minGoalieStrafeRadius);
        }

        if (drawMaxGizmos)
        {
            DrawGizmos(maxGoalieCheckRadius, maxJumpCheckThreshHold, maxJumpDeadDistance, maxStrafeDeadDistance, maxGoalieStrafeRadius);
        }

        float check_distance = Mathf.Max(maxJumpDeadDistance, maxStrafeDeadDistance) * 2f;

        if(Application.isPlaying)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(mTransform.position + Vector3.up, Vector3.up + mTransform.position + mTransform.right * check_distance);
            Gizmos.DrawLine(mTransform.position + Vector3.up, Vector3.up + mTransform.position - mTransform.right * check_distance);
        }
    }

    /// <summary>
    /// A yellow sphere and box show the check radius; the box is shifted by -(threshold + 0.25) in
    /// z. Red, green and white spheres show the jump dead distance, strafe dead distance and strafe
    /// radius, and cyan shows the hand reach. With difficultyOverride set, it also refreshes the
    /// working values.
    /// </summary>
    void DrawGizmos(float gcr, float jct, float jdd, float sdd, float gsr)
    {
        if (centerMass != null)
        {
            if (difficultyOverride)
            {
                RefreshDifficulty();
            }

            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(centerMass.position, gcr);

            float depth = 0.25f;
            Vector3 size = new Vector3(gcr * 2f, gcr * 2f, depth);
            Vector3 center = centerMass.position;
            center.z -= (jct + depth);

            Gizmos.DrawWireCube(center, size);

            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(centerMass.position, jdd);
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(centerMass.position, sdd);
            Gizmos.color = Color.white;
            Gizmos.DrawWireSphere(centerMass.position, gsr);

            if (handController != null)
            {
                Gizmos.color = Color.cyan;
                Gizmos.DrawWireSphere(centerMass.position, handController.reachDistance);
            }
        }
    }
}
