/*
 * Drives one challenger character model in a Unity scene. It dresses the model from OutfitData,
 * plays a body animation for each screen position, keeps facial clips or blend-shape expressions
 * in step with that animation, and keeps a blob shadow under the spine. Awake keeps each
 * renderer's starting materials so that ResetOutfit can put them back after Unload frees any
 * spawned shoe and hair objects. LoadOutfit compares each article's ID with the previously applied
 * _OutfitData, reloads only the pieces that changed, then stores the new data, and Update raises
 * OnChallengerOutfitReady once the pending-load counter reads zero. SetPositionMode is the entry
 * point for animation, and the mode it records is checked again later by StartAnimLoop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelneRa;
using Facebook.Unity;
using UnityEngine;
using Random = UnityEngine.Random;

public class PrototypeChallenger : MonoBehaviour , IAligner
{
    public string mChallengerID;
    private GameObject shoesObj;
    private GameObject hairObj;
    public SkinnedMeshRenderer shirtRenderer;
    public SkinnedMeshRenderer shortsRenderer;
    public SkinnedMeshRenderer socksRenderer;
    public SkinnedMeshRenderer eyewearRenderer;
    public SkinnedMeshRenderer shoesRenderer;
    public SkinnedMeshRenderer hairRenderer;
    public SkinnedMeshRenderer skinRenderer;

    public MannequinLimb[] challengerLimbs;
    public MeshRenderer ballRenderer;

    public Transform _SpineCenter;
    public Transform _BlobShadow;

    /// <summary>
    /// Handed to the shirt, shorts and hair loads in LoadOutfit along with the target renderer.
    /// </summary>
    [SerializeField] private SkinnedMeshRenderer[] challengerMeshInfo; // Compatability information
    [SerializeField] private SkinnedMeshRenderer defaultHairInfo;


    private bool mShowBlobShadow = false;
    public Vector3 _BlobShadowOffset = Vector3.zero;
    
    private Material[] startupMaterials;
    private Material[] startupShirtMaterials;
    private Material[] startupShoesMaterials;
    private Material[] startupShortsMaterials;
    private Material[] startupSocksMaterials;
    private Material[] startupBallMaterials;
    private Face mCurrentFace;
    /// <summary>
    /// Pending-load counter: OnBallLoaded lowers it, and Update treats zero as every piece being
    /// finished.
    /// </summary>
    private int mPlayerOutfitCount;
    private bool mIsLoadingOutfit; // Have we started loading the outfit
    /// <summary>
    /// Invoked from Update with this challenger once loading finishes, then not again until
    /// LoadOutfit runs.
    /// </summary>
    public Action<PrototypeChallenger> OnChallengerOutfitReady;
    [HideInInspector]
    public OutfitData _OutfitData;
    public bool pIsOutfitReady = false;
    public Transform challengerModelPosRef;
    public GameObject pGameObject
    {
        get { return gameObject; }
    }

    public Animation pAnimation
    {
        get { return _Animation; }
    }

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

    // All Article Types
    public ArticleType[] articleTypes
    {
        // Enum.GetValues builds a new array on every read, so each access allocates.
        get { return (ArticleType[]) Enum.GetValues(typeof(ArticleType)); }
    }

    public Face pCurrentFace
    {
        set { mCurrentFace = value; }
        get { return mCurrentFace; }
    }

    public SkinnedMeshRenderer[] pChallengerMeshInfo
    {
        get { return challengerMeshInfo; }
    }

    public SkinnedMeshRenderer pDefaultHairInfo
    {
        get { return defaultHairInfo; }
    }

    private void Awake()
    {
        // Default
        if (shirtRenderer == null)
        {
            // The model must have a direct child with this name, otherwise the chained
            // GetComponent call throws.
            shirtRenderer = transform.Find("Shirt_Geo").GetComponent<SkinnedMeshRenderer>();
        }

        if (shortsRenderer == null)
        {
            shortsRenderer = transform.Find("Pants_Geo").GetComponent<SkinnedMeshRenderer>();
        }

        if (socksRenderer == null)
        {
            socksRenderer = transform.Find("Socks_Geo").GetComponent<SkinnedMeshRenderer>();
        }

        if (shoesRenderer == null)
        {
            shoesRenderer = transform.Find("Shoe_Geo").GetComponent<SkinnedMeshRenderer>();
        }

        if (skinRenderer == null)
        {
            skinRenderer = transform.Find("Player_Geo").GetComponent<SkinnedMeshRenderer>();
        }

        // Reading materials gives each renderer its own material instances; the arrays are kept so
        // ResetOutfit can assign them back.
        startupMaterials = skinRenderer.materials;
        startupShirtMaterials = shirtRenderer.materials;
        startupShoesMaterials = shoesRenderer.materials;
        startupShortsMaterials = shortsRenderer.materials;
        startupSocksMaterials = socksRenderer.materials;
        // The ball renderer is optional, so its snapshot stays null when none is assigned.
        startupBallMaterials = ballRenderer != null ? ballRenderer.materials : null;
    }

    public void SetChallengerInfo()
    {
    }

    /// <summary>
    /// Unload any assets we have
    /// </summary>
    private void Unload()
    {
        if (shoesObj != null)
        {
            Destroy(shoesObj);
            shoesObj = null;
            // A spawned shoe object has replaced the shoe renderer, so once it is destroyed the
            // field is pointed back at the model's own Shoe_Geo child for ResetOutfit to restore.
            shoesRenderer = transform.Find("Shoe_Geo").GetComponent<SkinnedMeshRenderer>();
        }
        if (hairObj != null)
        {
            Destroy(hairObj);
            hairObj = null;
        }

        if (hairRenderer != null)
        {
            // Destroys the whole hair GameObject and leaves hairRenderer null, which is what a
            // later hair Load and Face.Apply receive.
            Destroy(hairRenderer.gameObject);
            hairRenderer = null;
        }

        // Runs after the Destroy calls so meshes and textures that were used only by the removed
        // objects can be released.
        Resources.UnloadUnusedAssets();
    }

    public void ResetOutfit()
    {
        Unload();
        // Each part is given its own startup materials, which returns all of them to the look the
        // prefab had at Awake.
        skinRenderer.materials = startupMaterials;
        shirtRenderer.materials = startupShirtMaterials;
        shoesRenderer.materials = startupShoesMaterials;
        shortsRenderer.materials = startupShortsMaterials;
        socksRenderer.materials = startupSocksMaterials;
        ballRenderer.materials = startupBallMaterials;
    }

    void Update()
    {
        // if our outfit are now completly loaded, notify
        if (mIsLoadingOutfit && mPlayerOutfitCount == 0)
        {
            if( OnChallengerOutfitReady!= null)
                OnChallengerOutfitReady( this );

            mIsLoadingOutfit = false;
            pIsOutfitReady = true;
        }
        
        // Align Shadows
        if ( mShowBlobShadow && _BlobShadow != null && _SpineCenter != null)
        {
            // The shadow follows the spine in world space, and then its local height is zeroed so
            // it stays on the parent's ground plane; a spine at (1, 0.9, 2) with offset (0, 0,
            // 0.1) places it at (1, 0.9, 2.1), then local y becomes 0.
            Vector3 lPos = _SpineCenter.position;
            _BlobShadow.position = lPos + _BlobShadowOffset;
            lPos = _BlobShadow.localPosition;
            lPos.y = 0;
            _BlobShadow.localPosition = lPos;
        }
    }

    public void ShowBlobShadow(bool inShowShadow = true)
    {
        mShowBlobShadow = inShowShadow;
        // Unlike Update, this uses _BlobShadow and _SpineCenter without a null check, so both must
        // be assigned before it is called.
        _BlobShadow.gameObject.SetActive(inShowShadow);
        _BlobShadow.position = _SpineCenter.position + _BlobShadowOffset;
    }

    public void LoadOutfit(OutfitData inOutfitdata)
    {
        pIsOutfitReady = false;
        mIsLoadingOutfit = true;
        // The counter is restarted for this load, and Update reports the outfit ready when the
        // counter reads zero.
        mPlayerOutfitCount = 0;

        // Shirt, shorts, socks and shoes are compared directly, so both outfits must already hold
        // non-null values for them; skin, eyewear, hair and Face are treated as optional.
        if (_OutfitData.shirt.ID != inOutfitdata.shirt.ID)
        {
            inOutfitdata.shirt.Load(shirtRenderer, challengerLimbs, pChallengerMeshInfo);
        }

        if (_OutfitData.shorts.ID != inOutfitdata.shorts.ID)
        {
            inOutfitdata.shorts.Load(shortsRenderer, challengerLimbs, pChallengerMeshInfo);
        }

        if (inOutfitdata.skin != null)
        {
            if (_OutfitData.skin == null || _OutfitData.skin.ID != inOutfitdata.skin.ID)
            {
                inOutfitdata.skin.Load(skinRenderer, challengerLimbs);
            }
        }

        if (_OutfitData.socks.ID != inOutfitdata.socks.ID)
        {
            inOutfitdata.socks.Load(socksRenderer);
        }

        if (inOutfitdata.eyewear != null && string.IsNullOrEmpty(inOutfitdata.eyewear.ID))
        {
            if (_OutfitData.eyewear == null || _OutfitData.eyewear.ID != inOutfitdata.eyewear.ID)
            {
                inOutfitdata.eyewear.Load(eyewearRenderer);
            }
        }

        if (_OutfitData.shoes.ID != inOutfitdata.shoes.ID)
        {
            inOutfitdata.shoes.Load(shoesRenderer);
        }

        if (inOutfitdata.eyewear != null)
        {
            if (_OutfitData.eyewear == null || _OutfitData.eyewear.ID != inOutfitdata.eyewear.ID)
            {
                inOutfitdata.eyewear.Load(eyewearRenderer);
            }
        }

        if (inOutfitdata.hair != null)
        {
            if (_OutfitData.hair == null || _OutfitData.hair.ID != inOutfitdata.hair.ID)
            {
                inOutfitdata.hair.Load(hairRenderer,pChallengerMeshInfo, defaultHairInfo);
            }
        }

        if (inOutfitdata.Face != null)
        {
            if (_OutfitData.Face == null || _OutfitData.Face.ID != inOutfitdata.Face.ID)
            {
                // Face is applied after the skin, hair and eyewear loads, so it works on those
                // renderers as they now stand.
                inOutfitdata.Face.Apply(skinRenderer, hairRenderer, eyewearRenderer);
            }
        }

        // Every load resets the jersey to a fixed name, number and colour, whatever the outfit
        // data holds.
        JerseyManager.UpdateJerseyName("PLAYER");
        JerseyManager.UpdateJerseyNumber("7");
        JerseyManager.SetJerseyColor(CustomJerseyColor.WHITE);
        // Stored only at the end, so every comparison above is made against the previous outfit.
        _OutfitData = inOutfitdata;
    }

    private void OnBallLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
    {
        if (inEvent == ResourceEvent.COMPLETE)
        {
            if (ballRenderer != null)
            {
                // A material from an asset bundle is passed through the shader fix, then a
                // one-element array replaces all of the ball's materials.
                Material lMaterial = AssetBundleShaderFix.FixShader((Material) inObject);
                ballRenderer.materials = new [] { lMaterial};
            }

            // Only COMPLETE events lower the counter, so other events leave the outfit pending.
            mPlayerOutfitCount--;
        }
    }

    private void OnDestroy()
    {
        // Only the hair object is cleaned up here.
        if (hairObj != null)
        {
            Destroy(hairObj);
        }
    }

    #region Challenger Animations
    private PositionMode _curPositionMode;
    public void SetPositionMode(PositionMode positionMode)
    {
        _curPositionMode = positionMode;
        // Every mode change re-enables the Animation component and clears the locker warm-up flag
        // before the mode's own setup runs.
        _Animation.enabled = true;
        mIsLockerWarmUp = false;
        switch (positionMode)
        {
            case PositionMode.ChallengeAcceptedFromLeft:
                gameObject.SetActive( true );
                PlayerInFromLeftSide();
                break;
            case PositionMode.PostChallenge:
                gameObject.SetActive( true );

                // The integer Random.Range excludes its maximum, so a list of three names gives
                // index 0, 1 or 2; the list must not be empty.
                mWinAnim = _WinAnims[Random.Range(0, _WinAnims.Length)];
                // Plays the chosen clip once, then its "_Loop" variant, for example "Win1"
                // followed by "Win1_Loop".
                StartCoroutine(StartAnimLoop(_curPositionMode, mWinAnim + "_Loop", mWinAnim));
                mIsIdle = false;
                mIsWarmingUp = true;
                break;
            case PositionMode.FailChallenge:
                gameObject.SetActive( true );
                mLoseAnim = _LostAnims[Random.Range(0, _LostAnims.Length)];
                StartCoroutine(StartAnimLoop(_curPositionMode, mLoseAnim + "_Loop", mLoseAnim));
                break;
            case PositionMode.Home:
                gameObject.SetActive( true );

                PlayNextIdle();
                mIsIdle = true;
                mIsWarmingUp = false;
                break;
            case PositionMode.ChallengeAcceptedFromRight:
                gameObject.SetActive( true );

                PlayerInFromRightSide();
                break;
            case PositionMode.MatchMakingIn:
                gameObject.SetActive( true );

                ChallengerMatchMakingIn();
                break;

            // Any other mode moves the model back to its local origin and hides it.
            default:
                transform.localPosition = Vector3.zero;
                transform.localRotation = Quaternion.identity;
                gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Picks one routine by flag priority: idle first, then warm-up, then locker warm-up; it plays
    /// nothing when none of these flags is set.
    /// </summary>
    private void PlayAnim()
    {
        if (mIsIdle)
        {
            PlayNextIdle();
        }
        else if (mIsWarmingUp)
        {
            PlayWarmingUp();
        }
        else if(mIsLockerWarmUp)
        {
            PlayLockerRoomWarmUp();
        }
    }

    private void PlayWarmingUp()
    {
        string lAnimName;
        float lRand = UnityEngine.Random.value;
        // Random.value lies in 0..1, so the knee warm-up is chosen about 70% of the time.
        if (lRand > 0.3f)
        {
            lAnimName = "Warmup_Knee";
        }
        else
        {
            lAnimName = "Warmup";
        }
        PlayFirstMatchingFaceAnim(lAnimName);
        _Animation.Stop();
        _Animation.Play(lAnimName);
    }

    public void PlayLockerRoomWarmUp()
    {
        string lAnimName = "Warmup";
        PlayFirstMatchingFaceAnim(lAnimName);
        _Animation.Stop();
        _Animation.Play(lAnimName);
    }

    public void PlayNextIdle()
    {
        string lAnimName;
        float lRand = UnityEngine.Random.value;
        if (lRand > 0.9f)
        {
            lAnimName = "Warmup_Knee";
        }
        else if (lRand > 0.7f)
        {
            lAnimName = "Warmup";
        }
        lAnimName = "Idle1";
        PlayFirstMatchingFaceAnim(lAnimName);
        _Animation.Stop();
        _Animation.Play(lAnimName);
    }

    public void PlayerInFromLeftSide()
    {
        if (_Animation != null)
        {
            _Animation.Stop();

            // An empty name skips the clip search and only resets the face to its static blend
            // weights.
            PlayFirstMatchingFaceAnim( string.Empty );

            _Animation.Play("LeftIn");

            // The queued Idle1 clip starts when LeftIn finishes, so the model settles into idle
            // without a further call.
            _Animation.PlayQueued("Idle1");
        }
    }

    public void PlayerOutToLeftSide()
    {
        if (_Animation != null)
        {
            _Animation.Stop();
            _Animation.Play("LeftOut");
        }
    }

    public void PlayerInFromRightSide()
    {
        if (_Animation != null)
        {
            _Animation.Stop();

            PlayFirstMatchingFaceAnim(string.Empty);

            _Animation.Play("RightIn");
            _Animation.PlayQueued("Idle1");
        }
    }


    public void PlayerOutToRightSide()
    {
        if (_Animation != null)
        {
            _Animation.Stop();
            _Animation.Play("RightOut");
        }
    }

    /// <summary>
    /// Adds an event that calls the named method on this GameObject when the clip reaches the given
    /// time in seconds; a clip with this name must exist on _Animation.
    /// </summary>
    private void AddAnimEvent(string clipName, string functionName, float time)
    {
        AnimationEvent animationEvent = new AnimationEvent();
        animationEvent.functionName = functionName;
        animationEvent.time = time;
        _Animation.GetClip(clipName).AddEvent(animationEvent);
    }

    /// <summary>
    /// Serializable, so its pairs of a clip and a name can be edited in the Inspector.
    /// </summary>
    [Serializable]
    public class PositionModeFaceLink
    {
        public AnimationClip faceAnimation;
        public string animationName;
    }

    public List<FacialBlendBehaviour> faceAnimations;
    public Animation playerGeoAnimation;

    private IEnumerator StartAnimLoop(PositionMode curPostionMode, string loopName, string oneName)
    {
        _Animation.Play(oneName);
        PlayFirstMatchingFaceAnim( oneName + "_OneShot" );
        // Waits for the one-shot clip's length in seconds, measured at normal playback speed.
        yield return new WaitForSeconds(_Animation[oneName].length);

        // If another SetPositionMode call changed the mode during the wait, the loop is not
        // started, so an old coroutine cannot override the new mode.
        if ( _curPositionMode == curPostionMode )
        {
            PlayFirstMatchingFaceAnim(loopName);
            _Animation.Play(loopName);
        }
    }

    /// <summary>
    /// The name is split on '_'. A category matches when the first part contains it, the second
    /// part must equal the clip type, and the gender entry must equal this GameObject's tag. For
    /// "Win1_OneShot", a category "Win" matches "Win1", and then type "OneShot" is looked up. A
    /// name without '_' throws once a category matches. If no clip is found, the face falls back to
    /// static weights.
    /// </summary>
    private void PlayFirstMatchingFaceAnim( string animName)
    {
        if (mCurrentFace == null)
            return;
        if(!string.IsNullOrEmpty(animName))
        {
            foreach ( FacialBlendBehaviour lBehaviour in faceAnimations )
            {
                // Substring match, taken in list order, so the first behaviour whose blend ID
                // appears in the face ID wins.
                if( mCurrentFace.ID.Contains(lBehaviour._BlendID) )
                {
                    if ( lBehaviour._BlendAnimationInfo != null && lBehaviour._BlendAnimationInfo.Count > 0 )
                    {
                        string[] lAnimName = animName.Split('_');
                        FacialBlendBehaviour.BlendAnimationInfo lBlendInfo = lBehaviour._BlendAnimationInfo.Find(p => lAnimName[0].Contains(p.animationCategory));
                        if ( lBlendInfo != null )
                        {
                            FacialBlendBehaviour.BlendAnimationInfo.BlendClipInfo lBlendClipInfo = lBlendInfo._BlendClipInfo.Find(clip => clip.animationType == lAnimName[1]);
                            if ( lBlendClipInfo!= null )
                            {
                                FacialBlendBehaviour.BlendAnimationInfo.BlendClipInfo.GenderInfo lGenderInfo =
                                    lBlendClipInfo._Gender.Find(p => p._Gender == gameObject.tag);
                                if ( lGenderInfo != null && lGenderInfo.faceAnimation != null )
                                {
                                    // A clip that is already registered becomes the default clip;
                                    // otherwise it is added under its own name, and then it is
                                    // played by that name.
                                    if (playerGeoAnimation.GetClip(lGenderInfo.faceAnimation.name) != null)
                                    {
                                        playerGeoAnimation.clip = lGenderInfo.faceAnimation;
                                    }
                                    else
                                    {
                                        playerGeoAnimation.AddClip(lGenderInfo.faceAnimation,
                                            lGenderInfo.faceAnimation.name);
                                    }
                                    playerGeoAnimation.Play(lGenderInfo.faceAnimation.name);
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }
        
        // Fallback for an empty name or no match: stop any face clip, then set each mesh blend
        // shape whose name appears in the face's _BlendNames to the paired weight.
        playerGeoAnimation.Stop();
        playerGeoAnimation.clip = null;
        if ( mCurrentFace != null )
        {
            for ( int j = 0; j < skinRenderer.sharedMesh.blendShapeCount; j++ )
            {
                // k is bounded by _BlendWeights.Count but also indexes _BlendNames, so the names
                // list must be at least as long as the weights list.
                for ( int k = 0; k < mCurrentFace._BlendWeights.Count; k++ )
                {

                    if ( skinRenderer.sharedMesh.GetBlendShapeName( j ) == mCurrentFace._BlendNames[k] )
                    {
                        skinRenderer.SetBlendShapeWeight( j, mCurrentFace._BlendWeights[k] );
                    }
                }
            }
        }
    }

    private bool mIsIdle;
    private bool mIsWarmingUp;
    private bool mIsLockerWarmUp;
    private string mWinAnim;
    private string mLoseAnim;
    private const float eventDelay = .1f;
    public Animation _Animation;
    /// <summary>
    /// Base clip names; StartAnimLoop needs a clip with each name and one with the "_Loop" suffix.
    /// </summary>
    public string[] _WinAnims;
    public string[] _LostAnims;
    #endregion

    public void PlayAnimation(string inAnimName)
    {
        if ( _Animation != null && string.IsNullOrEmpty(inAnimName) == false )
        {
            _Animation.Stop();
            PlayFirstMatchingFaceAnim(string.Empty);
            _Animation.Play( inAnimName );
        }
    }

    public void PlayIdleAnimation()
    {
        if (_Animation != null)
        {
            // Clears the idle flag, so PlayAnim will not select the random idle routine
            // afterwards.
            mIsIdle = false;
            _Animation.Stop();
            PlayFirstMatchingFaceAnim(string.Empty);
            _Animation.Play("Idle1");
        }
    }

    public void StopAnimation()
    {
        if (_Animation != null)
        {
            _Animation.Stop();
        }
    }

    void OnInitialWinAnimEnds()
    {
        _Animation.Stop();
        // Switches straight to the win loop, without the mode check that StartAnimLoop makes.
        _Animation.Play(mWinAnim + "_Loop");
    }

    void OnInitialLoseAnimEnds()
    {
        // Plays the loss one-shot clip again and then its loop, for the current mode.
        StartCoroutine(StartAnimLoop(_curPositionMode,  mLoseAnim + "_Loop",  mLoseAnim));
    }

    private void ChallengerMatchMakingIn()
    {
        if (_Animation != null)
        {
            _Animation.Stop();
            PlayFirstMatchingFaceAnim( string.Empty );
           // The face is reset to static weights before the matchmaking clip plays.
           _Animation.Play( "Anim_MatchMaking_Opponet_Slow" );
        }
    }

}
