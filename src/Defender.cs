/*
 * Runs one defender obstacle in a kick scenario. Initialize dresses the model: a random face, the
 * outfit, a random skin, then eyewear and headgear through two chained coroutines. It also sets up
 * patrol or approach state for the obstacle type. Each frame, Update drives strafing or shuffling
 * through Move, approach legs through WaitApproach and Approach, and, once a kick is signalled, a
 * block attempt through TryBlockBall, while FixedUpdate slides a blocking defender toward the
 * ball. Ball contacts on the bone colliders reach HandleOnTrigger, which deflects the ball and
 * plays a hit reaction. The static events, the static didHitReact flag and the hit counter are
 * shared by every defender, and OnDestroy undoes the subscriptions made in Start.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using SelneRa;
using SelneRa.Networking;
using SelneRa.SoccerHeroes;
using SelneRa.SoccerHeroes.Gameplay.Avatar;
using TalmeVia;
using BRADADEX;
using TalmeVia.UI;
using TalmeVia.UI.Audibles;
using TalmeVia.GamePlay;

public class Defender : BaseBehaviour
{
	#region Internal Class Defination
	/// <summary>
	/// Pairs an obstacle type with its scene marker; SetMarkerState shows or hides the marker
	/// object and logs an error when the reference is empty.
	/// </summary>
	[System.Serializable]
	public class Marker
	{
		public ObstacleType _Type;
		public TalmeVia.GamePlay.DefenderMarker.DefenderMarker _Marker;

		public void SetMarkerState(bool state)
		{
			if(_Marker != null)
			{
				_Marker.gameObject.SetActive(state);
			}
			else
			{
				Debug.LogError("Error!, Marker reference is not set in editor");
			}
		}
	}
	#endregion
	/// <summary>
	/// Speed given to the ball along transform.forward when it touches a body part while travelling
	/// against the defender's facing; MagnetBall cuts it to a tenth.
	/// </summary>
	public float ballDeflectPower = 15;
	/// <summary>
	/// Raised when a defender commits to a block or is selected by the opponent; the handler each
	/// defender adds in Start makes every other defender stand down.
	/// </summary>
	public static System.Action<Defender> OnDefenderReactingToBall;
	public static System.Action<Defender> OnDefenderSelected;
	public System.Action OnHittingDefender;
	public Animator animator;
	/// <summary>
	/// SetupReferences writes slots 0 to 3, so the serialized array must hold at least four
	/// entries.
	/// </summary>
	public CollisionAnnouncer[] colliders;
	public Transform shadowTarget;
	/// <summary>
	/// TryBlockBall ignores the ball until the world z gap between ball and model root is at most
	/// this value.
	/// </summary>
	public float _MinDistanceToDetect = 2.50f;
	/// <summary>
	/// Horizontal distance to mFinalApproachTarget under which an approach counts as arrived.
	/// </summary>
	[SerializeField]
	private float distanceMarginOfError = 1.5f;
	/// <summary>
	/// True once this defender has committed to a reaction; TryBlockBall then returns early and
	/// FixedUpdate keeps calling ApproachBall.
	/// </summary>
	public bool _Blocking = false;
	public bool _Moving = false;
	/// <summary>
	/// Shared by all defenders: how far SetFinalApproachTarget pulls the player position back
	/// toward the world origin.
	/// </summary>
	public static float _ApproachOffset = 1.5f;
	#region //// SKINNING RELATED
	public SkinnedMeshRenderer skinRenderer;
	public SkinnedMeshRenderer shirtRenderer;
	public SkinnedMeshRenderer shortsRenderer;
	public SkinnedMeshRenderer shoesRenderer;
	public SkinnedMeshRenderer socksRenderer;
	public SkinnedMeshRenderer headGearRenderer;
	public SkinnedMeshRenderer eyeWearRenderer;
	public MannequinLimb[] limbs;

	[SerializeField]
	private SkinnedMeshRenderer[] meshInfos;
	[SerializeField]
	private SkinnedMeshRenderer defaultHairInfo;

	public SkinnedMeshRenderer[] pMeshInfo { get { return meshInfos; } }
	public SkinnedMeshRenderer pDefaultHairInfo 
	{ 
		get { return defaultHairInfo; } 
	}

	#endregion
	/// <summary>
	/// True for every type except strafing and moving defenders, the two types that patrol sideways
	/// through Move.
	/// </summary>
	bool Stationary { get { return (type != ObstacleType.StrafingDefender && type != ObstacleType.MovingDefender); } }
	public float _LegBlockForBallThreshold = 0.8f;
	/// <summary>
	/// Loaded by RefreshDifficulty; OnDrawGizmos draws it as green lines beyond the proximity
	/// range.
	/// </summary>
	[SerializeField]
	private float mBallReactionRange = 0;
	/// <summary>
	/// Per-difficulty tuning that RefreshDifficulty scans for proximity range, reaction range and
	/// approach percentage.
	/// </summary>
	public List <DefenderStats> _DefenderAttributes;
	public Transform _PlayerModel;
	/// <summary>
	/// Side chosen by TryBlockBall or OnSelectByOpponent; ApproachBall slides only for LEFT or
	/// RIGHT, and Jump acts only for UP.
	/// </summary>
	private ReactDirection mDefenderApproach;

	private ObstacleData mObstacleData;
	private DefenderOutfitData defenderOutfit = null;
	/// <summary>
	/// Raised by ChangeDir with the new direction, -1 or 1.
	/// </summary>
	public event System.Action<int> OnDirectionChange;

	#region //// VARIATION RELATED

	public int _NumOfIdleVariation = 3;
	int mCurrentVariation = 0;
	int mApproachIndex;
	#endregion

	#region //// PROXIMITY CHECK RELATED

	public Transform _BlobShadow;
	public float _ChangeIdleAnimationAfter = 0.15f;
	/// <summary>
	/// Countdown run by Update for stationary, approach and wall defenders; when it crosses zero,
	/// the idle variation or wall pose is applied once.
	/// </summary>
	float mChangeIdleAnimationAfter;

	/// <summary>
	/// Absolute move distance; Move keeps the model's local x inside plus or minus this value.
	/// </summary>
	float mMoveDistance;
	/// <summary>
	/// Random value in [0, mMoveDistance / 2), picked again on each ChangeDir; Move turns back once
	/// local x passes plus or minus this value, so every sweep turns at a different point.
	/// </summary>
	float mMoveVariation;
	/// <summary>
	/// Sideways offset of the left and right test points in TryBlockBall, and the height of its
	/// upper test point.
	/// </summary>
	float mProximityCheckRange = 1.2f;
	/// <summary>
	/// Seconds left before the next approach leg; WaitApproach decrements it.
	/// </summary>
	float mApproachWaitCountDown;

	/// <summary>
	/// While true, Approach does not run forward.
	/// </summary>
	bool mWaitApproach = true;
	/// <summary>
	/// Set once the last approach point is reached and its delay is negative; WaitApproach copies
	/// it into mWaitApproach, so the defender keeps waiting.
	/// </summary>
	bool mWaitInDef = false;
	/// <summary>
	/// Local position template that Move writes back, so y and z stay fixed while x follows the
	/// animator's root motion.
	/// </summary>
	Vector3 mInitPos;
	/// <summary>
	/// World position at Initialize; UpdateApprochTarget interpolates from here toward
	/// mFinalApproachTarget.
	/// </summary>
	Vector3 mStartPos;
	#endregion

	#region //// AREA OF APPROCH RELATED
	public float _ApproachSpeed = 2f;
	/// <summary>
	/// Working copy of _ApproachSpeed that ApproachBall decays; Start and Initialize reset it.
	/// </summary>
	float mApproachSpeed = 2f;
	#endregion

	#region //// MASSIVE BLOCK RELATED
	public Vector3 _BlobShadowOffset = Vector3.zero;
	#endregion

	ObLookAt lookAt;

	/// <summary>
	/// Static, so the first hit reaction by any defender stops hit reactions, Move for moving
	/// defenders, approaches and block attempts for all defenders until a Deinitialize clears it.
	/// </summary>
	static bool didHitReact = false;

	ObstacleType type;
	bool initialized;
	bool frozen;
	Vector3 initPos;

	Transform mTransform;
	/// <summary>
	/// Last direction sent to the animator: -1, 0 or 1.
	/// </summary>
	int curDir = 0;
	Transform animatorTransform;

	/// <summary>
	/// Target of the current approach leg; Approach runs forward while this point lies in front of
	/// the model.
	/// </summary>
	Vector3	mCurrentApprochTarget;
	/// <summary>
	/// Ground point near the player set by SetFinalApproachTarget; Initialize reads it for approach
	/// defenders.
	/// </summary>
	Vector3	mFinalApproachTarget;

	Vector3 leftPos;
	Vector3 rightPos;

    float initLocalZ;

	GameObject mLoadedHair;
	/// <summary>
	/// Lets both Start and Initialize call SetupReferences without subscribing to the colliders
	/// twice.
	/// </summary>
	bool areRefsSet = false;

	bool mBallKicked;
	Transform ball;
	/// <summary>
	/// Difficulty factor: it scales the lerp in ApproachBall, sets the jump height in
	/// JumpWrtAnimation and the wall marker reach, and OnSelectByOpponent overrides it.
	/// </summary>
	float mPercentageAppraoch;
	private const string APPROACH_DEFENDER_WAITDELAY = "approach_defender_delay";
	/// <summary>
	/// Kept in a field so OnDestroy can remove the same delegate from the static event.
	/// </summary>
	private System.Action<Defender> mOnOtherDefenderReacting;

    void Start()
    {
		if (!areRefsSet)
		{
			SetupReferences();
		}

		mApproachSpeed = _ApproachSpeed;

		// ball is cached only when a current player exists; TryBlockBall and ApproachBall read it
		// without a null check.
		if (AvatarManager.pCurrentPlayer != null)
		{
			ball = AvatarManager.pCurrentPlayer.ballRigidbody.transform;
		}
		ScenarioLogic.OnKick += HandleOnKick;
		// Each defender receives every broadcast, including its own, so the handler ignores
		// itself.
		mOnOtherDefenderReacting = delegate (Defender inDefender) 
		{
			if (inDefender != this)
			{
				if (type != ObstacleType.ApproachDefender)
				{
					mBallKicked = false;
				}
				// A defender with no forced reaction is marked as blocking, which makes its
				// TryBlockBall return early and keeps it out of the play.
				_Blocking = string.IsNullOrEmpty(mReactToBallParamName);
			}
		};
		OnDefenderReactingToBall += mOnOtherDefenderReacting;
		OnDefenderSelected += OnTriggerDefender;
		UIAudible.OnGetAudiblesCard += SetupMarkersForTurnBasedModeOnInit;
    }

	/// <summary>
	/// Finds the model by child name and falls back to the first child; the spine bone becomes
	/// shadowTarget, and the calf, head and spine colliders fill slots 0 to 3.
	/// </summary>
	private void SetupReferences()
	{
		if (_PlayerModel == null)
		{
			_PlayerModel = transform.Find("DefenderMale_Model_03");
			if (_PlayerModel == null)
			{
				_PlayerModel = transform.GetChild(0);
			}
		}

		if (_PlayerModel != null)
		{
			animator = _PlayerModel.GetComponent<Animator>();
			shadowTarget = _PlayerModel.Find("ROOT/Bip001/Bip001_Pelvis/Bip001_Spine");
			mPhotonView = _PlayerModel.GetComponent<PhotonView>();
		}

		// These lookups go through shadowTarget, so they need the spine bone path above to
		// resolve.
		colliders[0] = shadowTarget.Find("Bip001_R_Thigh/Bip001_R_Calf").GetComponent<CollisionAnnouncer>();
		colliders[1] = shadowTarget.Find("Bip001_L_Thigh/Bip001_L_Calf").GetComponent<CollisionAnnouncer>();
		colliders[2] = shadowTarget.Find("Bip001_Spine1/Bip001_Spine2/Bip001_Neck/Bip001_Head").GetComponent<CollisionAnnouncer>();
		colliders[3] = shadowTarget.GetComponent<CollisionAnnouncer>();
		
		// Every CollisionAnnouncer under this object is subscribed, not only the four stored in
		// slots.
		CollisionAnnouncer[] collisionAnnouncers = GetComponentsInChildren<CollisionAnnouncer>();
		foreach (CollisionAnnouncer col in collisionAnnouncers)
		{
			col.OnTrigger += HandleOnTrigger;
		}

        if (mTransform == null)
            mTransform = transform;

		if(animator != null)
		{
			animatorTransform = animator.transform;
		}

		areRefsSet = true;
	}

	/// <summary>
	/// Routes each ball contact on a body part into a deflection and at most one hit animation.
	/// With FireBall active, or with this component disabled, contacts are ignored.
	/// </summary>
	void HandleOnTrigger(Collider ballCol, Collider bodyPart)
	{
		if(PowerupManager.Instance != null && PowerupManager.PowerupIsActive(PowerupType.FireBall) || !enabled) { return; }
		string bodyPartName = bodyPart.name.ToLower();
		Rigidbody ballRigid = ballCol.GetComponent<Rigidbody>();

		// dot stays 0 for a kinematic ball, so a kinematic ball gets neither a deflection nor a
		// hit reaction.
		float dot = 0;
		if (!ballRigid.isKinematic)
		{
			float localDeflectPower = ballDeflectPower;

			if (PowerupManager.Instance != null && PowerupManager.PowerupIsActive(PowerupType.MagnetBall))
				localDeflectPower *= 0.1f;

			// A negative dot means the ball travels against the defender's forward. Example:
			// forward (0,0,1) and velocity (0,0,-10) give dot -1, so the velocity becomes (0,0,15)
			// with the default power.
			dot = Vector3.Dot(ballCol.GetComponent<Rigidbody>().velocity.normalized, transform.forward);
			if (dot < 0)
			{
				ballCol.GetComponent<Rigidbody>().velocity = transform.forward * localDeflectPower;
			}
			// Static counter shared by all defenders; it counts each non-kinematic contact,
			// including contacts on several body parts during one pass.
			mNumberOfTimesBallHit++;
		}

		// A wall defender in its jump state keeps the deflection above but plays no new reaction.
		if (type == ObstacleType.WallDefender)
		{
			if (animator.GetCurrentAnimatorStateInfo(0).IsName("HitJumpUp"))
				return;
		}

		// Only the first qualifying hit across all defenders animates, because didHitReact is
		// static.
		if (!didHitReact && dot < 0)
		{
			// With any powerup active, a calf contact plays the low hit; any other part picks
			// selector 0 or 1, because the integer Range excludes 2.
			if (PowerupManager.Instance != null && PowerupManager.ActivePowerups.Length > 0)
			{
				if (bodyPartName.Contains("calf"))
				{
					animator.SetTrigger("HitPowerupLow");
					animator.SetInteger("Direction", 0);
				}
				else
				{
					animator.SetFloat("HitPowerupSel", UnityEngine.Random.Range(0, 2));
					animator.SetTrigger("HitPowerup");
				}

				didHitReact = true;
			}
			else
			{
				// Names are matched by substring on the lowercased bone name, so one bone can fire
				// several triggers. didHitReact is set even when no name matches.
				if (bodyPartName.Contains("spine"))
				{
					animator.SetTrigger("HitCenter");
				}

				if (bodyPartName.Contains("head"))
				{
					animator.SetTrigger("HitHead");
				}

				if (bodyPartName.Contains("l_clavicle"))
				{
					animator.SetTrigger("HitLeft");
				}

				if (bodyPartName.Contains("r_clavicle"))
				{
					animator.SetTrigger("HitRight");
				}

				if (bodyPartName.Contains("r_calf"))
				{
					animator.SetTrigger("HitRightLeg");
				}

				if (bodyPartName.Contains("l_calf"))
				{
					animator.SetTrigger("HitLeftLeg");
				}

				didHitReact = true;
			}

			// Both branches set didHitReact, so every reaction also settles the model back to
			// ground height.
			if (didHitReact)
				StartCoroutine(LerpToGround());

			//Let's attempt vibration
			if (Utilities.GetPrefBool("GamePlayVibrate", true))
			{
				string vibrateDuration = GameDataConfig.GetString("VibrateDuration", "100");
				Vibration.Vibrate(long.Parse(vibrateDuration));
			}
		}
	}


	/// <summary>
	/// Takes the player's position flattened to y = 0 and moves it _ApproachOffset toward the
	/// origin. Example: player at (0,0,10) gives (0,0,8.5). For a multiple approach it shifts one
	/// unit sideways: count &gt; 0 gives (-1,0,8.5), any other count gives (1,0,8.5).
	/// </summary>
	public void SetFinalApproachTarget( int count ,  bool isMultipleApproach )
	{
		mFinalApproachTarget = Vector3.zero;
		mFinalApproachTarget = new Vector3(Singleton<Mannequin>.Instance.player.transform.position.x, 0.0f, Singleton<Mannequin>.Instance.player.transform.position.z);

		mFinalApproachTarget = Vector3.MoveTowards(mFinalApproachTarget, Vector3.zero, Defender._ApproachOffset);
		if (isMultipleApproach)
		{
			Vector3 playerDir = Singleton<Mannequin>.Instance.player.position.normalized;
			Vector3 fwdDir;
			if (count > 0)
			{
				fwdDir = Vector3.Cross(playerDir, Vector3.up).normalized;
			}
			else
			{
				fwdDir  = Vector3.Cross(Vector3.up, playerDir).normalized;
			}

			mFinalApproachTarget += fwdDir;
		}


	}

	/// <summary>
	/// Speed 0 pauses the animation, and the frozen flag stops Move and forward approach steps.
	/// </summary>
	void Freeze()
	{
		animator.speed = 0;
		frozen = true;
	}

	void Thaw()
	{
		frozen = false;
		animator.speed = 1;	
	}


	/// <summary>
	/// The first Initialize takes instanceIndex; each later call increments the value.
	/// </summary>
	int mCurrentHairVariation = -1;
    /// <summary>
    /// Call order matters: references first, then appearance, then movement state, which reads the
    /// animator transform found by SetupReferences.
    /// </summary>
    public void Initialize(ObstacleData obData, float moveDistance, float normalizedPos, DefenderOutfitData outfit, int instanceIndex)
	{
		if (!areRefsSet)
		{
			SetupReferences();
		}

		var faceList = CatalogueManager.GetArticleList(ArticleType.Face);
		List<AbstractArticle> facelist = null;
		if (faceList != null)
		{
			facelist = faceList as List<AbstractArticle>;
		}

		Face faces = null;
		// An empty or missing face catalogue leaves faces null.
		int faceRandom_int = facelist != null ? UnityEngine.Random.Range(0, facelist.Count) : 0;
		if (facelist != null && facelist.Count > 0)
		{
			faces = facelist[faceRandom_int] as Face;
		}

		if (faces != null)
			faces.Apply(skinRenderer, null, null);

		// Clears the offset that root motion left on the model child, so each initialization
		// starts at the parent's origin.
		if (animatorTransform != null)
		{
			animatorTransform.localPosition	= Vector3.zero;
			animatorTransform.localRotation	= Quaternion.identity;
		}

		if (mCurrentHairVariation == -1)
		{
			mCurrentHairVariation = instanceIndex;
		}
		else
		{
			mCurrentHairVariation++;
		}

		if (outfit != null)
		{
			SetUpDefenderOutfit(outfit);

			if (outfit.skins != null && outfit.skins.Count > 0)
			{
				int skinRandom_int = UnityEngine.Random.Range(0, outfit.skins.Count);
				outfit.skins[skinRandom_int].ApplyFromCache(skinRenderer, limbs);
			}

			// Eyewear and headgear load on later frames, after a 0.05 s delay each.
			StartCoroutine(LoadEyeWear(outfit , faces));
		}

		// Moving defenders keep facing the player while they shuffle.
		if (obData.type == ObstacleType.MovingDefender)
		{
			BeginLookAtTarget(Singleton<Mannequin>.Instance.player);
		}
		if(obData.type == ObstacleType.ApproachDefender)
		{
			// With approach points, the first target is the defender's own spot, so no leg starts
			// before WaitApproach finishes point 0's delay; without points, the target is the
			// final one and the delay is 0.
			if (obData._ApproachPoints.Length > 0)
			{
				mCurrentApprochTarget =  animatorTransform.position;
			}
			else
			{
				mCurrentApprochTarget =  mFinalApproachTarget;
			}
			mApproachWaitCountDown = obData._ApproachPoints.Length > 0 ? obData._ApproachPoints[0]._ApproachDelay : 0;
			mWaitApproach = true;
			BeginLookAtPosition(mFinalApproachTarget);
		}

		if (mTransform == null)
			mTransform = transform;

		// type is assigned only here, after the branches above, which read obData.type directly.
		this.type = obData.type;
		mObstacleData = obData;
		mMoveDistance = Mathf.Abs(moveDistance);
		mMoveVariation = 0;

		// The endpoints lie half the move distance to each side. Example: moveDistance 4 at the
		// origin with right = +x gives right (2,0,0) and left (-2,0,0); normalizedPos 0.25 then
		// gives initPos (1,0,0).
		rightPos = mTransform.position + mTransform.right * mMoveDistance / 2.0f;
		leftPos = mTransform.position - mTransform.right * mMoveDistance / 2.0f;

		initPos = Vector3.Lerp(rightPos, leftPos, normalizedPos);
		mInitPos = new Vector3(animatorTransform.localPosition.x, initPos.y, initLocalZ);
		mStartPos = animatorTransform.position;

		// A patrolling defender starts toward -1 when normalizedPos is at most 0.5 and toward 1
		// otherwise. Strafers drive "Direction", shufflers drive "ShuffleDirection".
		if (!Stationary)
		{
			string paramName = obData.type == ObstacleType.StrafingDefender ? "Direction" : "ShuffleDirection";
			if (normalizedPos <= 0.5)
				ChangeDir(-1, paramName);
			else
				ChangeDir(1, paramName);
		}
		else
		{
			mChangeIdleAnimationAfter = _ChangeIdleAnimationAfter;
		}

		// Subscribed on each Initialize; Deinitialize unsubscribes only while initialized, so
		// pairing the two keeps one subscription.
		FreezeBall.OnFreezeActivated += Freeze;
		FreezeBall.OnFreezeDeactivated += Thaw;

		initialized = true;

		_Blocking = false;
		mBallKicked = false;
		_BlobShadow.gameObject.SetActive(false);
		mDefenderApproach = ReactDirection.NONE;
		mApproachSpeed = _ApproachSpeed;
		RefreshDifficulty(obData._DefenderDifficulty);

		target = transform.position;
	}

	/// <summary>
	/// ApplyFromCache returns the renderer that replaces eyeWearRenderer; the face's eyewear blend
	/// shapes are then updated for the chosen item.
	/// </summary>
	IEnumerator LoadEyeWear(DefenderOutfitData outfit, Face random_type)
	{
		yield return new WaitForSeconds(0.05f);
		
		if (outfit.eyeWears != null && outfit.eyeWears.Count > 0)
		{
		    int  eyeRandom_int = UnityEngine.Random.Range(0, outfit.eyeWears.Count);
            if (eyeWearRenderer != null)
            {
                eyeWearRenderer = outfit.eyeWears[eyeRandom_int].ApplyFromCache(eyeWearRenderer);
				
				if (random_type != null)
					random_type.UpdateEyewearBlendShape(eyeWearRenderer, outfit.eyeWears[eyeRandom_int].ID);
            }
        }

		// Headgear loads only after eyewear, so its blend shape update runs last.
		StartCoroutine(LoadHeadGear(outfit, random_type));
	}
	
	/// <summary>
	/// Copies mesh and materials from a randomly chosen headgear item onto the own renderer. It
	/// then binds the bones of the default hair and lets UpdateMeshInfo replace them with a
	/// matching template's bones.
	/// </summary>
	IEnumerator LoadHeadGear(DefenderOutfitData outfit, Face random_type)
	{
		yield return new WaitForSeconds(0.05f);
		if (outfit.headGears != null && outfit.headGears.Count > 0)
		{
			int headGearrandom_int = UnityEngine.Random.Range(0, outfit.headGears.Count);
			if (headGearRenderer != null)
			{
				outfit.headGears[headGearrandom_int].headGearRenderer.materials = outfit.headGears[headGearrandom_int].headGearRenderer.sharedMaterials;
				
				headGearRenderer.sharedMaterials = outfit.headGears[headGearrandom_int].headGearRenderer.sharedMaterials;

				headGearRenderer.sharedMesh = outfit.headGears[headGearrandom_int].headGearRenderer.sharedMesh;

				if (pDefaultHairInfo != null)
				{
					headGearRenderer.bones = pDefaultHairInfo.bones;
				}
				UpdateMeshInfo(headGearRenderer);

				if (random_type != null)
					random_type.UpdateHeadGearBlendShape(headGearRenderer, outfit.headGears[headGearrandom_int].ID);
			}
		}
	}
	
	/// <summary>
	/// Returns the defender to a reusable state. Clearing the static didHitReact re-enables hit
	/// reactions for every defender.
	/// </summary>
	public void Deinitialize()
	{
		if (initialized)
		{
			FreezeBall.OnFreezeActivated -= Freeze;
			FreezeBall.OnFreezeDeactivated -= Thaw;
		}

		initialized	= false;
		didHitReact	= false;
        mIsMine		= true;
		frozen		= false;
		mWaitInDef	= false;
		curDir		= 0;
		mCurrentVariation = 0;
		mApproachIndex = 0;
		mWaitApproach = true;

		if (lookAt != null)
		{
			lookAt.DeInit();
		}

		if (animator != null && animator.isInitialized)
		{
			animator.speed = 1;
			
			// Only the animator parameters that match the type are cleared; the Reset trigger then
			// fires for all types.
			if (type == ObstacleType.AlertDefender || type == ObstacleType.WallDefender || type == ObstacleType.StationaryDefender)
			{
				animator.SetBool("Wall", false);
				animator.SetBool("Alert", false);
			}
			else if (type == ObstacleType.StrafingDefender)
			{
				animator.SetInteger("Direction", 0);
			}
			else if (type == ObstacleType.MovingDefender)
			{
				animator.SetInteger("ShuffleDirection", 0);

				// Moving defenders get their ObLookAt component removed from the model object.
				Destroy(animatorTransform.gameObject.GetComponent<ObLookAt>());
			}

			animator.SetTrigger("Reset");
		}

		if (skinRenderer != null)
		{
			// Zeroes every blend shape on the skin mesh, so the next random face starts from a
			// neutral state.
			for (int i = 0; i < skinRenderer.sharedMesh.blendShapeCount; ++i)
			{
				skinRenderer.SetBlendShapeWeight(i, 0.0f);
			}
		}

		DeInitTurnBasedFactors();
	}

	/// <summary>
	/// Clears turn-based selection and any forced reaction, and hides every marker.
	/// </summary>
	void DeInitTurnBasedFactors()
	{
		mSelectDefenderByForce = false;
		mSelected = false;
		mReactToBallParamName = string.Empty;
		RemoveMarkers();
	}

	/// <summary>
	/// The shirt is optional, but shorts, socks and shoes are dereferenced without checks. Only the
	/// shirt and the shorts are re-boned through UpdateMeshInfo.
	/// </summary>
	public void SetUpDefenderOutfit(DefenderOutfitData defenderOutfitData)
	{
		defenderOutfit = defenderOutfitData;
		if (defenderOutfit != null)
		{
			if (defenderOutfit.shirt != null)
			{
				shirtRenderer.sharedMesh	   = defenderOutfit.shirt.sharedMesh;
				if (shirtRenderer.sharedMaterials != null)
				{
					// The shirt takes a single material, while the other pieces copy their full
					// material arrays.
					shirtRenderer.sharedMaterial = defenderOutfit.shirt.sharedMaterial;
				}
				UpdateMeshInfo(shirtRenderer);
			}

			shortsRenderer.sharedMesh   = defenderOutfit.shorts.sharedMesh;
			if (shortsRenderer.sharedMaterials != null)
			{
				shortsRenderer.sharedMaterials = defenderOutfit.shorts.sharedMaterials;
			}
			UpdateMeshInfo(shortsRenderer);

			socksRenderer.sharedMesh	= defenderOutfit.socks.sharedMesh;
			if (socksRenderer.sharedMaterials != null)
			{
				socksRenderer.sharedMaterials = defenderOutfit.socks.sharedMaterials;
			}

			shoesRenderer.sharedMesh	= defenderOutfit.shoes.sharedMesh;
			if (shoesRenderer.sharedMaterials != null)
			{
				shoesRenderer.sharedMaterials = defenderOutfit.shoes.sharedMaterials;
			}

			UpdateLimbs();
		}
	}

	/// <summary>
	/// For each limb, long sleeves show for hoodies and long-sleeve jerseys, and half sleeves for
	/// short-sleeve jerseys and T-shirts. Any sleeve or tank-top limb not shown is hidden, so tank
	/// tops are only ever hidden here. Knees show for shorts, hide for pants, and stay as they are
	/// for other subcategories.
	/// </summary>
	void UpdateLimbs()
	{
		if (limbs != null && limbs.Length > 0)
		{
			for (int i = 0; i < limbs.Length; i++)
			{
				bool sleeveShown = false;
				if (defenderOutfit.outfitData.shirt.subCategory == BRADADEX.WebService.GameItem.Subcategory.Hoodie
					|| defenderOutfit.outfitData.shirt.subCategory == BRADADEX.WebService.GameItem.Subcategory.JerseyLS)
				{
					if (limbs[i].type == MannequinLimb.LimbType.LongSleeve)
					{
						limbs[i].limbObject.SetActive(true);
						sleeveShown = true;
					}
				}
				if (!sleeveShown && (defenderOutfit.outfitData.shirt.subCategory == BRADADEX.WebService.GameItem.Subcategory.JerseySS
					|| defenderOutfit.outfitData.shirt.subCategory == BRADADEX.WebService.GameItem.Subcategory.TShirt))
				{
					if (limbs[i].type == MannequinLimb.LimbType.HalfSleeve)
					{
						limbs[i].limbObject.SetActive(true);
						sleeveShown = true;
					}
				}

				if (!sleeveShown && (limbs[i].type == MannequinLimb.LimbType.HalfSleeve || limbs[i].type == MannequinLimb.LimbType.LongSleeve || limbs[i].type == MannequinLimb.LimbType.TankTop))
				{
					limbs[i].limbObject.SetActive(false);
				}

				if (defenderOutfit.outfitData.shorts.subCategory == BRADADEX.WebService.GameItem.Subcategory.Shorts && limbs[i].type == MannequinLimb.LimbType.Knees)
				{
					limbs[i].limbObject.SetActive(true);
				}
				else if (defenderOutfit.outfitData.shorts.subCategory == BRADADEX.WebService.GameItem.Subcategory.Pants && limbs[i].type == MannequinLimb.LimbType.Knees)
				{
					limbs[i].limbObject.SetActive(false);
				}
			}
		}
	}
	/// <summary>
	/// Finds the template renderer whose mesh name matches and copies a clone of its bone array, so
	/// the two renderers never share one array. The first match wins; with no match, the bones stay
	/// as they are.
	/// </summary>
	void UpdateMeshInfo(SkinnedMeshRenderer skinnedMeshRenderer)
	{
		if (pMeshInfo != null && pMeshInfo.Length > 0)
		{
			for (int i = 0; i < pMeshInfo.Length; i++)
			{
				if (skinnedMeshRenderer != null && skinnedMeshRenderer.sharedMesh != null)
				{
					if (pMeshInfo[i] == null || pMeshInfo[i].sharedMesh == null) { continue; }

					if (pMeshInfo[i].sharedMesh.name.Equals(skinnedMeshRenderer.sharedMesh.name))
					{
						skinnedMeshRenderer.bones = (Transform[])pMeshInfo[i].bones.Clone();
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Needs _Markers to be assigned, since the loop reads its Length.
	/// </summary>
	void RemoveMarkers()
	{
		for (int i = 0; i < _Markers.Length; i++)
		{
			_Markers[i].SetMarkerState(false);
		}
	}

	/// <summary>
	/// break leaves only the inner loop, so a later stats group with the same difficulty overrides
	/// an earlier one. With no match at all, the previous values, such as the 1.2 default range,
	/// stay.
	/// </summary>
	void RefreshDifficulty(ObstaclesDifficulty inDifficulty)
	{
		for (int i = 0; i < _DefenderAttributes.Count; i++)
		{
			for (int j = 0; j < _DefenderAttributes[i]._Attributes.Count; j++)
			{
				if (_DefenderAttributes[i]._Attributes[j]._DefenderDifficulty == inDifficulty)
				{
					mProximityCheckRange = _DefenderAttributes[i]._Attributes[j]._ProximityCheckRange;
					mBallReactionRange = _DefenderAttributes[i]._Attributes[j]._BallReactionRange;
					mPercentageAppraoch = _DefenderAttributes[i]._Attributes[j]._PercentageDifficulty;
					break;
				}
			}
		}
	}

	/// <summary>
	/// The static events would keep calling this component after destruction, so they are removed
	/// before the deinitialization.
	/// </summary>
	void OnDestroy()
	{
		UIAudible.OnGetAudiblesCard -= SetupMarkersForTurnBasedModeOnInit;
		ScenarioLogic.OnKick -= HandleOnKick;
		OnDefenderReactingToBall -= mOnOtherDefenderReacting;
		OnDefenderSelected -= OnTriggerDefender;
		if (initialized)
		{
			Deinitialize();
		}

		UnloadHair();
	}

	/// <summary>
	/// The unload key is the bundle name for the hair article followed by its id.
	/// </summary>
	void UnloadHair()
	{
		if (!string.IsNullOrEmpty(mLoadedHairId))
		{
			ResourceManager.Unload(ArticleCatalogue.GetBundleNameByArticleType(ArticleType.Hair, mLoadedHairId) + mLoadedHairId, false, true);
			if (mLoadedHair != null)
			{
				Destroy(mLoadedHair);
				mLoadedHair = null;
			}
		}
	}

	void ShowBlobShadow()
	{
		if(_BlobShadow != null && shadowTarget !=  null)
		{
			Vector3 position = shadowTarget.position;
			position.y = 0;
			
			this._BlobShadow.position = position + _BlobShadowOffset;
		}
	}

	string mLoadedHairId = string.Empty;
	/// <summary>
	/// Records the hair id and unloads the previous hair only when the id changes; OnHairLoaded
	/// handles the loaded prefab.
	/// </summary>
	void LoadHair(string currentHair)
	{
		if (!string.IsNullOrEmpty(currentHair))
		{
			if (!string.IsNullOrEmpty(mLoadedHairId) && mLoadedHairId != currentHair)
			{
				UnloadHair();
			}

			mLoadedHairId = currentHair;
		}
	}

	/// <summary>
	/// On completion, instantiates the hair and moves the root and its direct children to this
	/// object's layer. It then rebinds the hair's bones by name to this defender's transforms.
	/// </summary>
	void OnHairLoaded(ResourceEvent inEvent, string inURL, System.Object inObject, System.Object inUserData)
	{
		if (inEvent == ResourceEvent.COMPLETE)
		{
			GameObject prefabClone = inObject as GameObject;
			mLoadedHair = Instantiate(prefabClone);
			mLoadedHair.layer = gameObject.layer;
			SkinnedMeshRenderer skinnedMeshRenderer = null;
			// Collected before the hair is parented, so the hair's own transforms are not
			// candidates.
			Transform[] allbones = GetComponentsInChildren<Transform>();

			if (mLoadedHair != null)
			{
				for (int i = 0; i < mLoadedHair.transform.childCount; i++)
				{
					mLoadedHair.transform.GetChild(i).gameObject.layer = gameObject.layer;
				}

				skinnedMeshRenderer = mLoadedHair.GetComponentInChildren<SkinnedMeshRenderer>();
				if (skinnedMeshRenderer != null)
				{
					skinnedMeshRenderer.updateWhenOffscreen = true;

                    List<string> boneNames = new List<string>();
                    foreach(Transform bone in skinnedMeshRenderer.bones)
                    {
                        boneNames.Add(bone.name);
                    }

                    List<Transform> boneList = new List<Transform>();
					// Bone names with no match here are left out, and the hair object ends up
					// parented to the last matched bone.
					foreach(string boneName in boneNames)
					{
						//Assign bone to an 'allbones' transform
						foreach (Transform bone in allbones)
						{
							if (bone.name != boneName) continue;
								boneList.Add(bone);
								mLoadedHair.transform.parent = bone;
								break;
						}
					}

                    skinnedMeshRenderer.bones = boneList.ToArray();

					skinnedMeshRenderer.GetComponent<Renderer>().enabled = true;
				}
			}
		}
	}



    [SerializeField]
    private ParticleSystem defenderSelectedParticles;

    private PhotonView mPhotonView = null;
    private bool mSelectDefenderByForce = false;
    private bool mSelected = false;



    // Update is called once per frame
    void Update()
    {
		// Nothing runs before Initialize has set the type and positions.
		if (!initialized) { return; }
		ShowBlobShadow();

		// Root motion is forced on every frame because Move and Approach rely on the animation
		// moving the model child.
		if (animator != null && !animator.applyRootMotion)
		{
			animator.applyRootMotion = true;
		}

        // Alert defenders are not in this list, so their idle variation is never applied from
        // Update.
        if (type == ObstacleType.StationaryDefender || type == ObstacleType.ApproachDefender || type == ObstacleType.WallDefender)
        {
			if(mChangeIdleAnimationAfter > 0)
			{
				mChangeIdleAnimationAfter -= Time.deltaTime;
				if(mChangeIdleAnimationAfter <= 0)
				{
					UpdateAnimationsWrtObstacleType();
				}
			}
        }
        else if (type == ObstacleType.StrafingDefender)
        {
            // Strafers move even after a hit reaction, unlike shufflers, which stop below.
            Move("Direction");
        }



		if (!didHitReact)
		{
			if (type == ObstacleType.MovingDefender)
			{
					Move("ShuffleDirection");
			}
			else if(type == ObstacleType.ApproachDefender)
		    {
				WaitApproach();
               	Approach();
		    }
		}

        // Block attempts run only after a kick and only for wall, alert and stationary defenders.
        if (mBallKicked && !didHitReact)
        {
		    if (type == ObstacleType.WallDefender || type == ObstacleType.AlertDefender || type == ObstacleType.StationaryDefender)
		    {
			    TryBlockBall();
		    }
        }
    }



    /// <summary>
    /// Ping-pongs along the model's local x. Past plus or minus (mMoveDistance + dt) it flips
    /// direction and clamps x to the edge. Inside, it heads back once x passes the random
    /// variation. Example: distance 2 and variation 0.6 turn at x 0.7 toward -1, and at -0.7 back
    /// toward 1.
    /// </summary>
    void Move(string paramName)
    {
		if (frozen) { return; }
		int dir = curDir;

		if (Mathf.Abs(animatorTransform.localPosition.x) > Mathf.Abs(mMoveDistance + Time.deltaTime))
		{
			if (animatorTransform.localPosition.x > mMoveDistance)
				dir *= -1;
			else if (animatorTransform.localPosition.x < -mMoveDistance)
				dir *= -1;

			mInitPos.x	= Mathf.Sign(animatorTransform.localPosition.x) * mMoveDistance;
			animatorTransform.localPosition = mInitPos;
		}
		else if (animatorTransform.localPosition.x > Mathf.Abs(mMoveVariation))
		{
			dir = -1;
		}
		else if (animatorTransform.localPosition.x < -mMoveVariation)
		{
			dir = 1;
		}

		// Writes x back with the fixed y and z from mInitPos, so root motion moves the model
		// sideways only.
		mInitPos.x = animatorTransform.localPosition.x;
		animatorTransform.localPosition = mInitPos;

		// The direction is also re-sent when the animator parameter reads 0, such as after a
		// Reset.
		if (dir != curDir || animator.GetInteger(paramName) == 0)
			ChangeDir(dir, paramName);

	}

	/// <summary>
	/// Direction 1 runs toward mCurrentApprochTarget, and -1 stops. A kick during a run forces a
	/// stop and ends waiting.
	/// </summary>
	void Approach()
	{
		int dir = curDir;

		if(mBallKicked && dir == 1 )
		{
			dir = -1;
			mWaitApproach = false;
		}
		else if(!mBallKicked)
		{
			// Runs only while not frozen, with the target still in front, more than the margin
			// from the final target, and not waiting.
			if (!frozen && Vector3.Dot(animatorTransform.forward,mCurrentApprochTarget - animatorTransform.position  ) > 0 && Vector3.Magnitude(Vector3.Scale(animatorTransform.position, scaleOutY) - mFinalApproachTarget) > distanceMarginOfError && mWaitApproach == false )
			{
				dir = 1;
			}
			else if(dir == 1)
			{
				dir = -1;
				if (mObstacleData._ApproachPoints != null && mObstacleData._ApproachPoints.Length > mApproachIndex)
				{
					mApproachWaitCountDown = mObstacleData._ApproachPoints[mApproachIndex]._ApproachDelay;
				}
				mApproachIndex++;
			}
		}
		
		if (dir != curDir || animator.GetInteger("Approach") == 0)
			ChangeDir(dir, "Approach");
	}

	/// <summary>
	/// Each turn picks a new random sweep variation, so patrol turning points vary.
	/// </summary>
	void ChangeDir(int d, string paramName)
    {
        mMoveVariation = UnityEngine.Random.Range(0, mMoveDistance / 2);
		if (animator != null)
		{
			animator.SetInteger(paramName, d);
		}
        if (OnDirectionChange != null)
			OnDirectionChange.Invoke(d);

		curDir = d;

		if (type == ObstacleType.ApproachDefender && curDir == -1)
		{
			// An approach defender stopping within the margin of the final target before a kick
			// resets its animation and skips the waiting set-up below.
			if (Vector3.Magnitude(Vector3.Scale(animatorTransform.position, scaleOutY) - mFinalApproachTarget) < distanceMarginOfError && mBallKicked == false)
			{
				StopCoroutine(ApproachPlayer());
				animator.SetTrigger("Reset");
				return;
			}

			// After the last point, a negative delay on that point keeps the defender waiting.
			if (mObstacleData._ApproachPoints.Length > 0 && mObstacleData._ApproachPoints.Length == mApproachIndex)
			{
				mWaitInDef = mObstacleData._ApproachPoints[mApproachIndex - 1]._ApproachDelay < 0;
			}
			mWaitApproach = !mBallKicked;

			// mIsMine is cleared by the turn-based marker set-up, and then each stop resets the
			// approach marker's fill.
			if (!mIsMine)
			{
				StartTimerForApproachDefender(Array.Find(_Markers, p => p._Type == ObstacleType.ApproachDefender));
			}
		}
	}

	/// <summary>
	/// Intermediate legs stop at no more than 85% of the way. Example: start (0,0,20), final
	/// (0,0,8.5) and position 0.5 give (0,0,14.25), while 1.0 clamps to (0,0,10.225). After the
	/// last point, the final target is used.
	/// </summary>
	void UpdateApprochTarget()
	{
		if (mCurrentApprochTarget != mFinalApproachTarget && mObstacleData._ApproachPoints.Length > mApproachIndex)
		{
			mCurrentApprochTarget = Vector3.Lerp(mStartPos, mFinalApproachTarget, Mathf.Clamp(mObstacleData._ApproachPoints[mApproachIndex]._NormalizedApproachPos, 0, 0.85f));
			
		}
		else
		{
			mCurrentApprochTarget = mFinalApproachTarget;
		}


	}

	/// <summary>
	/// Red lines show the proximity range to each side and above; green lines extend each side by
	/// the reaction range.
	/// </summary>
	void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position, transform.position + transform.right * mProximityCheckRange);
        Gizmos.DrawLine(transform.position, transform.position + transform.up * (mProximityCheckRange + 0.5f));
        Gizmos.DrawLine(transform.position, transform.position - transform.right * mProximityCheckRange);

        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position - transform.right * mProximityCheckRange, transform.position - transform.right * (mProximityCheckRange + mBallReactionRange));
        Gizmos.DrawLine(transform.position + transform.right * mProximityCheckRange, transform.position + transform.right * (mProximityCheckRange + mBallReactionRange));
    }

    /// <summary>
    /// Inside FixedUpdate, Unity's Time.deltaTime returns the fixed step, so ApproachBall advances
    /// per physics step.
    /// </summary>
    void FixedUpdate()
    {
        if (_Blocking)
        {
            ApproachBall();
        }
    }

	/// <summary>
	/// Multiplying by this drops y, so approach distances are measured on the ground plane.
	/// </summary>
	private readonly Vector3 scaleOutY   = new Vector3(1, 0, 1); 

    /// <summary>
    /// Decides whether and how to react as the ball arrives, using test points mProximityCheckRange
    /// to each side of the model root, compared on world x. Example: with range 1.2 and the root at
    /// x 0, a ball at x 1.5 takes the right branch, and one at 0.5 takes the stationary
    /// ReactToRight branch.
    /// </summary>
    void TryBlockBall()
    {
		if (_Blocking || animatorTransform == null)
			return;

		Vector3 right = animatorTransform.position + transform.right * mProximityCheckRange;
		Vector3 left = animatorTransform.position - transform.right * mProximityCheckRange;

		Vector3 localPos = animatorTransform.InverseTransformPoint(ball.transform.position);

        Vector3 rightRelPos = ball.transform.position - right;
        Vector3 leftRelPos = ball.transform.position - left;
		Vector3 upRelPos = ball.transform.position - (animatorTransform.position + animatorTransform.up * mProximityCheckRange);

        float locX = localPos.normalized.x;
        float locZ = localPos.normalized.z;

		// A ball behind the defender cancels this defender's kick state, so it stops trying until
		// HandleOnKick runs again.
		if (locZ < 0)
		{
			mBallKicked = false;
			_Blocking = false;
			return; //Ball is behind BOT
		}

		float delta = Mathf.Abs(ball.transform.position.z - animatorTransform.position.z);
		if (delta > _MinDistanceToDetect)
			return;

		// A forced reaction from opponent selection skips the side tests; JumpUp jumps, because
		// OnSelectByOpponent already set the direction to UP.
		if (!string.IsNullOrEmpty(mReactToBallParamName) && mReactToBallParamName != "RunTowards")
		{
			if (mReactToBallParamName == "JumpUp")
			{
				Jump();
			}

			_Blocking = true;
			return;
		}

        // Alert defenders pass through here without an animation, yet they still broadcast and
        // mark themselves blocking.
        if (rightRelPos.x > 0 && locX > 0 )
        {

			if (upRelPos.y > 0 && type == ObstacleType.WallDefender)
			{
				mDefenderApproach = ReactDirection.UP;
				Jump();
			}
			else if (type == ObstacleType.StationaryDefender)
			{
				mDefenderApproach = ReactDirection.RIGHT;

				animator.SetTrigger("HitRightLeg");
			}

            
			if (OnDefenderReactingToBall != null)
                OnDefenderReactingToBall.Invoke(this);

            _Blocking = true;
        }
        else if (leftRelPos.x < 0 && locX < 0 )
        {

			if (upRelPos.y > 0 && type == ObstacleType.WallDefender)
			{
				mDefenderApproach = ReactDirection.UP;
				Jump();
			}
			else if (type == ObstacleType.StationaryDefender)
			{
				mDefenderApproach = ReactDirection.LEFT;
	            animator.SetTrigger("HitLeftLeg");

			}

			if (OnDefenderReactingToBall != null)
                OnDefenderReactingToBall.Invoke(this);
            _Blocking = true;
        }
        else if(type == ObstacleType.StationaryDefender)
        {
            if (rightRelPos.x < 0 && locX > 0 )
            {
                _Blocking = true;
                if (OnDefenderReactingToBall != null)
					OnDefenderReactingToBall.Invoke(this);

				mDefenderApproach = ReactDirection.RIGHT;
				animator.SetTrigger("ReactToRight");
			}
            else if (leftRelPos.x > 0 && locX < 0 )
            {
                _Blocking = true;
                if (OnDefenderReactingToBall != null)
					OnDefenderReactingToBall.Invoke(this);


				mDefenderApproach = ReactDirection.LEFT;
				animator.SetTrigger("ReactToLeft");
			}
			else
			{
				_Blocking = false;
			}
        }
    }

    Vector3 target;
    /// <summary>
    /// Moves only along x, lerping toward the ball by speed × percentage × dt. Example: speed 2,
    /// percentage 0.7 and dt 0.02 give a fraction of 0.028. Speed then drops by 10% per step on the
    /// left and 20% on the right, so it shrinks without reaching zero; any other direction sets it
    /// to 0.
    /// </summary>
    void ApproachBall()
    {
        if (mApproachSpeed > 0)
        {
            if (mDefenderApproach == ReactDirection.LEFT)
            {
                target = Vector3.Lerp(transform.position, ball.transform.position, mApproachSpeed * mPercentageAppraoch * Time.deltaTime);
                transform.position = new Vector3(target.x, transform.position.y, transform.position.z);
                mApproachSpeed -= (mApproachSpeed * 0.1f);
            }
            else if (mDefenderApproach == ReactDirection.RIGHT)
            {
                target = Vector3.Lerp(transform.position, ball.transform.position, mApproachSpeed * mPercentageAppraoch * Time.deltaTime);
                transform.position = new Vector3(target.x, transform.position.y, transform.position.z);
                mApproachSpeed -= (mApproachSpeed * 0.2f);
            }
            else
            {
                mApproachSpeed = 0;
            }
        }
    }

    /// <summary>
    /// Every subscribed defender receives the kick, whatever its type.
    /// </summary>
    void HandleOnKick()
    {
        mBallKicked = true;
    }

    public void SetVariation(int variation)
    {
        mCurrentVariation = variation;
    }

    public bool pSelectDefenderByForce { get { return mSelectDefenderByForce; } set { mSelectDefenderByForce = value; } }
    public bool pSelected { get { return mSelected; } }

    private string mReactToBallParamName = string.Empty;
    private bool mIsMine = true;
    /// <summary>
    /// Lazily takes the first PhotonView among the children, including inactive ones; indexing [0]
    /// throws when there is none.
    /// </summary>
    public PhotonView pPhotonView
    {
        get
        {
            if (mPhotonView)
            {
                return mPhotonView;
            }
            mPhotonView = GetComponentsInChildren<PhotonView>(true)[0];
            return mPhotonView;
        }
    }


    /// <summary>
    /// Static, so the count covers all defenders until ResetHitCounter sets it to zero.
    /// </summary>
    private static int mNumberOfTimesBallHit;

    public static void ResetHitCounter()
    {
        mNumberOfTimesBallHit = 0;
    }

    public static int GetHitCounter()
    {
        return mNumberOfTimesBallHit;
    }

	public bool pBallKicked
	{
		get { return mBallKicked; }
		set { mBallKicked = value; }
	}

	public ObstacleData pObstacleData { get { return mObstacleData; } }
	public ObstacleType pType { get { return type; } }

	//Markers
	public Marker[] _Markers;

	public Vector3 LeftPos
	{
		get { return leftPos; }
	}
	public Vector3 RightPos
	{
		get { return rightPos; }
	}
	public bool IsFrozen
	{
		get { return frozen; }
	}

	/// <summary>
	/// Called once from Update when the idle countdown expires.
	/// </summary>
	public void UpdateAnimationsWrtObstacleType()
	{
		if (animator != null)
		{
			if (type == ObstacleType.StationaryDefender || type == ObstacleType.AlertDefender || type == ObstacleType.ApproachDefender)
			{
				animator.SetInteger("IdleVariation", mCurrentVariation);
			}
			else if (type == ObstacleType.WallDefender)
			{
				animator.SetBool("Wall", true);
			}
		}
	}

	/// <summary>
	/// Adds the ObLookAt component on first use and reuses it afterwards, with a -5 degree yaw
	/// offset; this overload takes a Transform, the next a fixed point.
	/// </summary>
	void BeginLookAtTarget(Transform target)
	{
		if (lookAt == null)
		{
			lookAt = animatorTransform.gameObject.AddComponent<ObLookAt>();
		}
		lookAt._OffsetAngle = new Vector3(0, -5, 0);
		lookAt.SetTarget(target);
		lookAt.BeginLookAt();
	}

	void BeginLookAtPosition(Vector3 target)
	{
		if (lookAt == null)
		{
			lookAt = animatorTransform.gameObject.AddComponent<ObLookAt>();
		}
		lookAt._OffsetAngle = new Vector3(0, -5, 0);
		lookAt.SetTarget(target);
		lookAt.BeginLookAt();
	}

	/// <summary>
	/// Once the countdown drops below zero, waiting continues only when mWaitInDef is set, and the
	/// next leg target is computed. While still waiting, this recomputes the target every frame.
	/// </summary>
	void WaitApproach()
	{
		if (mWaitApproach)
		{
			mApproachWaitCountDown -= Time.deltaTime;
			if (mApproachWaitCountDown < 0)
			{
				mWaitApproach = mWaitInDef;
				UpdateApprochTarget();
			}
		}
	}

	/// <summary>
	/// Lowers the model child to local y 0 by 10 × fixedDeltaTime per frame, for example 0.2 per
	/// frame at a 0.02 fixed step; x and z keep the values captured at the start.
	/// </summary>
	IEnumerator LerpToGround()
	{
		Vector3 localPosition = animatorTransform.localPosition;

		while (localPosition.y > 0)
		{
			localPosition.y -= (10 * Time.fixedDeltaTime);
			localPosition.y = localPosition.y > 0 ? localPosition.y : 0;
			animatorTransform.localPosition = localPosition;
			yield return null;
		}
	}

	/// <summary>
	/// Acts only for the UP direction; the physical lift needs a positive percentage.
	/// </summary>
	void Jump() //Called from TryBlockBall
	{
		if (mDefenderApproach == ReactDirection.UP)
		{
			animator.SetTrigger("JumpUp");

			if (mPercentageAppraoch > 0)
			{
				StartCoroutine(JumpWrtAnimation());
			}
		}
	}

	/// <summary>
	/// Waits until the HitJumpUp animation reaches a normalized time of 0.1, raises the defender, then lowers it back to the ground.
	/// </summary>
	IEnumerator JumpWrtAnimation()
	{
		yield return new WaitUntil(() => animator.GetCurrentAnimatorStateInfo(0).IsName("HitJumpUp") && animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.1f);

		// The animation pauses while the model rises by mPercentageAppraoch. Example: 0.7 at a
		// 0.02 fixed step rises 0.3 per frame and stops after three frames at 0.9.
		animator.speed = 0;
		float jumpHeight = animatorTransform.localPosition.y + mPercentageAppraoch;
		Vector3 localPosition = animatorTransform.localPosition;

		while (animatorTransform.localPosition.y < jumpHeight)
		{
			localPosition.y += (15 * Time.fixedDeltaTime);
			animatorTransform.localPosition = localPosition;
			yield return null;
		}

		animator.speed = 1;
		// The animation resumes, and the descent waits until it reaches 30%.
		while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.3f)
		{
			yield return null;
		}

		localPosition = animatorTransform.localPosition;
		while (animatorTransform.localPosition.y > 0)
		{
			localPosition.y -= (15 * Time.fixedDeltaTime);
			localPosition.y = localPosition.y > 0 ? localPosition.y : 0;
			animatorTransform.localPosition = localPosition;
			yield return null;
		}

		// Snaps the full local position, x and z included, back to zero.
		animatorTransform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Enum.Parse throws for a card name that is not an audible type; the result is true if any
	/// card matches cardType.
	/// </summary>
	private bool CheckIfDefenderIsFitForCards(string[] cards, AudibleManager.AudibleType cardType)
	{
		for (int i = 0; i < cards.Length; i++)
		{
			AudibleManager.AudibleType type = (AudibleManager.AudibleType)Enum.Parse(typeof(AudibleManager.AudibleType), cards[i]);
			if (type == cardType)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Applies only in turn-based multiplayer. Markers of other types are hidden. A marker of this
	/// type whose card is held is hidden and switched to its disabled look, and every marker of
	/// this type has its approach fill reset. Alert and moving defenders never match a card.
	/// </summary>
	public void SetupMarkersForTurnBasedModeOnInit(string[] Cards)
	{
		if (StageManager.CurrentMatchType == MatchData.Type.TurnBasedMultiplayer)
		{
			bool isThisMine = false;
			switch (type)
			{
				case ObstacleType.ApproachDefender:
					isThisMine = CheckIfDefenderIsFitForCards(Cards, AudibleManager.AudibleType.Approach);
					break;
				case ObstacleType.StrafingDefender:
					isThisMine = CheckIfDefenderIsFitForCards(Cards, AudibleManager.AudibleType.Runner);
					break;
				case ObstacleType.WallDefender:
					isThisMine = CheckIfDefenderIsFitForCards(Cards, AudibleManager.AudibleType.Wall);
					break;
				case ObstacleType.StationaryDefender:
					isThisMine = CheckIfDefenderIsFitForCards(Cards, AudibleManager.AudibleType.Guard);
					break;
				default:
					break;
			}

			for (int i = 0; i < _Markers.Length; i++)
			{
				if (_Markers[i]._Type == type)
				{
					if (isThisMine)
					{
						_Markers[i].SetMarkerState(false);
						_Markers[i]._Marker.ActivateDisabledMarker();
						
					}
					
					StartTimerForApproachDefender(_Markers[i]);
				}
				else
				{
					_Markers[i].SetMarkerState(false);
				}
			}
            mIsMine = false;
		}
	}

	public void TriggerOnSelectDefenderEvent()
	{
		if (OnDefenderSelected != null)
			OnDefenderSelected.Invoke(this);
	}

	/// <summary>
	/// Sets the opponent-selected behaviour. RefreshDifficulty(HARD) runs after the percentage is
	/// set, so a HARD stats entry overwrites the 0.9 or 0.7 chosen here.
	/// </summary>
	public void OnSelectByOpponent()
	{
		mPercentageAppraoch = type == ObstacleType.StationaryDefender ? 0.9f : 0.7f;

		switch (type)
		{
			case ObstacleType.WallDefender:
				mReactToBallParamName = "JumpUp";
				mDefenderApproach = ReactDirection.UP;
				break;
			case ObstacleType.ApproachDefender:
				{
					// ApproachPlayer sets frozen, so the normal Approach stepping stops while this
					// run plays.
					animator.SetTrigger("RunTowards");
					StartCoroutine(ApproachPlayer());
				}
				break;
			case ObstacleType.StrafingDefender:
				// Speeds the strafing animation up, for example from 1 to 1.7.
				animator.speed += mPercentageAppraoch;
				break;
			default:
				mReactToBallParamName = string.Empty;
				break;
		}
        if(mObstacleData != null)
        {
          RefreshDifficulty(ObstaclesDifficulty.HARD);
        }

		if (OnDefenderReactingToBall != null)
			OnDefenderReactingToBall.Invoke(this);
    }

	/// <summary>
	/// Subscribed for every defender, so each one sees each selection; once set, mSelected stays
	/// true until DeInitTurnBasedFactors.
	/// </summary>
	public void OnTriggerDefender(Defender instance)
	{
		if (!mSelected)
		{
			mSelected = instance == this;
		}
		if (defenderSelectedParticles != null && mSelected)
		{
			defenderSelectedParticles.Play();
		}
	}

	/// <summary>
	/// Reach is 0.5 × percentage + 1; for example, 0.7 gives 1.35.
	/// </summary>
	void SetHeightOfReachForWallDefender(Marker marker)
	{
		if (type == ObstacleType.WallDefender && marker._Type == ObstacleType.WallDefender)
		{
			float maxHeight = 0.5f;
			float heightFactor = maxHeight * mPercentageAppraoch + 1;
			marker._Marker.SetHeightOfReach(heightFactor);
		}
	}

	/// <summary>
	/// Array.Find can return null, so the null check guards markers with no approach entry.
	/// </summary>
	void StartTimerForApproachDefender(Marker marker)
	{
		if (type == ObstacleType.ApproachDefender && marker != null)
		{
			marker._Marker.SetTextureOffset(Vector2.zero);
		}
	}

	/// <summary>
	/// Fills the marker's x offset from 0 toward 0.5 as the countdown drains. Example: delay 4 with
	/// 1 second left gives 0.375. A delay of 0 or less leaves the offset at zero.
	/// </summary>
	IEnumerator StartFillTimer(Marker marker)
	{
		if (mApproachIndex < mObstacleData._ApproachPoints.Length)
		{
			float _ApproachPointTimer = mObstacleData._ApproachPoints[mApproachIndex]._ApproachDelay;

			Vector2 offsetValue = Vector2.zero;

			marker._Marker.SetTextureOffset(offsetValue);
			
			if (_ApproachPointTimer > 0)
			{
				while (mApproachWaitCountDown > 0)
				{
					float value = (0.5f) - (0.5f) * (mApproachWaitCountDown / _ApproachPointTimer);
					offsetValue.x = Mathf.Clamp(value, 0, 0.5f);

					marker._Marker.SetTextureOffset(offsetValue);
					yield return null;
				}
			}
		}
	}

	/// <summary>
	/// Holds the defender frozen until it is within the margin of the final target, then faces the
	/// player and resets the animation after one physics step; frozen is left set.
	/// </summary>
	IEnumerator ApproachPlayer()
	{
		frozen = true;
		while (Vector3.Magnitude(Vector3.Scale(animatorTransform.position, scaleOutY) - mFinalApproachTarget) > distanceMarginOfError)
		{
			yield return null;
		}
		BeginLookAtPosition(Singleton<Mannequin>.Instance.player.position);

		yield return new WaitForFixedUpdate();
		animator.SetTrigger("Reset");
	}
}
