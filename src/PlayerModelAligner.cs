/*
 * Stages the current avatar's body and facial animation for each menu, result and tutorial screen,
 * keyed by a PositionMode. SetPositionMode is the entry point: it stops pending coroutines, moves
 * or reparents the player, plays a clip or starts a one-shot-then-loop coroutine, and finally
 * raises the static OnPositionModeChanges callback. The flags mIsIdle, mIsWarmingUp and
 * mIsLockerWarmUp record which ambient routine PlayAnim runs next, while mOverRideAnimEvent mutes
 * PlayAnim during scripted sequences. Most body clip changes are paired with
 * PlayFacialBlendAnimation, which either plays a matching face clip on the player's geometry
 * animation or resets the face to its stored blend-shape weights.
 */
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SelneRa.SoccerHeroes.Gameplay.Avatar;
using System;
using SelneRa.SoccerHeroes;

/// <summary>
/// Screen or situation the player model is staged for; DEFEATED, RUN, Position5 and Position6 have
/// no case in SetPositionMode, so they only reset flags, record the mode and raise the callback.
/// </summary>
public enum PositionMode
{
    Home,
    LockerRoom,
    SinglePlayer,
    PostMatch,
    FailMatch,  //when you lose a match
    PostChallenge,
    FailChallenge,
    ChallengeAcceptedFromLeft,
    MatchMakingIn,
    ChallengeAcceptedFromRight,
    FTUE,
    DEFEATED,
    RUN,
    Position5,
    Position6,
}

public class PlayerModelAligner : Singleton<PlayerModelAligner>, IAligner
{
    /// <summary>
    /// Static, so subscribers need no instance; invoked at the end of each SetPositionMode call
    /// with the requested mode, after the switch has already staged the player.
    /// </summary>
    public static Action<PositionMode> OnPositionModeChanges;
    public Action OnInVolleyComplete;

    /// <summary>
    /// Anchor whose world position and rotation are copied onto the player in Home mode.
    /// </summary>
    public Transform playerModelPosRef;
    /// <summary>
    /// Temporary parent in FTUE mode: the player is zeroed under it, then handed back to its old
    /// parent.
    /// </summary>
    public Transform playerModelFTUERef;
    /// <summary>
    /// Anchor whose world position and rotation are copied onto the player in LockerRoom mode.
    /// </summary>
    public Transform playerModelPosRefLockerRoom;

    /// <summary>
    /// Searched by PlayFacialBlendAnimation; an entry applies when the current face's ID contains
    /// its _BlendID.
    /// </summary>
    public List<FacialBlendBehaviour> faceAnimations;

    /// <summary>
    /// Base names of win and loss sequences; each entry X needs clips X and X_Loop on the player's
    /// Animation, and each array must be non-empty before a win or lose mode indexes into it.
    /// </summary>
    public string[] _WinAnims;
    public string[] _LostAnims;
 

    /// <summary>
    /// Also read by StartAnimLoop after its wait, so changing the mode in between prevents the
    /// switch to the loop clip.
    /// </summary>
    PositionMode _curPositionMode;
    const float eventDelay = 0.10f;
    /// <summary>
    /// Set true in Awake; PlayAnim tests idle, then warming up, then locker warm-up, so an earlier
    /// true flag wins.
    /// </summary>
    bool mIsIdle = false;
    bool mIsWarmingUp = false;
    bool mIsLockerWarmUp = false;
    /// <summary>
    /// When true PlayAnim returns at once; set by the win, lose and FTUE sequences and cleared at
    /// the start of each SetPositionMode.
    /// </summary>
    bool mOverRideAnimEvent;

    /// <summary>
    /// Clip played by PlayLockerRoomOutAnimation; as a public serialized field, an Inspector value
    /// replaces this default.
    /// </summary>
    public string _LockerRoomOutClipName = "LockerRoomLeftOut";

    /// <summary>
    /// Fetched lazily from the current player by Init or SetSwipingOnPlayer.
    /// </summary>
    SwipeRotator mSwipeRotator = null;

    public PositionMode pCurrentPositionMode { get { return _curPositionMode; } set { _curPositionMode = value; } }

    /// <summary>
    /// Read through AvatarManager on every access rather than cached, so it follows whichever
    /// avatar is current.
    /// </summary>
    public GameObject pGameObject { get { return AvatarManager.pCurrentPlayer.gameObject; } }

    public Animation pAnimation { get { return AvatarManager.pCurrentPlayer.pAnimation; } }


    /// <summary>
    /// Last chosen win and loss base names and the next round-robin slot; with three win names,
    /// successive PostMatch calls use indexes 0, 1, 2, 0.
    /// </summary>
    string mWinAnim;
    string mLoseAnim;
    int mCurrentWinLoopAnimIndex = 0;
    int mCurrentLoseLoopAnimIndex = 0;

    /// <summary>
    /// Registers this instance with the singleton base and starts in the idle state.
    /// </summary>
    void Awake()
    {
        RegisterSingleton(this);
        mIsIdle = true;
    }

	// Use this for initialization
	public void Init ()
    {
        mSwipeRotator = AvatarManager.pCurrentPlayer.GetComponent<SwipeRotator>();

        // Swiping is enabled when the main menu GUI exists and is active in the hierarchy, or when
        // the BullyFSM's current state is named "Locker Room".
        bool isTrue = GuiSingleton<UiMainMenu>.HasInstance() ? GuiSingleton<UiMainMenu>.Instance.gameObject.activeInHierarchy : false;

        isTrue |= BullyFSM.pInstance.current.name == "Locker Room";

        SetSwipingOnPlayer(isTrue);
    }

    /// <summary>
    /// Picks the ambient clip from the mode flags in priority order; with all flags false it plays
    /// Idle1 through PlayIdleAnimation. Returns at once while mOverRideAnimEvent is set, so a
    /// running win, lose or FTUE sequence is not replaced.
    /// </summary>
    void PlayAnim()
    {
        if(mOverRideAnimEvent)
        {
            return;
        }

        if(mIsIdle)
        {
            PlayNextIdle();
        }
        else if(mIsWarmingUp)
        {
            PlayWarmingUp();
        }
        else if(mIsLockerWarmUp)
        {
            PlayLockerRoomWarmUp();
        }
        else
        {
            PlayIdleAnimation();
        }
    }

    /// <summary>
    /// Stops the player's and the aligner's coroutines first, so a pending loop from the previous
    /// mode never fires.
    /// It clears the locker and override flags so each case starts from a known state.
    /// </summary>
    public void SetPositionMode(PositionMode positionMode)
    {
        PrototypePlayer player = AvatarManager.pCurrentPlayer;
        // StartAnimLoop, LookAtFailCam and StartWarmupLoop run on this aligner, so stopping its
        // coroutines cancels any of them left from the previous mode.
        player.StopAllCoroutines();
        StopAllCoroutines();
        _curPositionMode= positionMode;
        mIsLockerWarmUp = false;
        mOverRideAnimEvent = false;
        switch(positionMode)
        {
            case PositionMode.Home:
                player.gameObject.SetActive(true);
                // Home uses world-space anchor placement, unlike SinglePlayer and FTUE, which set
                // local values.
                player.transform.position = playerModelPosRef.position;
                player.transform.rotation = playerModelPosRef.rotation;

                // Kinematic, so physics does not move the ball while the model is staged.
                player.ballRigidbody.isKinematic = true;

                // LeftIn is followed by a queued Idle1; mIsIdle then makes PlayAnim choose
                // PlayNextIdle.
                PlayerInFromLeftSide();
                mIsIdle = true;
                mIsWarmingUp = false;
                break;

            case PositionMode.LockerRoom:
                player.transform.position = playerModelPosRefLockerRoom.position;
                player.transform.rotation = playerModelPosRefLockerRoom.rotation;
                player.ballRigidbody.isKinematic = true;

                PlayerInFromLeftSide();
                // Makes PlayAnim run PlayLockerRoomWarmUp, the plain Warmup clip with a neutral
                // face.
                mIsLockerWarmUp = true;
                mIsIdle = false;
                mIsWarmingUp = false;
                break;

            case PositionMode.SinglePlayer:
                // An empty name resets the face to neutral weights; the zero local pose puts the
                // player at its parent's origin. The idle and warm-up flags keep their previous
                // values.
                PlayFacialBlendAnimation(string.Empty);
                player.transform.localPosition = Vector3.zero;
                player.transform.localRotation = Quaternion.identity;
                break;

            case PositionMode.PostMatch:
                // Hides the blob shadow, mutes PlayAnim and turns the model to 135 degrees about
                // Y.
                player.ShowBlobShadow(false);
                mOverRideAnimEvent = true;
                player.transform.localEulerAngles = new Vector3(0, 135, 0);

                // The index wraps before use and persists between calls, so with two names
                // successive matches use 0, 1, 0, 1.
                if (mCurrentWinLoopAnimIndex >= _WinAnims.Length)
                {
                    mCurrentWinLoopAnimIndex = 0;
                }

                mWinAnim = _WinAnims[mCurrentWinLoopAnimIndex];
                mCurrentWinLoopAnimIndex++;

                // Plays the base clip once, then base + "_Loop" only if the mode is still
                // PostMatch when it ends.
                StartCoroutine(StartAnimLoop(_curPositionMode, mWinAnim + "_Loop", mWinAnim));

                mIsIdle = false;
                mIsWarmingUp = false;
                break;

            case PositionMode.FailMatch:
                player.ShowBlobShadow(false);
                mOverRideAnimEvent = true;
                // The lose pose faces -150 degrees about Y instead of the win pose's 135.
                player.transform.localEulerAngles = new Vector3(0, -150, 0);

                // StartCoroutine fails on an inactive GameObject, so when the aligner is inactive
                // the model is only turned and no lose clip or look-at starts.
                if (this.gameObject.activeInHierarchy)
                {
                    if (mCurrentLoseLoopAnimIndex >= _LostAnims.Length)
                    {
                        mCurrentLoseLoopAnimIndex = 0;
                    }

                    mLoseAnim = _LostAnims[mCurrentLoseLoopAnimIndex];
                    mCurrentLoseLoopAnimIndex++;

                    // Turns the player toward the object named FailCameraNode for 0.3 seconds
                    // while the lose clip starts.
                    StartCoroutine(LookAtFailCam(player));
                    StartCoroutine(StartAnimLoop(_curPositionMode, mLoseAnim + "_Loop", mLoseAnim));
                }
               
                break;

            case PositionMode.PostChallenge:
                mOverRideAnimEvent = true;

                // Random pick, independent of the round-robin index; the integer Random.Range
                // excludes its upper bound, so every entry can be chosen.
                mWinAnim = _WinAnims[UnityEngine.Random.Range(0, _WinAnims.Length)];
                StartCoroutine(StartAnimLoop(_curPositionMode, mWinAnim + "_Loop", mWinAnim));

                mIsIdle = false;
                // Sets the warm-up flag, though PlayAnim stays muted until the next
                // SetPositionMode clears mOverRideAnimEvent.
                mIsWarmingUp = true;
                break;

            case PositionMode.FailChallenge:
                mOverRideAnimEvent = true;
                // Unlike PostChallenge, this leaves the idle and warm-up flags unchanged.
                mLoseAnim = _LostAnims[UnityEngine.Random.Range(0, _LostAnims.Length)];
                StartCoroutine(StartAnimLoop(_curPositionMode, mLoseAnim + "_Loop", mLoseAnim));
                break;

            case PositionMode.ChallengeAcceptedFromLeft:
                // No repositioning here: the player keeps its current place, enters from the left
                // and warms up afterwards.
                player.ballRigidbody.isKinematic = true;
                PlayerInFromLeftSide();
                mIsIdle = false;
                mIsWarmingUp = true;
                break;

            case PositionMode.MatchMakingIn:
                PlayerInMatchMaking();
                break;

            case PositionMode.ChallengeAcceptedFromRight:
                // Activates the aligner's own GameObject, not the player's, so the coroutines
                // started from it can run.
                gameObject.SetActive(true);
                PlayerInFromRightSide();
                break;

            case PositionMode.FTUE:
                // With a zero local pose under playerModelFTUERef the player takes that anchor's
                // world pose; assigning Transform.parent keeps the world pose, so restoring the
                // old parent leaves the player there.
                Transform parent = player.transform.parent;
                player.transform.parent = playerModelFTUERef.transform;
                player.transform.localPosition = Vector3.zero;
                player.transform.localRotation = Quaternion.Euler(Vector3.zero);
                player.transform.parent = parent;
                break;
        }

        if(OnPositionModeChanges != null)
        {
            OnPositionModeChanges(positionMode);
        }
	}

    /// <summary>
    /// A coin flip: Random.value above 0.5 picks Warmup_Knee, otherwise Warmup. The face lookup for
    /// "Warmup_Knee" searches category "Warmup" and type "Knee".
    /// </summary>
    void PlayWarmingUp()
    {
        string warmupAnim;
        float anim_sel = UnityEngine.Random.value;
        if (anim_sel > 0.5f)
        {
            warmupAnim = "Warmup_Knee";
        }
        else
        {
            warmupAnim = "Warmup";
        }

        PlayFacialBlendAnimation(warmupAnim);
        AvatarManager.pCurrentPlayer.pAnimation.Stop();
        AvatarManager.pCurrentPlayer.pAnimation.Play(warmupAnim);
    }

    /// <summary>
    /// Mutes PlayAnim and starts an endless Juggle loop that ends only when the aligner's
    /// coroutines are stopped, as SetPositionMode does.
    /// </summary>
    public void PlayWarmingUpForFTUE()
    {
        mOverRideAnimEvent = true;
        PlayFacialBlendAnimation(string.Empty);
        AvatarManager.pCurrentPlayer.pAnimation.Stop();
        StartCoroutine(StartWarmupLoop("Juggle", "Juggle"));
    }

    void PlayLockerRoomWarmUp()
    {
        string warmupAnim = "Warmup";
        PlayFacialBlendAnimation(string.Empty);
        AvatarManager.pCurrentPlayer.pAnimation.Stop();
        AvatarManager.pCurrentPlayer.pAnimation.Play(warmupAnim);
    }

    /// <summary>
    /// Plays Idle1; because "Idle1" has no second part, its face lookup ends in the neutral
    /// weights.
    /// </summary>
    public void PlayNextIdle()
    {
        string nextIdle = "Idle1";
        PlayFacialBlendAnimation(nextIdle);
        AvatarManager.pCurrentPlayer.pAnimation.Stop();
        AvatarManager.pCurrentPlayer.pAnimation.Play(nextIdle);
    }

    /// <summary>
    /// Does nothing if the player has no Animation; LeftIn plays, then Idle1 starts when it
    /// finishes.
    /// </summary>
    public void PlayerInFromLeftSide()
    {
        if (AvatarManager.pCurrentPlayer.pAnimation != null)
        {
            PlayFacialBlendAnimation(string.Empty);
            AvatarManager.pCurrentPlayer.pAnimation.Stop();
            AvatarManager.pCurrentPlayer.pAnimation.Play("LeftIn");
            AvatarManager.pCurrentPlayer.pAnimation.PlayQueued("Idle1");
        }
    }

    /// <summary>
    /// Also re-enables the GameObject that parents _BallRenderer; the face is left as it was.
    /// </summary>
    void PlayerInMatchMaking()
    {
        if (AvatarManager.pCurrentPlayer.pAnimation != null)
        {
            AvatarManager.pCurrentPlayer.pAnimation.Stop();
			AvatarManager.pCurrentPlayer._BallRenderer.transform.parent.gameObject.SetActive(true);
            AvatarManager.pCurrentPlayer.pAnimation.Play("Anim_MatchMaking_Player_Slow");
        }
    }

    /// <summary>
    /// Nothing is queued after LeftOut, unlike the two entry routines.
    /// </summary>
    public void PlayerOutToLeftSide()
    {
        if (AvatarManager.pCurrentPlayer.pAnimation != null)
        {
            PlayFacialBlendAnimation(string.Empty);
            AvatarManager.pCurrentPlayer.pAnimation.Stop();
            AvatarManager.pCurrentPlayer.pAnimation.Play("LeftOut");
        }
    }

    /// <summary>
    /// Unlike the left-side entry, it does not reset the face.
    /// </summary>
    public void PlayerInFromRightSide()
    {
        if (AvatarManager.pCurrentPlayer.pAnimation != null)
        {
            AvatarManager.pCurrentPlayer.pAnimation.Stop();
            AvatarManager.pCurrentPlayer.pAnimation.Play("RightIn");
            AvatarManager.pCurrentPlayer.pAnimation.PlayQueued("Idle1");
        }
    }

    /// <summary>
    /// Clears mIsIdle, so a later PlayAnim call with no other flag set runs this fallback again
    /// rather than PlayNextIdle.
    /// </summary>
    public void PlayIdleAnimation()
    {
        if (AvatarManager.pCurrentPlayer.pAnimation != null)
        {
            mIsIdle = false;
            PlayFacialBlendAnimation(string.Empty);
            AvatarManager.pCurrentPlayer.pAnimation.Stop();
            AvatarManager.pCurrentPlayer.pAnimation.Play("Idle1");

        }
    }

    /// <summary>
    /// An unknown clip name is ignored. A speed of 1 is normal rate, 0 freezes the clip and a
    /// negative value plays it backward.
    /// </summary>
    public void SetAnimationSpeed(string inAnimationName, float inSpeed = 1f)
    {
        AnimationState state = AvatarManager.pCurrentPlayer.pAnimation[inAnimationName];

        if(state != null)
        {
            state.speed = inSpeed;
        }
        else
        {

        }
    }

    public void PlayLockerRoomOutAnimation()
    {
        if (AvatarManager.pCurrentPlayer.pAnimation != null)
        {
            PlayFacialBlendAnimation(string.Empty);
            AvatarManager.pCurrentPlayer.pAnimation.Stop();
            AvatarManager.pCurrentPlayer.pAnimation.Play(_LockerRoomOutClipName);
        }
    }

    /// <summary>
    /// Returns 0 for a missing clip, which callers cannot tell from a zero-length one.
    /// </summary>
    public float GetClipLengthFor(string inClipName)
    {
        float clipLength = 0f;
        if(AvatarManager.pCurrentPlayer.pAnimation[inClipName] != null)
        {
            clipLength =  AvatarManager.pCurrentPlayer.pAnimation[inClipName].length;
        }
        else
        {
        }

        return clipLength;
    }

    /// <summary>
    /// Adds an event that calls functionName on the player's GameObject at time seconds into the
    /// clip; each call adds another event, so repeated calls stack duplicates.
    /// </summary>
    void AddAnimEvent(string clipName, string functionName, float time)
    {
        AnimationEvent evt = new AnimationEvent();
        evt.functionName = functionName;
        evt.time = time;
        AvatarManager.pCurrentPlayer.pAnimation.GetClip(clipName).AddEvent(evt);
    }

    /// <summary>
    /// Waits the one-shot's length in scaled time, then plays the loop only if _curPositionMode
    /// still equals the mode captured at the start. For "Win", the face uses "Win_OneShot"
    /// (category Win, type OneShot) and then "Win_Loop".
    /// </summary>
    IEnumerator StartAnimLoop(PositionMode curPostionMode, string loopName, string oneName)
    {
        AvatarManager.pCurrentPlayer.pAnimation.Play(oneName);
        PlayFacialBlendAnimation(oneName + "_OneShot");

        yield return new WaitForSeconds(AvatarManager.pCurrentPlayer.pAnimation[oneName].length);

        if(_curPositionMode == curPostionMode)
        {
            PlayFacialBlendAnimation(loopName);
            AvatarManager.pCurrentPlayer.pAnimation.Play(loopName);
        }
    }

    /// <summary>
    /// Counts the clip's length down with Time.deltaTime each frame and replays it at zero, so it
    /// repeats whatever its wrap mode; a 2 s clip at 60 fps restarts about every 120 frames, and a
    /// zero-length clip restarts every frame.
    /// </summary>
    IEnumerator StartWarmupLoop(string loopName, string oneName)
    {
        float anim_length = 0.0f;
        while (true)
        {
            if (anim_length <= 0.0f)
            {
                PlayFacialBlendAnimation(loopName);
                AvatarManager.pCurrentPlayer.pAnimation.Stop();
                AvatarManager.pCurrentPlayer.pAnimation.Play(loopName);
                anim_length = AvatarManager.pCurrentPlayer.pAnimation[loopName].length;
            }

            if (anim_length > 0.0f)
            {
                anim_length -= Time.deltaTime;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Adds a new ObLookAt aimed at FailCameraNode with _LockXY set, then removes it after 0.3 s of
    /// scaled time.
    /// </summary>
    IEnumerator LookAtFailCam(PrototypePlayer player)
    {
        ObLookAt lookAt = player.gameObject.AddComponent<ObLookAt>();
        lookAt._LookAtGameObjectName = "FailCameraNode";
        lookAt._LockXY = true;
        lookAt.BeginLookAt();

        yield return new WaitForSeconds(0.3f);

        Destroy(lookAt);
    }


    /// <summary>
    /// Name format is "Category_Type", e.g. "Win_Loop" splits to category "Win", type "Loop". A
    /// name with no underscore matches no type. Any miss falls
    /// through to the neutral weights below.
    /// </summary>
    void PlayFacialBlendAnimation(string animName)
    {
        // Without a current Face nothing happens, not even the neutral reset.
        Face curFace = Mannequin.Instance.GetCurrentFacialBlend() as Face;
        if (curFace == null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(animName))
        {
            // The first behaviour that yields a playable clip returns; if a behaviour's lookup
            // fails, the loop tries the next one.
            foreach (FacialBlendBehaviour faceBehaviour in faceAnimations)
            {
                if (curFace.ID.Contains(faceBehaviour._BlendID))
                {
                    if (faceBehaviour._BlendAnimationInfo != null && faceBehaviour._BlendAnimationInfo.Count > 0)
                    {
                        string[] anim_name = animName.Split('_');
                        // The category test is substring containment, so category "Win" also
                        // matches a first part "WinBig"; Find returns the first such entry.
                        FacialBlendBehaviour.BlendAnimationInfo blendAnim = faceBehaviour._BlendAnimationInfo.Find((p) => { return anim_name[0].Contains(p.animationCategory); });
                        if (blendAnim != null)
                        {
                            // The type must equal the second part exactly, and later parts are
                            // ignored: "A_B_C" uses type "B".
                            FacialBlendBehaviour.BlendAnimationInfo.BlendClipInfo blendAnimClip = blendAnim._BlendClipInfo.Find((clip) => { return anim_name.Length > 1 && clip.animationType == anim_name[1]; });

                            if (blendAnimClip != null)
                            {
                                FacialBlendBehaviour.BlendAnimationInfo.BlendClipInfo.GenderInfo gender_clip = blendAnimClip._Gender.Find((p) => { return p._Gender == AvatarManager.GetCurrentGender(); });

                                if (gender_clip != null && gender_clip.faceAnimation != null)
                                {
                                    // A clip already present under that name becomes the default
                                    // clip; otherwise it is added under its own name. Both paths
                                    // then play it by name.
                                    if (AvatarManager.pCurrentPlayer._PlayerGeoAnimation.GetClip(gender_clip.faceAnimation.name) != null)
                                    {
                                        AvatarManager.pCurrentPlayer._PlayerGeoAnimation.clip = gender_clip.faceAnimation;
                                    }
                                    else
                                    {
                                        AvatarManager.pCurrentPlayer._PlayerGeoAnimation.AddClip(gender_clip.faceAnimation, gender_clip.faceAnimation.name);
                                    }

                                    AvatarManager.pCurrentPlayer._PlayerGeoAnimation.Play(gender_clip.faceAnimation.name);
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Neutral path: stops any face clip, clears the default clip, then writes the face's
        // stored weights.
        AvatarManager.pCurrentPlayer._PlayerGeoAnimation.Stop();
        AvatarManager.pCurrentPlayer._PlayerGeoAnimation.clip = null;

        SkinnedMeshRenderer blendRenderer = Mannequin.Instance.skinRenderer;
        // Each mesh blend shape takes the weight whose _BlendNames entry has the same name, and
        // unmatched shapes keep their weight. _BlendNames is indexed up to _BlendWeights.Count, so
        // the two lists must be parallel.
        for (int i = 0; i < blendRenderer.sharedMesh.blendShapeCount; i++)
        {
            for (int j = 0; j < curFace._BlendWeights.Count; j++)
            {
                if (blendRenderer.sharedMesh.GetBlendShapeName(i) == curFace._BlendNames[j])
                {
                    blendRenderer.SetBlendShapeWeight(i, curFace._BlendWeights[j]);
                }
            }
        }
    }

    /// <summary>
    /// Ignores null or empty names; the face lookup uses the same name as the body clip.
    /// </summary>
    public void PlayAnimation(string inAnimName)
    {
        if (AvatarManager.pCurrentPlayer.pAnimation != null && !string.IsNullOrEmpty(inAnimName))
        {
            PlayFacialBlendAnimation(inAnimName);
            AvatarManager.pCurrentPlayer.pAnimation.Stop();
            AvatarManager.pCurrentPlayer.pAnimation.Play(inAnimName);
        }
    }

    /// <summary>
    /// Runs Win then Win_Loop without a mode change and passes the current mode, so the loop starts
    /// unless the mode changes first; earlier coroutines are not stopped.
    /// </summary>
    public void PlayFTUEWinAnimation()
    {
        AvatarManager.pCurrentPlayer.pAnimation.Stop();

        mOverRideAnimEvent = true;
        StartCoroutine(StartAnimLoop(_curPositionMode, "Win_Loop", "Win"));

        mIsIdle = false;
        mIsWarmingUp = false;
    }

    public void StopAnimation()
    {
        if (AvatarManager.pCurrentPlayer.pAnimation != null)
        {
            PlayFacialBlendAnimation(string.Empty);
            AvatarManager.pCurrentPlayer.pAnimation.Stop();
        }
    }

    /// <summary>
    /// Requires a SwipeRotator on the current player; enabling is paired with Init and disabling
    /// with DeInit.
    /// </summary>
    public void SetSwipingOnPlayer(bool isOn)
    {
        if(mSwipeRotator == null)
        {
            mSwipeRotator = AvatarManager.pCurrentPlayer.GetComponent<SwipeRotator>();
        }

        mSwipeRotator.enabled = isOn;

        if(isOn)
        {
            mSwipeRotator.Init();
        }
        else
        {
            mSwipeRotator.DeInit();
        }
    }
}
