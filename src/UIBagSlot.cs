/*
 * Drives one bag slot tile from a GachaContent. Initialize binds the slot to its content, shows
 * one of four state roots (empty, filled, unlocking, ready to open), subscribes to the content's
 * state-change event and loads the bag image named by the catalog's gacha entry. When the slot
 * index matches the manager's new-slot index, the image first appears on an animated copy that
 * Update slides toward the slot during "Bagjumping_in". A coroutine then restores the filled look.
 * Update also refreshes the timer and open-now cost every frame while unlocking, and tutorials
 * start once the image is in place.
 */
using SelneRa;
using SelneRa.SoccerHeroes.Gameplay.Bag;

using UnityEngine;
using System.Collections;
using System;
using System.Linq;

public class UIBagSlot : MonoBehaviour
{
    #region Fields
    [SerializeField]
    [Header("UI")]
    private   UILabel mLblEmptyBagSlot;
    [SerializeField]
    private   GameObject mContainerBagAvailable;
    [SerializeField]
    private   UITexture mTextureOfBag;
    [SerializeField]
    private   UISprite mSpriteBaseEmptyLocked;
    [SerializeField]
    private   UISprite mSpriteBaseUnlocking;
    [SerializeField]
    private   UISprite mSpriteBaseReadyToOpen;
    [SerializeField]
    private   UILabel mLblOpenNow;
    [SerializeField]
    private   UILabel mLblCurrency;
    [SerializeField]
    private   UILabel mLblUnlockTime;
    [SerializeField]
    private   GameObject mContainerLocked;
    [SerializeField]
    private   UILabel mLblLockedTimer;
    [SerializeField]
    private   GameObject mContainerTimer;
    [SerializeField]
    private   UILabel mLblTimerLeft;
    [SerializeField]
    private   Color mBagFilledStateColor;

    [SerializeField]
    private   GameObject mEmptyState;

    [SerializeField]
    private   GameObject mFilledState;
    
    [SerializeField]
    private   GameObject mUnlockingState;
    
    [SerializeField]
    private   GameObject mReadyToOpenState;

    [SerializeField]
    private   Animator mGachaShowAnimator;

    [SerializeField]
    private   UITexture mGachaAnimationTexture;

    [SerializeField]
    private   ParticleSystem mGachaLandedParticleSystem;

    [SerializeField]
    private   Anim3D mAnim3D;

    /// <summary>
    /// True while a newly placed bag's arrival animation is pending; cleared when the landing
    /// particles start.
    /// </summary>
    private   bool mIsNewGacha;
    private   GachaContent mGachaContent;
    /// <summary>
    /// The animated copy's starting position, restored afterwards so a later arrival starts from
    /// the same place.
    /// </summary>
    private   Vector3 mGachaInAnimStartPosition;
    /// <summary>
    /// Together with mAnimationTimeElapsed, turns elapsed time into animation progress in Update.
    /// </summary>
    private   float mAnimDuration;
    private   float mAnimationTimeElapsed;
    #endregion

    #region Properties
    public GachaContent pGachaContent
    {
        get
        {
            return mGachaContent;
        }
    }
    #endregion

    #region Methods
    private void Start()
    {
        mLblEmptyBagSlot.text = Localization.Get("bag") + "\n" + Localization.Get("slot");
    }

    /// <summary>
    /// Keeps the landing effect off until Update activates it on the next arrival.
    /// </summary>
    private void OnDisable()
    {
        mGachaLandedParticleSystem.gameObject.SetActive(false);
    }

    /// <summary>
    /// Detaches so the content's event stops calling into a destroyed slot.
    /// </summary>
    private void OnDestroy()
    {
        if (mGachaContent != null)
            mGachaContent.OnBagSlotStateChange -= OnBagSlotStateChanged;
    }

    /// <summary>
    /// A null content leaves the slot unchanged.
    /// </summary>
    public void Initialize(GachaContent gachaContent, int indexNo)
    {
        if (gachaContent == null)
            return;

        DisableEveryThing();

        if(GachaManager.pInstance.pNewBagSlotIndexNo == indexNo)
        {
            mIsNewGacha = true;
            // First throws if the controller has no clip named "Bagjumping_in", so the controller
            // must contain one.
            mAnimDuration = mGachaShowAnimator.runtimeAnimatorController.animationClips.First(x => x.name == "Bagjumping_in").length;
            mAnimationTimeElapsed = 0;
        }
        else
        {
            mIsNewGacha = false;
        }

        // Detaches from the previous content before switching, so its state changes no longer
        // drive this slot.
        if (mGachaContent != null)
            mGachaContent.OnBagSlotStateChange -= OnBagSlotStateChanged;
        mGachaContent = gachaContent;
        // The collider is turned off only for the Empty state.
        GetComponent<BoxCollider>().enabled = true;
        if (mGachaContent.bagSlotState == BagSlotState.Empty)
        {
            GetComponent<BoxCollider>().enabled = false;
            SetStateForEmpty();
        }
        else if (mGachaContent.bagSlotState == BagSlotState.Filled)
        {
            if (!mIsNewGacha)
            {
                SetStateForFilled();
            }
            else
            {
                SetStateForFilled();
                // A new bag's slot image stays hidden until the arrival animation ends, when the
                // coroutine shows it.
                mTextureOfBag.gameObject.SetActive(false);
            }
        }
        else if (mGachaContent.bagSlotState == BagSlotState.ReadyToOpen)
        {
            SetStateForReadyToOpen();
        }
        else if (mGachaContent.bagSlotState == BagSlotState.Unlocking)
        {
            SetStateForUnlocking();
        }
        if(mGachaContent.gachaId != string.Empty)
        {
            mGachaLandedParticleSystem.gameObject.SetActive(false);
            var gachaObj = BRADADEX.WebService.GSConfiguration.mCatalog.gacha[mGachaContent.gachaId];
            SetRequiredTexture(gachaObj.imageAssetId);
        }

        // Removing before adding keeps a single subscription when Initialize runs again with the
        // same content.
        mGachaContent.OnBagSlotStateChange -= OnBagSlotStateChanged;
        mGachaContent.OnBagSlotStateChange += OnBagSlotStateChanged;
    }

    /// <summary>
    /// Redraws the slot the same way Initialize does, but without the new-bag handling.
    /// </summary>
    private void OnBagSlotStateChanged(BagSlotState state)
    {
        GetComponent<BoxCollider>().enabled = true;
        DisableEveryThing();
        if (state == BagSlotState.Empty)
        {
            GetComponent<BoxCollider>().enabled = false;
            SetStateForEmpty();
        }
        else if (state == BagSlotState.Filled)
        {
            SetStateForFilled();
        }
        else if (state == BagSlotState.ReadyToOpen)
        {
            SetStateForReadyToOpen();
        }
        else if (state == BagSlotState.Unlocking)
        {
            SetStateForUnlocking();
        }
    }

    private void SetRequiredTexture(string assetID)
    {
        ResourceManager.Load(assetID, OnTextureLoaded, ResourceManager.ResourceType.Object, null, true, false);
    }

    /// <summary>
    /// Only COMPLETE is handled; on an error the slot keeps its previous texture.
    /// </summary>
    private void OnTextureLoaded(ResourceEvent inEvent, string inURL, System.Object inObject, System.Object inUserdata)
    {
        if (inEvent == ResourceEvent.COMPLETE)
        {
            mTextureOfBag.mainTexture = inObject as Texture;
            if (mIsNewGacha)
            {
                mGachaAnimationTexture.mainTexture = inObject as Texture;
                mGachaShowAnimator.transform.parent.gameObject.SetActive(true);
                mGachaInAnimStartPosition = mGachaShowAnimator.transform.parent.position;
                StartCoroutine("DisableAnimatedObjectAndShowFilledState");
            }
            else
            {
                StartTutorialIfRequired();
            }
        }
    }

    /// <summary>
    /// Checks once per frame until the animator leaves "Bagjumping_in", then waits one more frame.
    /// It then swaps the animated copy for the slot image at 0.9 scale, resets the copy's position
    /// and redraws the filled state before any tutorial starts.
    /// </summary>
    private IEnumerator DisableAnimatedObjectAndShowFilledState()
    {
        while (mGachaShowAnimator.GetCurrentAnimatorStateInfo(0).IsName("Bagjumping_in"))
        {
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForEndOfFrame();
        mTextureOfBag.gameObject.SetActive(true);
        mGachaShowAnimator.transform.parent.gameObject.SetActive(false);
        mGachaShowAnimator.transform.parent.position = mGachaInAnimStartPosition;
        mTextureOfBag.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        DisableEveryThing();
        SetStateForFilled();

        StartTutorialIfRequired();
    }

    /// <summary>
    /// Runs the tutorials in order, the description one first and then the instruction one. Only
    /// when both are complete does it finish GachaApiWaitTut.
    /// </summary>
    private void StartTutorialIfRequired()
    {
        if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("gacha_slot_instruction_description"))
        {
            Singleton<TutorialManager>.Instance.StartTutorial("gacha_slot_instruction_description");
        }
        else if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("gacha_slot_instruction"))
        {
            Singleton<TutorialManager>.Instance.StartTutorial("gacha_slot_instruction");
        }
        else
        {
            Singleton<TutorialManager>.Instance.FinishTutorial("GachaApiWaitTut", true);
        }
    }

    /// <summary>
    /// Called before each state setter, so only one state root stays active and a previous "Jump"
    /// animation stops.
    /// </summary>
    private void DisableEveryThing()
    {
        mEmptyState.gameObject.SetActive(false);
        mFilledState.gameObject.SetActive(false);
        mUnlockingState.gameObject.SetActive(false);
        mReadyToOpenState.gameObject.SetActive(false);
        mAnim3D.Stop();
    }

    private void SetStateForEmpty()
    {
        mEmptyState.gameObject.SetActive(true);
        mTextureOfBag.gameObject.SetActive(false);
    }

    private void SetStateForFilled()
    {
        mFilledState.gameObject.SetActive(true);
        SetTextForLabelWithTimeSpan(mLblLockedTimer, mGachaContent.timeRemaining);
        // The cost is the minutes remaining times the catalog's hcPerMinUnlockTime rate, rounded
        // up; for example, 120 seconds left at a rate of 2 gives 4. The rate is parsed from the
        // catalog on every call.
        mLblCurrency.text =  Mathf.CeilToInt((float)(((mGachaContent.timeRemaining) / 60)) * float.Parse(BRADADEX.WebService.GSConfiguration.mCatalog.common["hcPerMinUnlockTime"].attribute)).ToString();
        mTextureOfBag.gameObject.SetActive(true);
    }
    
    private void SetStateForUnlocking()
    {
        SetTextForLabelWithTimeSpan(mLblTimerLeft, mGachaContent.timeRemaining);
        mLblCurrency.text =  Mathf.CeilToInt((float)(((mGachaContent.timeRemaining) / 60)) * float.Parse(BRADADEX.WebService.GSConfiguration.mCatalog.common["hcPerMinUnlockTime"].attribute)).ToString();
        mUnlockingState.gameObject.SetActive(true);
        mTextureOfBag.gameObject.SetActive(true);
    }

    private void Update()
    {
        if (mIsNewGacha)
        {
            if (mGachaShowAnimator.GetCurrentAnimatorStateInfo(0).IsName("Bagjumping_in"))
            {
                mAnimationTimeElapsed += Time.deltaTime;
                // Lerps from the current position, so each frame the copy closes part of the
                // remaining horizontal gap to the slot image, keeping y and z. The fraction is
                // elapsed time over clip length divided by playback speed: a 1 s clip at speed 2
                // reaches 0.5 after 0.25 s.
                mGachaShowAnimator.transform.parent.transform.position = Vector3.Lerp(
                    mGachaShowAnimator.transform.parent.transform.position,
                    new Vector3(
                        mTextureOfBag.transform.position.x,
                        mGachaShowAnimator.transform.parent.transform.position.y,
                        mGachaShowAnimator.transform.parent.transform.position.z),
                    (mAnimationTimeElapsed) / (mAnimDuration / mGachaShowAnimator.GetCurrentAnimatorStateInfo(0).speed));
                // Past 68% of that progress, the landing particles move to this slot's x and start
                // once; clearing mIsNewGacha stops further movement.
                if ((mAnimationTimeElapsed) / (mAnimDuration / mGachaShowAnimator.GetCurrentAnimatorStateInfo(0).speed) > 0.68f
                    && mGachaLandedParticleSystem.gameObject.activeSelf == false)
                {
                    // Enabling of Particle.
                    mGachaLandedParticleSystem.transform.position = new Vector3(this.transform.position.x, mGachaLandedParticleSystem.transform.position.y, mGachaLandedParticleSystem.transform.position.z);
                    mGachaLandedParticleSystem.gameObject.SetActive(true);
                    mIsNewGacha = false;
                }
            }
        }

        if (mGachaContent == null)
            return;

        // Only the Unlocking state changes every frame, so the labels are refreshed from
        // timeRemaining only then.
        if (mGachaContent.bagSlotState != BagSlotState.Unlocking)
            return;

        if (mGachaContent.bagSlotState == BagSlotState.Unlocking)
        {
            SetTextForLabelWithTimeSpan(mLblTimerLeft, mGachaContent.timeRemaining);
            mLblCurrency.text = Mathf.CeilToInt((float)(((mGachaContent.timeRemaining) / 60)) * float.Parse(BRADADEX.WebService.GSConfiguration.mCatalog.common["hcPerMinUnlockTime"].attribute)).ToString();
        }
    }

    private void SetStateForReadyToOpen()
    {
        mReadyToOpenState.gameObject.SetActive(true);
        mTextureOfBag.gameObject.SetActive(true);
        mAnim3D.Play("Jump");
    }

    private void SetTextForLabelWithTimeSpan(UILabel lbl, double time)
    {
        // The int cast drops fractional seconds before formatting.
        lbl.text = TimeUtilities.GetTimerStringShortSingle((int)time);
    }
    #endregion
}
