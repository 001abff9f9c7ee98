/*
 * Loads a paged dialog prefab asynchronously and shows one page at a time, with left and right
 * arrows to step between pages. The static ShowDBPageFor clears the shared page list, stores the
 * start index and starts the load, passing the page data along as user data. OnUILoaded then
 * instantiates the panel under the GUI manager's state panels, builds the pages and shows the
 * panel. ShowSubPageFor swaps the active page on each arrow click, either stopping at the ends or
 * wrapping around, depending on _CyclePagesOnEnd. mPages and mCurrentPageIdx are static, so every
 * instance shares them until the next ShowDBPageFor call.
 */
using UnityEngine;
using System.Collections.Generic;
using SelneRa;

public class DialogBoxBig : GuiPanel
{
    #region Fields

    private const string DialogBoxBigURL                                            = "dialogboxes/Panel - DialogBoxBig";

    /// <summary>
    /// Set only in OnUILoaded and cleared in OnDestroy.
    /// </summary>
    private static DialogBoxBig mInstance                                           = null;

    public const string _LeaderBoardInfo                                            = "_LeaderBoard";
    public const string _CampaignModeInfo                                           = "Campaign";

    public DialogPage _DialogPagePrefab;
    public GameObject _RightArrow;
    public GameObject _LeftArrow;

    public Vector3 _FinalSpringPosition                                             = new Vector3(-268f, 576f, 0f);

    public UIScrollView _ScrollViewParent;
    public bool _CyclePagesOnEnd                                                    = false;

    /// <summary>
    /// Static, so pages built by ImplShowDBFor stay here until the next ShowDBPageFor clears them;
    /// entries are page components cloned under this instance's scroll view.
    /// </summary>
    private static List<DialogPage> mPages                                          = new List<DialogPage>();
    private static int mCurrentPageIdx                                              = 0;

    #endregion

    #region Unity methods

    protected override void Awake()
    {
        base.Awake();
        // The prefab only serves as a template for clones; Unity copies the inactive state, so
        // every clone starts hidden and is activated one at a time by index.
        _DialogPagePrefab.gameObject.SetActive(false);
        // The handler removes itself, so it runs on the first out-tween only.
        OnTweenOutComplete                                                         += OnOutTweenDone;
    }

    private void OnOutTweenDone()
    {
        OnTweenOutComplete                                                         -= OnOutTweenDone;
    }

    public void HandleOnRightArrowClick()
    {
        ShowSubPageFor(true);
    }

    public void HandleOnLeftArrowClick()
    {
        ShowSubPageFor(false);
    }

    public void ShowDialogBox(PopupData popupData)
    {
        Show(true);
    }

    #endregion

    #region Dialogbox methods

    public static void ShowDBPageFor(List<DialogPage.DialogPageData> pages, int inCurrentPageIdx = 0)
    {
        // The list is cleared before the load, so the new instance appends to an empty list; if
        // the load fails, it stays empty.
        mPages.Clear();
        mCurrentPageIdx                                                             = inCurrentPageIdx;
        UiLoadingCursor.Show(true);
        // The page list rides along as user data and comes back as inData in OnUILoaded.
        ResourceManager.Load(DialogBoxBigURL, OnUILoaded, ResourceManager.ResourceType.Object, pages);
    }

    private static void OnUILoaded(ResourceEvent inEvent, string inUrl, System.Object inObj, System.Object inData)
    {
        switch (inEvent)
        {
            case ResourceEvent.COMPLETE:
                UiLoadingCursor.Show(false);

                // With a null asset, the cursor is hidden but no dialog appears.
                if (inObj != null)
                {
                    mInstance                                                       = Utilities.Instantiate<DialogBoxBig>((GameObject)inObj, "DialogBoxBig", Singleton<GuiManager>.Instance._StatePanels.transform);
                    mInstance.ImplShowDBFor((List<DialogPage.DialogPageData>)inData);
                    mInstance.Show();
                }
                break;

            case ResourceEvent.ERROR:
                UiLoadingCursor.Show(false);
                break;
        }
    }

    /// <summary>
    /// Builds one hidden page per entry, then shows only the current one. With an empty list no
    /// page is shown and both arrows hide.
    /// </summary>
    private void ImplShowDBFor(List<DialogPage.DialogPageData> inPages)
    {
        for (int i = 0; i < inPages.Count; i++)
        {
            GameObject newTemplate                                                  = NGUITools.AddChild(_ScrollViewParent.gameObject, _DialogPagePrefab.gameObject);
            DialogPage pageComp                                                     = newTemplate.GetComponent<DialogPage>();
            pageComp.ShowDialogPage(inPages[i], false);
            mPages.Add(pageComp);
        }

        if (mPages.Count > 0)
        {
            // mCurrentPageIdx is the index given to ShowDBPageFor and has to lie within 0 to Count
            // - 1 here.
            mPages[mCurrentPageIdx].SetPageTitle();
            mPages[mCurrentPageIdx].gameObject.SetActive(true);
        }

        SpringPanel.Begin(_ScrollViewParent.gameObject, _FinalSpringPosition, 100f);

        if (inPages.Count == 0)
        {
            _RightArrow.SetActive(false);
            _LeftArrow.SetActive(false);
        }
        else
        {
            // Example: with 3 pages at index 0, only the right arrow shows; at index 2, only the
            // left one does.
            _RightArrow.SetActive(mCurrentPageIdx < mPages.Count - 1);
            _LeftArrow.SetActive(mCurrentPageIdx > 0);
        }
    }

    public void ShowSubPageFor(bool isRight)
    {
        if (mPages.Count > 0)
        {
            // The old page is hidden before the index moves, so only one page is ever active.
            mPages[mCurrentPageIdx].gameObject.SetActive(false);

            if (!_CyclePagesOnEnd)
            {
                if (isRight)
                {
                    // Without cycling, the index moves by one and the arrows are recomputed, so
                    // the arrow at either end disappears.
                    if (mCurrentPageIdx < mPages.Count)
                        mCurrentPageIdx++;
                }
                else
                {
                    if (mCurrentPageIdx >= 0)
                        mCurrentPageIdx--;
                }

                _RightArrow.SetActive(mCurrentPageIdx < mPages.Count - 1);
                _LeftArrow.SetActive(mCurrentPageIdx > 0);
            }
            else
            {
                // With cycling and 4 pages, right at index 3 goes to 0, left at index 0 goes to 3,
                // and any other step is plus or minus one; both arrows stay visible because there
                // is no end.
                if (isRight && mCurrentPageIdx == mPages.Count - 1) //cycled down
                    mCurrentPageIdx                                                 = 0;
                else if (!isRight && mCurrentPageIdx == 0) //cycled up
                    mCurrentPageIdx                                                 = mPages.Count - 1;
                else if (mCurrentPageIdx >= 0 && mCurrentPageIdx < mPages.Count)
                    mCurrentPageIdx                                                 = isRight ? mCurrentPageIdx + 1 : mCurrentPageIdx - 1;

                _RightArrow.SetActive(true);
                _LeftArrow.SetActive(true);
            }

            mPages[mCurrentPageIdx].gameObject.SetActive(true);
            mPages[mCurrentPageIdx].SetPageTitle();
            // The scroll view resets before springing back to _FinalSpringPosition, so each new
            // page starts from the same place.
            _ScrollViewParent.ResetPosition();

            SpringPanel.Begin(_ScrollViewParent.gameObject, _FinalSpringPosition, 100f);
        }
    }
    #endregion

    #region UI Methods

    public void OnCloseButtonClick(GameObject go)
    {
        Hide(true);
    }

    #endregion

    #region Cleanup Methods
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Clears the static handle and unloads the prefab that was loaded by URL.
        mInstance = null;
        ResourceManager.Unload(DialogBoxBigURL);
    }
    #endregion
}
