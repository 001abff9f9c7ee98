using SelneRa;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIRateMe : GuiPanel
{
    /// <summary>
    /// Stars animator for "Rate us" menu
    /// </summary>
    [SerializeField]
    private Animator mStarContainerAnimator;

    /// <summary>
    /// Feedback animator for "Rate us" menu
    /// </summary>
    [SerializeField]
    private Animator mFeedBackContainerAnimator;

    /// <summary>
    /// Gameobjct of star container
    /// </summary>
    [SerializeField]
    private GameObject mRatingContainer;


    /// <summary>
    /// Gameobjct of feedback container
    /// </summary>
    [SerializeField]
    private GameObject mFeedBackContainer;

    /// <summary>
    /// Golden star image
    /// </summary>
    [SerializeField]
    private UITexture[] mGoldenStars;

    /// <summary>
    /// Grey star image
    /// </summary>
    [SerializeField]
    private UITexture[] mGreyStars;

    /// <summary>
    /// Button in star container to close panel.
    /// </summary>
    [SerializeField]
    private UIButton mBtnStarSubmit;

    /// <summary>
    /// Button in feed back container to close panel. 
    /// </summary>
    [SerializeField]
    private UIButton mBtnFeedBackSubmit;

    /// <summary>
    /// Label to be assign feedback by user.
    /// </summary>
    [SerializeField]
    private UILabel mLblFeedBack;

    /// <summary>
    /// Actual user rating
    /// </summary>
    private int mUserRating;

    /// <summary>
    /// Flag to redirect user to respective store
    /// </summary>
    private bool mNeedToRedirectToStore;

    /// <summary>
    /// flag to check feedback is already submitted to gamesparks. If not wait for unity app to open store , otherwise GA logic will fail at store end 
    /// as it will trigger before gamesparks user reviews 
    /// </summary>
    private bool mFeedBackSubmittedToGameSparks;

    /// <summary>
    /// Method to handle cancel button click in rate me panel
    /// </summary>
    public void OnCancelButtonClicked()
    {
        // The wait uses the length of the "Popup_In" clip. First throws if the controller has no
        // clip with that name.
        float animationlenght = 0;
        if (mRatingContainer.activeSelf)
        {
            mStarContainerAnimator.SetTrigger("Out");
            animationlenght = mStarContainerAnimator.runtimeAnimatorController.animationClips.First(x => x.name == "Popup_In").length;
        }
        else if (mFeedBackContainer.activeSelf)
        {
            mFeedBackContainerAnimator.SetTrigger("Out");
            animationlenght = mFeedBackContainerAnimator.runtimeAnimatorController.animationClips.First(x => x.name == "Popup_In").length;
        }
        StartCoroutine(OnAnimationEnd(animationlenght));
    }

    /// <summary>
    /// Method to handle submit button click in star rating panel
    /// </summary>
    public void OnStarSubmitButtonClicked()
    {
        // if rating is less than eqal to threee show instruct user to suggest improvements
        if (mUserRating <= 3)
        {
            mRatingContainer.SetActive(false);
            mFeedBackContainer.SetActive(true);
            mNeedToRedirectToStore = false;
        }
        else
        {// else redirect user to respected store
            GSSaveUserReviews.SaveUserReviews(mUserRating, string.Empty, OnUserReviewSaved);
            mNeedToRedirectToStore = true;
            // Closing starts the coroutine, which waits for the save callback before it opens the
            // store.
            OnCancelButtonClicked();
        }

        // The analytics event is sent for every submit, whichever branch runs.
        RecordRatingEvent();
    }

    /// <summary>
    /// Method to handle Rating event
    /// </summary>
    private void RecordRatingEvent()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add(CGAnalyticEventsData.pInstance.RateAction, mUserRating);
        CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.RateGameEvents, dict);
    }

    /// <summary>
    /// Method to submit feedback given by user
    /// </summary>
    public void OnFeedBackSubmitButtonClicked()
    {
        GSSaveUserReviews.SaveUserReviews(mUserRating, mLblFeedBack.text, OnUserReviewSaved);
        OnCancelButtonClicked();
    }

    /// <summary>
    /// Method to handle star pressed/dragged
    /// </summary>
    public void OnStarButtonPressOrDragOver(UITexture texture)
    {
        // calculate user ratint based on index of star pressed 
        for (int i = 0; i < mGreyStars.Length; i++)
        {
            // The rating is the index of the pressed grey star plus one, so the third star gives
            // 3. A texture that matches no star leaves the rating unchanged.
            if (texture == mGreyStars[i])
            {
                mUserRating = i + 1;
            }
        }

        OnStarRatingChanged();
    }

    /// <summary>
    /// Method to handle input value change
    /// </summary>
    public void OnInputFieldValueChanged()
    {
        // A feedback of whitespace only cannot be submitted.
        mBtnFeedBackSubmit.isEnabled = mLblFeedBack.text.Trim().Length > 0;
    }

    protected override void Awake()
    {
        // When rate-us is off the object is destroyed, but the rest of Awake still runs in this
        // frame.
        if (!CommonData.GetBool("show_rateus", false))
        {
            Destroy(gameObject);
        }

        mBtnStarSubmit.isEnabled = false;
        mBtnFeedBackSubmit.isEnabled = false;
        base.Awake();
    }

    IEnumerator OnAnimationEnd(float delay)
    {
        yield return new WaitForSeconds(delay);
        UserNotifyManager.pInstance.DisableShowiningPopup();

        if (mNeedToRedirectToStore)
        {
            // This waits frame by frame for the save callback. If that callback never comes, the
            // store is never opened and the panel is never destroyed.
            while (!mFeedBackSubmittedToGameSparks)
            {
                yield return new WaitForEndOfFrame();
            }

            StoreRedirector.RedirectUserToRespectedStore();
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Method to be called whenever star rating is changed 
    /// </summary>
    void OnStarRatingChanged()
    {
        // Stars with an index below the rating are lit, so a rating of 3 lights stars 0 to 2.
        for (int i = 0; i < mGoldenStars.Length; i++)
        {
            if (i < mUserRating)
            {
                mGoldenStars[i].gameObject.SetActive(true);
            }
            else
            {
                mGoldenStars[i].gameObject.SetActive(false);
            }
        }

        // Submit stays disabled until the first star is chosen, so a rating of 0 cannot be
        // submitted.
        if (!mBtnStarSubmit.isEnabled)
        {
            mBtnStarSubmit.isEnabled = true;
        }
    }

    void OnUserReviewSaved()
    {
        mFeedBackSubmittedToGameSparks = true;
        // Dictionary.Add throws if "appReviewed" is already present.
        UserData.pPlayer.publicData.Add("appReviewed", true);
    }
}
