/*
 * Popup for launching the free-kick mini game, loaded from a resource path the first time it is
 * requested and reused afterwards. It tracks the cooldown state from FreeKickManager's activate
 * event. Off cooldown the play is free, and non-paying users who finished the aim tutorial watch a
 * rewarded video first; on cooldown the play costs hard currency. StartFreeKick shows a loading
 * transition, and half a second later ShowTransition either charges, sets up FreeKickManager and
 * hides the menus, or opens the store when the charge fails.
 */
using UnityEngine;
using SelneRa;

public class MiniGamePopup : GuiSingleton<MiniGamePopup> {
    /// <summary>
    /// True while the free kick is on cooldown, so a play must be paid for; set only from
    /// FreeKickManager's OnActivateMiniGame.
    /// </summary>
    private bool mFreekickOnCooldown;

	// Use this for initialization
	public void Start () {
        HandleOnActivateMiniGame(false);
        FreeKickManager.Instance.onMiniGameTimerUpdate += HandleOnMiniGameTimerUpdate;
        FreeKickManager.Instance.OnActivateMiniGame += HandleOnActivateMiniGame;
        if (_FreeKickCostWidget != null)
        {
            _FreeKickCostWidget.SetText(FreeKickManager.Instance.GetRetryCost().ToString());
        }
	}

    public static void ShowMiniGamesPopUp()
    {
        if(HasInstance())
        {
            Instance.Show();
        }
        else
        {
            ResourceManager.Load("minigamespopup/Panel-MiniGamesPopup", OnMiniGamesLoaded);
        }
    }

    private void HandleOnActivateMiniGame(bool inStatus)
    {
        mFreekickOnCooldown = inStatus;
        if (_FreeKickCostWidget != null)
            _FreeKickCostWidget.gameObject.SetActive(inStatus);

        _FreekickPlay.gameObject.SetActive(!mFreekickOnCooldown);

        // The video icon appears only for a non-paying user who completed TutorialFKAimCard while
        // off cooldown, the same test the play button uses to decide on an ad.
        bool videoIconDisplay = !UserData.IsPayingUser() && Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialFKAimCard") && !mFreekickOnCooldown;
        _VideoIcon.SetActive(videoIconDisplay);

        // Without the icon, the play label is centred horizontally by zeroing x while keeping y
        // and z.
        if(!videoIconDisplay)
            _FreekickPlay.transform.localPosition = new Vector3(0, _FreekickPlay.transform.localPosition.y, _FreekickPlay.transform.localPosition.z);

        if (_FreekickTimer != null)
            _FreekickTimer.gameObject.SetActive(inStatus);

        if (_FreeKickDescriptionWidget != null)
            _FreeKickDescriptionWidget.SetText(Localization.Get("freeKick_desc_challenge"));
    }


    void HandleOnMiniGameTimerUpdate(double inTimer)
    {
        if (_FreekickTimer != null)
        {
            System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(inTimer);
            // TotalHours is floored, so hours keep counting past a day: 90000 seconds gives 25h
            // 00m 00s.
            _FreekickTimer.SetText(string.Format( "{0:00}h {1:00}m {2:00}s", Mathf.Floor((float)timeSpan.TotalHours), timeSpan.Minutes, timeSpan.Seconds));
        }
    }

    public void HandleOnCloseClicked()
    {
        Hide();
    }

    public void HandleOnFreeKickPlayClicked()
    {
        // In the editor the ad is always skipped, even when the other conditions hold.
        if (!UserData.IsPayingUser() && Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialFKAimCard") && !mFreekickOnCooldown && !Application.isEditor)
        {
            RenbevikAdManager.ShowRewardAds(VideoRewardTypes.FreeKick, StartFreeKick, "MiniGamePopup");
        }
        else
        {
            // Passing AdCloseFinish directly makes the no-ad path run the same start sequence as a
            // finished video.
            StartFreeKick(null, AdState.AdCloseFinish);
        }
    }

    private void StartFreeKick(object inSender, AdState inState)
    {
        // Only AdCloseFinish starts the game; AdFailedToLoad and any other state do nothing.
        if (inState == AdState.AdCloseFinish)
        {
            FriendManager.pCanShowNotification = false;
            FreeKickManager.pIsMiniGame = true;
            GuiManager.ShowTransitionPanel("loading", UiTransitionPanel.TextPriority.Overridable);
            // Invoke looks ShowTransition up by name after 0.5 seconds, so the string must match
            // the method name.
            Invoke("ShowTransition", 0.5f);
        }
        else if (inState == AdState.AdFailedToLoad)
        {
        }
    }

    private void ShowTransition()
    {
        // Free plays skip the charge; on cooldown the retry cost is subtracted, and the game
        // starts only when SubtractCurrency returns true.
        if (!mFreekickOnCooldown || UserData.pInstance.SubtractCurrency(CurrencyType.HardCurrency, FreeKickManager.Instance.GetRetryCost()))
        {
            if (mFreekickOnCooldown)
            {
                CGAnalyticEventsData.pInstance.RecordCurrencySpentEvent(CurrencyType.HardCurrency, FreeKickManager.Instance.GetRetryCost(), "MiniGamePopPanel");
            }

            // A run is marked free exactly when no currency was taken.
            FreeKickManager.Instance.pPlayingForFree = !mFreekickOnCooldown;
            FreeKickManager.Instance.InitializeFreeKick(true);
            FreeKickManager.Instance.VideoAdStateHandler(null, AdState.AdCloseFinish);
            UiMainMenu.Instance.Hide();
            UiTopBar.Instance.Hide();
            if (UiBottomBar.Instance != null) UiBottomBar.Instance.Hide();
            Hide();
        }
        else
        {
            // When the charge fails, the loading transition from StartFreeKick is removed and the
            // hard-currency store opens instead.
            GuiManager.HideTransitionPanel();
            UiMiniStore.ShowUi(StoreType.HARDCURRENCY);
        }     
    }

    protected override void OnShown()
    {
        base.OnShown();
    }

    //Called by external sources
    private static void OnMiniGamesLoaded(ResourceEvent inEvent, string inPath, object inObj, object inData)
    {
        // On COMPLETE the loaded asset is instantiated under the GUI root and shown; on ERROR only
        // the loading cursor is hidden, so no popup appears.
        if (inEvent == ResourceEvent.COMPLETE)
        {
            //Instantiate and show the mini games popup
            MiniGamePopup menu = Utilities.Instantiate<MiniGamePopup>(inObj, "Panel-MiniGamesPopup", GuiManager.Instance._Root.transform);
            menu.Show();
        }
        else if (inEvent == ResourceEvent.ERROR)
        {
            UiLoadingCursor.Show(false);
        }
    }

    public CGWidget _FreeKickCostWidget, _FreekickTimer, _SpinnerPlayBtn, _SpinnerTimer;
    public GameObject _VideoIcon;

    public CGWidget _FreeKickDescriptionWidget;
    public UILabel _FreekickPlay;

    public CGWidget _SpinnerDescriptionWidget;
}
