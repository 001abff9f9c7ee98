/*
 * Drives a footballer's kick animation and keeps a physics ball and a ghost-ball marker in step
 * with it. ResetAndStart clears state, then StartMove picks the clips from the PlayerState, plays
 * the approach clip and starts a coroutine. When the approach time has passed, that coroutine
 * poses the clip's end frame, raises the completion event and moves into the Kick state. While the
 * ball is kinematic, FixedUpdate copies the animated ball bone onto the rigidbody.
 * FlickKickTakeover jumps the kick clip to its last frame, and LerpScrub then switches to the
 * followthrough clip. Clip names are built from state, so state must be set before any clip
 * property is read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SelneRa;

public class PrototypePlayer : BaseBehaviour {
	/// <summary>
	/// FixedUpdate compares these values with "&lt;= Kick", so None, Approach and Kick are the
	/// phases in which the rigidbody follows the animated bone; reordering the members changes
	/// that.
	/// </summary>
	public enum KickAnimState { None, Approach, Kick, KickTakeOverReady, KickTakeOver, Followthrough };

	/// <summary>
	/// Raised from StartMove with the approach clip's length in seconds and this player.
	/// </summary>
	public event System.Action<float, PrototypePlayer> OnApproachAnimationStart;
	public event System.Action<PrototypePlayer> OnApproachAnimationComplete;
	public event System.Action OnGhostBallApproachComplete;
    public event System.Action OnBulletTimeAnimTrigger;
    /// <summary>
    /// Static, so it is shared by all players; LerpScrub raises it only when a non-mock kick
    /// reaches followthrough.
    /// </summary>
    public static event System.Action OnKickImpactTrigger;
    
    public PlayerState state;
    public Transform animatedBallRoot;

    public bool gesture = false;
    public GameObject ghostBall;
    public Transform rightToe;
    public Transform leftToe;
    public Transform centerBrow;
    public Transform SpineCenter;
    public Rigidbody ballRigidbody;

    public AnimationCurve ballFadeCurve;

    private float normalizedScrubTime = 0;
    public float scrubDamping = 8;

    public Material BallMatTrans;
    public Material BallMatSolid;

	private bool _approaching;
	public GameObject	_FollowBone;
	public TrailRenderer _BallTrailRenderer;
	public Color 		_CommonBall;
	public Color 		_RareBall;
	public Color 		_PremiumBall;
	public float		_ApproachSpeed = 5f;
	public bool			_EnableBallApproach; 
	public Animation	_PlayerGeoAnimation;
	public Transform	_BlobShadow;
	public Transform	_BallBlobShadow;
	public Vector3		_BlobShadowOffset = Vector3.zero;
	public MeshRenderer	_BallRenderer;
	private KickType	mCurrentKickType = KickType.Volley;

	private Animation		mAnimation;
	private KickAnimState	currentKickState;
	private bool			mIsRunupshot;
	private ParticleSystem	mGhostBallParticles;
	private bool			mShowBlobShadow;
	private Vector3			mPostBallRotation;
	/// <summary>
	/// Nullable so GhostBallPosition can tell "not computed yet" apart from a computed zero vector;
	/// UpdateGhostBallPosition and the setter fill it.
	/// </summary>
	private Vector3?		ghostBallPosition;

	/// <summary>
	/// Lazily caches the Animation component; Start fills the same cache, and the clip properties
	/// read mAnimation directly, so they rely on one of these having run.
	/// </summary>
	public Animation 	pAnimation {
		get {
			if(mAnimation == null) {
				mAnimation = GetComponent<Animation>();
			}
			return mAnimation; 
		}
	}

	public KickAnimState pCurrentKickState {
		get {
			return currentKickState;
		}
	}

	/// <summary>
	/// True for the kick types where the ball is struck off the ground: header, scissor kick and
	/// high volley.
	/// </summary>
	public bool pBallInAir {
		get {
			return mCurrentKickType == KickType.Header || mCurrentKickType == KickType.ScissorKick || mCurrentKickType == KickType.HighVolley;
		}
	}

	private ParticleSystem pGhostBallParticles {
		get {
			if (mGhostBallParticles == null) {
				mGhostBallParticles = ghostBall.GetComponent<ParticleSystem>();
			}
			return mGhostBallParticles;
		}
	}

	/// <summary>
	/// The clip is looked up by a name built from the PlayerState, e.g. High_Volley gives
	/// "High_VolleyApproach"; the Animation component needs a state with exactly that name.
	/// </summary>
	public AnimationClip ApproachClip {
		get {
			return mAnimation[state.ToString() + "Approach"].clip;
		}
	}

	public AnimationClip KickClip {
		get {
			return mAnimation[state.ToString() + "Kick"].clip;
		}
	}

	public AnimationClip FollowthroughClip {
		get {
			return mAnimation[state.ToString() + "Followthrough"].clip;
		}
	}

	/// <summary>
	/// Bone that strikes the ball: the brow for headers, the left toe for low and high volleys, and
	/// the right toe for every other state.
	/// </summary>
	public Transform ImpactBone {
		get {
			if (state == PlayerState.Header) {
				return centerBrow;
			}
			if (state == PlayerState.Low_Volley || state == PlayerState.High_Volley) {
				return leftToe;
			}
			return rightToe;
		}
	}

	/// <summary>
	/// If nothing has set the position yet, the getter computes it by sampling the kick clip, which
	/// changes animation state as a side effect; it falls back to Vector3.zero only if that still
	/// leaves no value.
	/// </summary>
	public Vector3 GhostBallPosition {
		get {
			if (CGDebug.CanLog(CGDebug.Mask.Gameplay)) {
				CGDebug.Assert(ghostBallPosition.HasValue);
			}
			if (!ghostBallPosition.HasValue) {
				UpdateGhostBallPosition();
			}
			if (ghostBallPosition.HasValue) {
				return ghostBallPosition.Value;
			}
			return Vector3.zero;
		}
		set {
			ghostBallPosition = value;
		}
	}

	public bool IsApproaching {
		get {
			return _approaching;
		}
	}

	/// <summary>
	/// Reports the time of the first animation state found playing, or -1 when none is playing;
	/// AnimSpeed and NormalizedAnimTime use the same search.
	/// </summary>
	public float AnimTime {
		get {
			foreach (AnimationState animState in GetComponent<Animation>()) {
				if (GetComponent<Animation>().IsPlaying(animState.name)) {
					return animState.time;
				}
			}
			return -1f;
		}
	}

	public float AnimSpeed {
		get {
			foreach (AnimationState animState in GetComponent<Animation>()) {
				if (GetComponent<Animation>().IsPlaying(animState.name)) {
					return animState.speed;
				}
			}
			return -1f;
		}
		// Only the first playing state found gets the new speed; any other playing states keep
		// theirs.
		set {
			foreach (AnimationState animState in GetComponent<Animation>()) {
				if (GetComponent<Animation>().IsPlaying(animState.name)) {
					animState.speed = value;
					break;
				}
			}
		}
	}

	public float NormalizedAnimTime {
		get {
			foreach (AnimationState animState in GetComponent<Animation>()) {
				if (GetComponent<Animation>().IsPlaying(animState.name)) {
					return animState.normalizedTime;
				}
			}
			return -1f;
		}
	}

    /// <summary>
    /// Resolves bones by fixed hierarchy paths; the toe paths are relative to the spine, so
    /// SpineCenter must be found first. It also subscribes to outfit and customization events that
    /// recolor the ball trail.
    /// </summary>
    void Start() {
        if (mAnimation == null) {
            mAnimation = GetComponent<Animation>();
        }

        animatedBallRoot = transform.Find("ROOT/Ball_root");
        SpineCenter = transform.Find("ROOT/Bip001/Bip001_Pelvis/Bip001_Spine");
        rightToe = SpineCenter.Find("Bip001_R_Thigh/Bip001_R_Calf/Bip001_R_Foot/Bip001_R_Toe0");
        leftToe = SpineCenter.Find("Bip001_L_Thigh/Bip001_L_Calf/Bip001_L_Foot/Bip001_L_Toe0");

		UserData.OnPlayerCustomizationUpdate += OnPlayerCustomizationUpdated;
		Mannequin.Instance.OnLoadingPlayerOutfitFromDatabase += OnLoadingOutfitData;

        // Gives the renderer a new copy of its material, so later "_Trans" changes affect only
        // that copy.
        if(ballRigidbody != null)
            _BallRenderer.material = new Material(_BallRenderer.material);
	}
    AnimationClip GetClipOfSameModel(AnimationClip inClip, List<AnimationClip> inIdenticalClips)		{
        AnimationClip lResultClip = null;

        if (inClip.name.Contains ("@"))        {
            string current_type = inClip.name.Split('@')[1];
            lResultClip = inIdenticalClips.Find(c => c.name.Contains ("@" + current_type));
        }
        else        {
            lResultClip = inIdenticalClips.Find(c => !c.name.Contains("@"));
        }
        
        return lResultClip;
    }

    /// <summary>
    /// For run-up shots, the ball's transparency and the ghost ball are left untouched; the mock
    /// flag, scrub time and kick state are cleared in every case.
    /// </summary>
    public void Reset(bool isRunupshot) {
        mIsMockKick = false;

        if (!isRunupshot) {
            ResetBallTransparency();
        }

        normalizedScrubTime = 0;

        if (!isRunupshot) {
            HideGhostBall();
        }

        ResetKickState();
    }

    public void ResetKickState() {
        currentKickState = KickAnimState.None;
    }

    /// <summary>
    /// Resets this transform to its parent's origin and moves the parent instead. Outside SnowCliff
    /// the height comes from goalPos.y, e.g. pos (3, 2, 10) with a goal height of 0 places the
    /// parent at (3, 0, 10).
    /// </summary>
    public void SetPosition(Vector3 pos, Vector3 lookAt, Vector3 goalPos) {
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		if (StageManager.currentStage != Stage.SnowCliff) {
			transform.parent.position = new Vector3 (pos.x, goalPos.y,  pos.z);
		}
		else {
			transform.parent.position = new Vector3 (pos.x, pos.y,  pos.z);
		}
		transform.LookAt(lookAt);
	}

    /// <summary>
    /// Order matters here. The kick type sets state, which selects the clips, and the approach
    /// length is read before Stop. UpdateGhostBallPosition samples the kick clip's end before Play
    /// restarts the approach. Making the ball kinematic lets FixedUpdate drive it from the bone.
    /// </summary>
    private void StartMove(KickType kickType, bool isRunupshot) {
		mCurrentKickType = kickType;
		SetKickAnimStateForKickType (kickType);
        currentKickState = KickAnimState.Approach;
        mIsRunupshot = isRunupshot;
        ballRigidbody.isKinematic = true;

        float lApproachAnimTime = ApproachClip.length;
        mAnimation.Stop();

		UpdateGhostBallPosition ();
        if (!mIsRunupshot) {
            HideGhostBall();
        }

        _approaching = true;
		mAnimation.Play(ApproachClip.name);
        
		// Cancels any earlier approach or ball-approach coroutine before new ones are started.
		StopAllCoroutines();
        // Coroutines cannot start on an inactive object; in that case the approach-complete path
        // never runs and the state stays Approach.
        if (gameObject.activeInHierarchy) {
            StartCoroutine(AnimEvent_AnnounceApproach(lApproachAnimTime));
        }
		if (_BallRenderer != null) {
			_BallRenderer.enabled = false;
		}
		if(OnApproachAnimationStart != null) {
			OnApproachAnimationStart(lApproachAnimTime, this);
        }
        if(OnBulletTimeAnimTrigger != null) {
            OnBulletTimeAnimTrigger();
        }

		if (_EnableBallApproach) {
			StartCoroutine (DoBallApproach());
		}
    }

	/// <summary>
	/// FreeKick and any unlisted kick type use the Volley clips.
	/// </summary>
	public void SetKickAnimStateForKickType (KickType kickType) {
		switch (kickType) {
		case KickType.BicycleKick:
			state = PlayerState.Bicycle_Kick;
			break;
		case KickType.ScissorKick:
			state = PlayerState.Scissor_Kick;
            break;
       case KickType.HighVolley:
            state = PlayerState.High_Volley;
            break;
        case KickType.LowVolley:
            state = PlayerState.Low_Volley;
            break;
		case KickType.FreeKick:
			state = PlayerState.Volley;
			break;
		case KickType.Header:
			state = PlayerState.Header;
			break;
		default:
			state = PlayerState.Volley;
			break;
		}
	}

	public void SetBallRendererState(bool state) {
		_BallRenderer.enabled = state;
	}

    /// <summary>
    /// Ignored outside the Kick state.
    /// </summary>
    public void SetScrubGoal(float normalizedScrubTime) {
        if (currentKickState != KickAnimState.Kick) {
            return;
        }

        this.normalizedScrubTime = normalizedScrubTime;
    }

    private void ResetBallTransparency() {
		if (_BallRenderer != null) {
			_BallRenderer.material.SetFloat ("_Trans", 1f);
			_BallRenderer.enabled = true;
		}
    }

	/// <summary>
	/// Runs on every FixedUpdate after FlickKickTakeover. It waits until the kick clip stops
	/// playing, or acts at once for a mock kick, then swaps to the followthrough clip at full
	/// weight. Only real kicks raise the impact event.
	/// </summary>
	private void LerpScrub() {
		if (currentKickState == KickAnimState.KickTakeOver) {
			if (mIsMockKick || !mAnimation.isPlaying) {
				currentKickState = KickAnimState.Followthrough;
				HideGhostBall ();
				mAnimation [KickClip.name].enabled = false;
				mAnimation [FollowthroughClip.name].enabled = true;
				mAnimation [FollowthroughClip.name].weight = 1;
				if (!mIsMockKick && OnKickImpactTrigger != null) {
					OnKickImpactTrigger ();
				}
			}
		}
	}

    private bool mIsMockKick=false;
	/// <summary>
	/// Makes the ball opaque and visible, then poses the kick clip's last frame with Sample. The
	/// rigidbody snaps to the animated ball so physics starts from the contact pose. The
	/// KickTakeOver state hands control to LerpScrub on the next FixedUpdate.
	/// </summary>
	public void FlickKickTakeover(bool isMock, string kickClipName = ""){
		_BallRenderer.material.SetFloat("_Trans", 1f);
		_BallRenderer.enabled = true;
		normalizedScrubTime = 0;
        currentKickState = KickAnimState.KickTakeOver;
		mAnimation [KickClip.name].normalizedTime = 1;
		mAnimation [KickClip.name].weight = 1;
		mAnimation[KickClip.name].enabled = true;
		mAnimation.Sample();

        ballRigidbody.position = animatedBallRoot.position;
        ballRigidbody.rotation = animatedBallRoot.rotation;

        mIsMockKick = isMock;
    }

    private void FixedUpdate() {
        if (currentKickState != KickAnimState.None) {
            LerpScrub();
        }

        // In None, Approach and Kick, while the ball is kinematic and an animation plays, the
        // rigidbody follows the animated ball bone; the ball shadow follows it only while the
        // ghost ball is hidden.
        if (currentKickState <= KickAnimState.Kick && ballRigidbody != null && ballRigidbody.isKinematic && mAnimation.isPlaying) {
            ballRigidbody.position = animatedBallRoot.position;
            ballRigidbody.rotation = animatedBallRoot.rotation;
            if(mShowBlobShadow && !ghostBall.activeSelf)
                _BallBlobShadow.transform.position = new Vector3 (ballRigidbody.transform.position.x, 0, ballRigidbody.transform.position.z);
        }
        if (mShowBlobShadow && currentKickState == KickAnimState.Followthrough) {
            _BallBlobShadow.transform.position = new Vector3 (ballRigidbody.transform.position.x, 0, ballRigidbody.transform.position.z);
        }
        // Places the player shadow under the spine plus the offset, then zeroes its local height
        // so it stays on the parent's ground plane.
        if (mShowBlobShadow && _BlobShadow != null && SpineCenter != null) {
            var pos = SpineCenter.position;
            _BlobShadow.position = pos + _BlobShadowOffset;
            pos = _BlobShadow.localPosition;
            pos.y = 0;
            _BlobShadow.localPosition = pos;
        }
    }

    /// <summary>
    /// Adds an event that calls functionName at the given time in seconds on the named clip.
    /// </summary>
    void AddAnimEvent(string clipName, string functionName, float time) {
		AnimationEvent lAnimationEvent = new AnimationEvent();

		lAnimationEvent.functionName = functionName;
		lAnimationEvent.time = time;

		mAnimation.GetClip(clipName).AddEvent(lAnimationEvent);
	}

	public void ExitFreezeFrame() {

	}

    /// <summary>
    /// Particles are stopped and cleared before deactivation, so none are left over when the ghost
    /// ball is shown again.
    /// </summary>
    private void HideGhostBall() {
        pGhostBallParticles.Stop();
        pGhostBallParticles.Clear();
        ghostBall.SetActive( false );
    }

    /// <summary>
    /// Counts inWait down by frame time, e.g. 1.2 s at about 0.016 s per frame takes roughly 75
    /// frames. It then samples the approach end pose and waits for the end of the frame before
    /// zeroing the weight. Finally it clears _approaching, raises the completion event and enters
    /// Kick.
    /// </summary>
    IEnumerator AnimEvent_AnnounceApproach(float inWait) {
        while (inWait > 0) {
            inWait -= Time.deltaTime;
            yield return null;
        }

        yield return new WaitUntil(() => inWait <= 0);

        mAnimation[ApproachClip.name].weight = 1f;
        mAnimation[ApproachClip.name].normalizedTime = 1; 
		mAnimation[ApproachClip.name].enabled = true;
        mAnimation.Sample();
		mAnimation[ApproachClip.name].enabled = false;

        yield return new WaitForEndOfFrame();

        mAnimation[ApproachClip.name].weight = 0f;   

		_approaching = false;
        if (OnApproachAnimationComplete != null)
        {
            OnApproachAnimationComplete(this);
        }

        TranstionFromApproachToKick(true);
    }

    /// <summary>
    /// Samples the kick clip at normalized time 1 to read where the animated ball sits at contact,
    /// stores that position and rotation, then rewinds the clip. With ball approach enabled, it
    /// also samples the approach clip's first frame and places the ghost ball there, and
    /// DoBallApproach moves it on from that point.
    /// </summary>
    public void UpdateGhostBallPosition() {
        mAnimation[KickClip.name].weight = 1;
        mAnimation[KickClip.name].normalizedTime = 1;
        mAnimation[KickClip.name].enabled = true;
        mAnimation.Sample();
        mAnimation[KickClip.name].enabled = false;

        ghostBallPosition = animatedBallRoot.position;
        mPostBallRotation = animatedBallRoot.rotation.eulerAngles;
        mAnimation[KickClip.name].normalizedTime = 0;
        if (_EnableBallApproach) {
            mAnimation[ApproachClip.name].weight = 1;
            mAnimation[ApproachClip.name].normalizedTime = 0;
            mAnimation[ApproachClip.name].enabled = true;
            mAnimation.Sample();
            mAnimation[ApproachClip.name].enabled = false;

            ghostBall.transform.position = animatedBallRoot.position;
        }
    }
    /// <summary>
    /// Replaces the computed target with pos and moves the ghost ball onto it.
    /// </summary>
    public void UpdateGhostBallPosition(Vector3 pos ) {
        GhostBallPosition = pos;
        ghostBall.transform.position = GhostBallPosition;
    }

    public void ShowBlobShadow(bool inShowShadow = true) {
        mShowBlobShadow = inShowShadow;
        _BlobShadow.gameObject.SetActive(mShowBlobShadow);
        _BlobShadow.position = SpineCenter.position + _BlobShadowOffset;
    }
	/// <summary>
	/// Enters Kick for the local player and None otherwise. Without ball approach, the ghost ball
	/// appears at once at its target, with its shadow on the ground below; the property read fills
	/// ghostBallPosition before .Value is used.
	/// </summary>
	public void TranstionFromApproachToKick(bool isMine = true){
		normalizedScrubTime = 0;
		if(isMine) {
			currentKickState = KickAnimState.Kick;
		}
		else {
			currentKickState = KickAnimState.None;
		}

		if (!_EnableBallApproach) {
			ghostBall.transform.position = GhostBallPosition;
			ghostBall.SetActive(true);
			pGhostBallParticles.Stop();
			_BallBlobShadow.gameObject.SetActive (mShowBlobShadow);
			_BallBlobShadow.transform.position = new Vector3 (ghostBallPosition.Value.x, 0f, ghostBallPosition.Value.z);
		}
	}
    
    /// <summary>
    /// _approaching is cleared before Reset and StartMove, and the ball shadow is hidden only after
    /// StartMove has run.
    /// </summary>
    public void ResetAndStart(KickType kickType, bool isRunupShot) {
        _approaching = false;
        Reset(isRunupShot);
        StartMove(kickType, isRunupShot);
		_BallBlobShadow.gameObject.SetActive (false);
	}

	void OnLoadingOutfitData() {
		OnPlayerCustomizationUpdated(ArticleType.Ball, Mannequin.Instance.ball.ID);
	}
	/// <summary>
	/// Only ball articles recolor the trail; a rarity other than "Common", "Rare" or "Premium"
	/// leaves the color unchanged.
	/// </summary>
	void OnPlayerCustomizationUpdated(ArticleType type, string id) {
		if (_BallTrailRenderer != null) {
			if (type == ArticleType.Ball) {
				BallData bData = CatalogueManager.GetArticleByID(id) as BallData;
				switch (bData.rarity) {
				case "Common":
					_BallTrailRenderer.startColor = _CommonBall;
					break;
				case "Rare":
					_BallTrailRenderer.startColor = _RareBall;
					break;
				case "Premium":
					_BallTrailRenderer.startColor = _PremiumBall;
					break;
				}
			}
		}
	}
	/// <summary>
	/// After one end-of-frame wait, the ghost ball copies the animated ball each frame while
	/// approaching. During Kick it eases toward its target by a fraction of _ApproachSpeed times
	/// deltaTime, e.g. speed 5 at 0.02 s closes 10% of the gap. Within 0.01 units, or in any other
	/// state, the rotation is zeroed, the event fires and the loop ends.
	/// </summary>
	private IEnumerator DoBallApproach() {

		HideGhostBall ();
		bool end_coroutine = false;
		yield return new WaitForEndOfFrame();
		ghostBall.SetActive (true);
		while (_EnableBallApproach && !end_coroutine) {
			if (_approaching) {
				ghostBall.transform.position = animatedBallRoot.position;
				ghostBall.transform.rotation = animatedBallRoot.rotation;
			} else if (currentKickState == KickAnimState.Kick && (GhostBallPosition - ghostBall.transform.position).magnitude > .01f) {
				ghostBall.transform.position = Vector3.LerpUnclamped (
                    ghostBall.transform.position, 
                    GhostBallPosition, 
                    _ApproachSpeed * Time.deltaTime);
				ghostBall.transform.rotation = Quaternion.LerpUnclamped (
					ghostBall.transform.rotation,
					Quaternion.Euler(mPostBallRotation), 
                    _ApproachSpeed * Time.deltaTime);
			} else {
				ghostBall.transform.rotation = Quaternion.Euler(Vector3.zero);
				end_coroutine = true;
				if(OnGhostBallApproachComplete != null){
					OnGhostBallApproachComplete();
				}
			}

			yield return null;
		}

	}
}
