/*
 * Drives a challenger character's body and face animations from the current PositionMode.
 * SetPositionMode is the entry point: it shows or hides the object and picks the body clip for the
 * mode. Each body clip choice is paired with PlayFirstMatchingFaceAnim, so the face Animation on
 * playerGeoAnimation follows the same clip name. The fail path runs a coroutine that plays a
 * one-shot clip and then a loop, and it checks the shared _curPositionMode so that a later mode
 * change cancels the handoff.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChallengerModelAligner : Singleton<ChallengerModelAligner>, IAligner
{
    /// <summary>
    /// Pairs a body clip name with the face clip to play alongside it; serializable so the pairs
    /// can be edited in the inspector.
    /// </summary>
    [Serializable]
    public class PositionModeFaceLink
    {
        public AnimationClip faceAnimation;
        public string animationName;
    }

    public Transform challengerModelPosRef;
    public Animation _Animation;
    /// <summary>
    /// Searched in order by PlayFirstMatchingFaceAnim, so if two entries share an animationName
    /// only the first is used.
    /// </summary>
    public PositionModeFaceLink[] faceAnimations;
    public Animation playerGeoAnimation;

    PositionMode _curPositionMode;

    const float eventDelay = 0.1f;
    private bool mIsIdle;
    private bool mIsWarmingUp;
    private bool mIsLockerWarmUp;


    #region Implementation of IAligner
    public PositionMode pCurrentPositionMode
    {
        get
        {
            return _curPositionMode;
        }
        set
        {
            _curPositionMode = value;
        }
    }

    public GameObject pGameObject
    {
        // Resolves through the registered singleton rather than this component, and yields null
        // before any instance is registered.
        get { if (Instance != null) { return Instance.gameObject; } return null; }
    }

    public Animation pAnimation
    {
        get { return _Animation; }
    }
    #endregion

    void Awake()
    {
        RegisterSingleton(this);
        // The model starts hidden; only SetPositionMode makes it visible again, for the modes it
        // handles.
        gameObject.SetActive(false);
        PlayWarmingUp();

    }

    public void SetPositionMode(PositionMode positionMode)
    {
        _curPositionMode = positionMode;
        _Animation.enabled = true;
        // Cleared on every mode change, so locker warm-up never survives a switch to another mode.
        mIsLockerWarmUp = false;
        switch (positionMode)
        {
            case PositionMode.ChallengeAcceptedFromLeft:
                gameObject.SetActive(true);
                mIsWarmingUp = true;
                PlayWarmingUp();
                break;
            case PositionMode.PostChallenge:
                gameObject.SetActive(true);
                PlayFirstMatchingFaceAnim("Win_Loop");
                _Animation.Stop();
                _Animation.Play("Win_Loop");
                mIsIdle = false;
                mIsWarmingUp = true;
                break;
            case PositionMode.FailChallenge:
                gameObject.SetActive(true);
                StartCoroutine(StartAnimLoop(_curPositionMode, "Loss_Loop", "Loss"));
                break;
            case PositionMode.Home:
                gameObject.SetActive(true);
				PlayNextIdle();
				mIsIdle = true;
				mIsWarmingUp = false;
                break;
            // Any unhandled mode resets the local transform to its parent's origin and hides the
            // model.
            default:
                transform.localPosition = Vector3.zero;
                transform.localRotation = Quaternion.identity;
                gameObject.SetActive(false);
                break;
        }
    }

    void PlayAnim()
    {
        if (mIsIdle)
        {
            PlayNextIdle();
        }
        else if (mIsWarmingUp)
        {
            PlayWarmingUp();
        }
        else if (mIsLockerWarmUp)
        {
            PlayLockerRoomWarmUp();
        }
    }

    void PlayWarmingUp()
    {
        String animName;
        float rand = UnityEngine.Random.value;
        // Random.value lies in [0,1], so about 70% of calls pick the knee warm-up; for example,
        // rand 0.25 gives "Warmup".
        if (rand > 0.3f)
        {
            animName = "Warmup_Knee";
        }
        else
        {
            animName = "Warmup";
        }

        PlayFirstMatchingFaceAnim(animName);
        _Animation.Stop();
        _Animation.Play(animName);
    }

    public void PlayLockerRoomWarmUp()
    {
        string animName = "Warmup";
        PlayFirstMatchingFaceAnim(animName);
        _Animation.Stop();
        _Animation.Play(animName);
    }

    public void PlayNextIdle()
    {
        String animName;
        float rand = UnityEngine.Random.value;
        if (rand > 0.9f)
        {
            animName = "Warmup_Knee";
        }
        else if(rand > 0.7f)
        {
            animName = "Warmup";
        }
        animName = "Idle1";
        PlayFirstMatchingFaceAnim(animName);
        _Animation.Stop();
        _Animation.Play(animName);
    }

    void AddAnimEvent(string clipName, string functionName, float time)
    {
        AnimationEvent animEvent = new AnimationEvent();
        animEvent.functionName = functionName;
        animEvent.time = time;
        _Animation.GetClip(clipName).AddEvent(animEvent);
    }

    /// <summary>
    /// The mode is captured when the coroutine starts. For example, FailChallenge plays "Loss",
    /// waits that clip's length, then starts "Loss_Loop" only if no other mode was set in the
    /// meantime.
    /// </summary>
    IEnumerator StartAnimLoop(PositionMode curPostionMode, string loopName, string oneName)
    {
        _Animation.Play(oneName);
        PlayFirstMatchingFaceAnim(oneName);
        yield return new WaitForSeconds(_Animation[oneName].length);
        if (_curPositionMode == curPostionMode)
        {
			PlayFirstMatchingFaceAnim(loopName);
			_Animation.Play(loopName);
        }
    }

    void PlayFirstMatchingFaceAnim(string animName)
    {
        foreach (PositionModeFaceLink anim in faceAnimations)
        {
            if (anim.animationName == animName)
            {
                playerGeoAnimation.clip = anim.faceAnimation;
                playerGeoAnimation.Play();
                return;
            }
        }
        // No face clip matches this body clip, so the face animation is stopped and blend shapes 0
        // to 3 are zeroed so the face does not stay frozen mid-expression.
        playerGeoAnimation.Stop();
        playerGeoAnimation.clip = null;
        SkinnedMeshRenderer _SkinnedMeshRenderer = playerGeoAnimation.GetComponent<SkinnedMeshRenderer>();
		_SkinnedMeshRenderer.SetBlendShapeWeight(0,0);
		_SkinnedMeshRenderer.SetBlendShapeWeight(1,0);
		_SkinnedMeshRenderer.SetBlendShapeWeight(2,0);
		_SkinnedMeshRenderer.SetBlendShapeWeight(3,0);
    }

    /// <summary>
    /// Does nothing when there is no Animation or the name is null or empty, and it does not change
    /// the face animation.
    /// </summary>
    public void PlayAnimation(string inAnimName)
    {
        if (_Animation != null && !string.IsNullOrEmpty(inAnimName))
        {
            _Animation.Stop();
            _Animation.Play(inAnimName);
        }
    }

    public void PlayIdleAnimation() {
        if(_Animation != null) {
            // Clears the idle flag while playing "Idle1" directly, without touching the face
            // animation.
            mIsIdle = false;
            _Animation.Stop();
            _Animation.Play("Idle1");
        }
    }

    public void StopAnimation()
    {
        if(_Animation != null)
        {
            _Animation.Stop();
        }
    }
}
