/*
 * Animates a chat panel of emojis and messages in and out, and pages its message scroll view
 * horizontally with indicator dots. Show computes one snap position for each page of nine message
 * children. Hide plays the out animation and deactivates the object after a delay. Each drag end
 * snaps the scroll view to the nearest page and highlights that page's dot. Any send through
 * UiEmoji closes the panel, and the hide collider doubles as a flag: HidePanel acts only while it
 * is enabled.
 */
using UnityEngine;

public class UIEmojiPanel : GuiSingleton<UIEmojiPanel>
{
    #region Fields
    [SerializeField]
    private Animator                        mAnimator;

    [SerializeField]
    private Collider                        mHideCollider;

    [SerializeField]
    private Transform                       mEmojiRoot;

    [SerializeField]
    private Transform                       mChatMessageRoot;

    [SerializeField]
    private UIGrid                          mGridDots;

    [SerializeField]
    private GameObject                      mDot;

    [SerializeField]
    private Color                           mDotActiveColor;

    [SerializeField]
    private Color                           mDotInActiveColor;

    [SerializeField]
    private UIScrollView                    mChatScrollView;

    /// <summary>
    /// Built once, on the first Show with more than nine message children.
    /// </summary>
    private UISprite[]                      mDots;
    /// <summary>
    /// One x position per page of the message scroll view.
    /// </summary>
    private float[]                         mPosArr;
    #endregion


    #region Unity methods

    protected void Start()
    {
        mChatScrollView.onDragFinished                                          += HandleOnDragNotification;

        UiEmoji.OnEmojiOrMessageSent                                            += HandleEmojiOrMessageSent;

        // The panel starts inactive until Show.
        DisableSelf();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        UiEmoji.OnEmojiOrMessageSent                                            -= HandleEmojiOrMessageSent;
    }

    private void HandleEmojiOrMessageSent(string message)
    {
        // Re-enabling the collider first lets HidePanel's check pass even while the panel is
        // already closing.
        mHideCollider.enabled                                                   = true;
        HidePanel();
    }

    public override void Show(bool animate = true)
    {

        base.Show(true);
        AdjustGridDots();
        gameObject.SetActive(true);
        // Reusing the first stored position anchors the pages to the original start, even when the
        // view sits on a later page at show time. Example: startX 0, view width 600 and 20
        // children give ceil(20/9) = 3 positions: 0, -600 and -1200.
        float startX                                                            = (mPosArr != null && mPosArr.Length > 0) ? mPosArr[0] : mChatScrollView.transform.localPosition.x;
        mPosArr                                                                 = new float[(int)System.Math.Ceiling((double)(mChatMessageRoot.childCount / 9f))];
        for(int k = 0; k < mPosArr.Length; k++)
        {
            mPosArr[k]                                                          = startX - (k * mChatScrollView.panel.GetViewSize().x);
        }
        // Clearing both triggers stops a leftover Out from firing after In.
        ResetAnimator();
        mAnimator.SetTrigger("In");
        mHideCollider.enabled                                                   = true;
    }

    public override void Hide(bool animate = true)
    {
        mAnimator.SetTrigger("Out");
        mHideCollider.enabled                                                   = false;
        // Deactivation runs 0.6 s later through a by-name Invoke, after the Out trigger.
        Invoke("DisableSelf", 0.6f);
    }

    void ResetAnimator()
    {
        mAnimator.ResetTrigger("In");
        mAnimator.ResetTrigger("Out");
    }

    #endregion

    #region MICRO-Methods

    void DisableSelf()
    {
        gameObject.SetActive(false);
    }

    void AdjustGridDots()
    {
        // Nine or fewer children make a single page, so no dots are made.
        if(mChatMessageRoot.childCount <= 9)
        {
            return;
        }

        // Dots are created only once; later shows reuse them even if the child count has changed.
        if (mDots == null || mDots.Length == 0)
        {
            int count                                                           = (int)System.Math.Ceiling((double)(mChatMessageRoot.childCount / 9f));
            mDots                                                               = new UISprite[count];

            for (int i = 0; i < count; i++)
            {
                UISprite dotSprite                                              = Utilities.Instantiate<UISprite>(mDot, "dot", mGridDots.transform);
                mDots[i]                                                        = dotSprite;
                dotSprite.gameObject.SetActive(true);
                if(i == 0)
                {
                    dotSprite.color                                             = mDotActiveColor;
                }
                else
                {
                    dotSprite.color                                             = mDotInActiveColor;
                }
            }

            mGridDots.Reposition();
        }
    }

    #endregion

    #region UI methods

    void HandleOnDragNotification()
    {
        // Example: with positions 0, -600 and -1200 and the view at -700, the distances are 700,
        // 100 and 500, so index 1 wins, the view springs to -600 and the second dot lights up.
        float lowestDist                                                        = float.PositiveInfinity;
        int currentIndex                                                        = 0;
        for(int j = 0; j < mPosArr.Length; j++)
        {
            float currentDist                                                   = Mathf.Abs(mPosArr[j] - mChatScrollView.transform.localPosition.x);
            if(lowestDist > currentDist)
            {
                lowestDist                                                      = currentDist;
                currentIndex                                                    = j;
            }
        }

        SpringPanel.Begin(mChatScrollView.gameObject, new Vector3(mPosArr[currentIndex], mChatScrollView.transform.localPosition.y, mChatScrollView.transform.localPosition.z), 9f);

        if (mDots != null)
        {
            for(int k = 0; k < mDots.Length; k++)
            {
                if(k == currentIndex)
                {
                    mDots[k].color                                              = mDotActiveColor;
                }
                else
                {
                    mDots[k].color                                              = mDotInActiveColor;
                }
            }
        }
    }

    public void ShowPanel()
    {
        Show();
    }

    public void HidePanel()
    {
        // A disabled collider means a hide is already under way, so repeated calls are ignored.
        if (mHideCollider.enabled)
        {
            ResetAnimator();
            Hide();
        }
    }

    #endregion
}
