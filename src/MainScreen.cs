/*
 * Drives the main menu's home panel, filling in the player's name, picture, flag, medals needed
 * for promotion, arena selection and special offer icon whenever the main menu reports its
 * MAINMENU screen loaded. Start ties the panel to events from the main menu, the offer manager and
 * the name popup, but the screen-loaded and screen-changed hooks are attached only after the main
 * menu signals it has loaded. Button handlers mostly forward play, mode, store and close requests
 * to the main menu. Rewarded video clicks alternate between two reward kinds, and the chosen kind
 * is kept in a field through the ad callback, the reward request and the popup-hide animation.
 */
using UnityEngine;
using BRADADEX.WebService;
using System.Collections;

public class MainScreen : GuiPanel
{
    public SelneRa.UI.UIProfilePictureBase _ProfilPic;
    public PlayerMedalsUpdater _PlayerMedals;

    public static System.Action OnMatchStarted;

    public Transform _DailyBag;
    public Transform _Arena;
    public Transform _Profile;
    public Transform _Adds;
    public GameObject _ContainerFB;
    public string _PlayButtonSound;
    /// <summary>
    /// Volume passed to the play button sound effect, limited to 0..1 in the inspector.
    /// </summary>
    [Range(0.0f , 1.0f)]
    public float _PlayButtonSoundVolume;

    public GameObject mSpecialOfferContainer;
    [SerializeField]
    private SpecialOfferIcon[]  specialOfferIcons;
    [SerializeField]
    private UILabel mTimerText;
    [SerializeField]
    private BRADADEX.PlayWithFriends.UI.UIFriends mFriendsPanel;
    [SerializeField]
    private UILabel             playerName;
    [SerializeField]
    private UITexture           flag;
    [SerializeField]
    private UILabel             medalsforPromotion;

    [SerializeField]
    private ArenaSelection arenaSelections;

    /// <summary>
    /// Widgets whose top and bottom anchor targets are cleared in Awake on an iPhone X.
    /// </summary>
    [SerializeField]
    private UIWidget[] mIgnoreWidgetsForIPhoneX;

    /// <summary>
    /// Running coroutine that re-enables input after a play tap; kept so a new tap can stop it and
    /// start a fresh delay.
    /// </summary>
    private Coroutine mInputColliderCoroutine;
    /// <summary>
    /// Click counter whose parity picks the reward kind in OnVideoButtonClick.
    /// </summary>
    private int mVideoCount;
    /// <summary>
    /// Set on each video click and read again in OnAdsWatched and OnPopupPanelDisabled, so those
    /// callbacks follow the most recent click's kind.
    /// </summary>
    private bool mIsHardCurrency = false;
    /// <summary>
    /// True while an arena unlock popup requested through ShowArenaUnlockWithNotify is waiting for
    /// its asset.
    /// </summary>
    private bool mShowingUnlockPopup = false;
    /// <summary>
    /// Seconds left on the offer countdown, counted down once per second by UpdateExpiryTimer.
    /// </summary>
    private long mRemainingTime;
    private Coroutine mTimerTextUpdateCoroutine;

    protected override void Awake()
    {
        base.Awake();

        // On an iPhone X, each listed widget that is anchored loses both its bottom and top anchor
        // targets.
        if (MobileUtilities.IsIPhoneX() && mIgnoreWidgetsForIPhoneX != null)
        {
            for (int i = 0; i < mIgnoreWidgetsForIPhoneX.Length; i++)
            {
                if (mIgnoreWidgetsForIPhoneX[i].isAnchored)
                {
                    mIgnoreWidgetsForIPhoneX[i].bottomAnchor.target = null;
                    mIgnoreWidgetsForIPhoneX[i].topAnchor.target = null;
                }
            }
        }
    }

    void Start()
    {
        // Deactivates the panel while the tutorial step named "Congrats" is not complete; the
        // subscriptions below still run.
        if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("Congrats"))
        {
            gameObject.SetActive(false);
        }

        UiMainMenu.AddListener(OnMainMenuLoaded);
        SpecialOfferPopupManager.pInstance.OnOfferTimeExpired += OnOfferExpired;
        UiPlayerNamePopup.OnPlayerNameChanged += HandlePlayerNameChanged;
        SpecialOfferPopupManager.pInstance.OnActiveOffersFetched += HandleActiveOffersFetched;
        GuiSingleton<UiMainMenu>.Instance.OnHide += HandleMainMenuHide;
    }

    void HandleMainMenuHide()
    {
        // Tears down the arena selection whenever the main menu is hidden; RefreshScreen
        // initializes it again.
        arenaSelections.DeInit();
    }

    void HandlePlayerNameChanged(string name)
    {
        playerName.text = name;
    }

    void HandleActiveOffersFetched(bool success)
    {
        // Icons are rebuilt only when the fetch succeeded and the player has an offers collection.
        if ((UserData.pPlayer.offers != null) && success)
        {
            InitializeOfferIcon();
        }
    }

    private void OnOfferExpired(string obj)
    {
        // Any offer expiring hides every offer icon, whatever its id.
        DeInitOfferIcons();
    }

    private void OnMainMenuLoaded()
    {
        GuiSingleton<UiMainMenu>.Instance.OnScreenLoaded += OnScreenLoaded;
        GuiSingleton<UiMainMenu>.Instance.OnScreenChanged += OnScreenChanged;
    }

    void OnScreenLoaded(UiMainMenu.MainScreenType type)
    {
        // Only the main menu screen triggers a refresh; other screen types are ignored.
        if (type == UiMainMenu.MainScreenType.MAINMENU)
        {
            RefreshScreen();
        }
    }

    void OnScreenChanged(UiMainMenu.MainScreenType type)
    {
        if (type == UiMainMenu.MainScreenType.MAINMENU)
        {
            // Each switch back to the main menu starts a new league reward request.
            UpdateLeagueReward();
        }
    }

    protected sealed override void OnShown()
    {
        base.OnShown();
        var eventProp = SelneRa.CGAnalyticsManager.GetUserEventProperties();
        SelneRa.CGAnalyticsManager.SendPlayerProfileEvent(eventProp);
    }

    /// <summary>
    /// Updates the screen with all information after so that when it is loaded
    /// everything is initialized already and user doesn't get the response time
    /// </summary>
    public void RefreshScreen()
    {
        UpdatePlayerPic();

        playerName.text = UserData.pPlayer.displayName;

        // The medal count shown is the promotion requirement of the next tier: at arenaTier 2 the
        // catalog key 3 is read. If no entry exists for that key, the label keeps its previous
        // text.
        if (GSConfiguration.mCatalog.pvpMedals.ContainsKey(UserData.pPlayer.arenaTier + 1))
        {
            medalsforPromotion.text = GSConfiguration.mCatalog.pvpMedals[UserData.pPlayer.arenaTier + 1].promoteMedals.ToString();
        }

        string path = "countryflags/" + UserData.pPlayer.countryCode;
        // The country code is passed as user data so OnFlagLoaded can build the same path to
        // unload.
        SelneRa.ResourceManager.Load(path, OnFlagLoaded, SelneRa.ResourceManager.ResourceType.Object, UserData.pPlayer.countryCode);

        arenaSelections.Initialize();
        InitializeOfferIcon();

        if (_PlayerMedals != null)
        {
            _PlayerMedals.UpdateMedals();
        }
    }

    private void OnFlagLoaded(SelneRa.ResourceEvent inEvent, string inPath, object inObject, object inUserData)
    {
        // The texture is assigned only on a completed load and only when the flag widget is set.
        if (inEvent == SelneRa.ResourceEvent.COMPLETE && flag != null)
        {
            flag.mainTexture = (Texture)inObject;
        }

        string key = (string)inUserData;
        // The resource is unloaded after every callback, whether or not the load completed.
        SelneRa.ResourceManager.Unload("countryflags/" + key);
    }

    IEnumerator UpdateExpiryTimer(Offer offers)
    {
        // Counts down only for player-timer offers and offers of type none; other types leave the
        // coroutine finished at once.
        if (offers.type == Offer.Types.playerTimer || offers.type == Offer.Types.none)
        {
            // Remaining seconds are the server-side expiry minus the current server epoch time;
            // for example, an expiry of 1000 and a server time of 940 give 60.
            mRemainingTime = offers.offerStatus.expires.Value - SelneRa.ServerTime.pEpochTime;
            while (mRemainingTime > 0)
            {
                // The value is decremented before display, so a start of 60 first shows 59 and
                // reaches 0 after 60 one-second waits.
                mRemainingTime--;
                mTimerText.text = SelneRa.TimeUtilities.GetTimerString ( mRemainingTime ).ToString ();
                yield return new WaitForSeconds(1.0f);
            }

            if ( mRemainingTime <= 0 )
            {
                // On reaching zero the offer is removed from the player's offers when present, and
                // the offer manager is told its id expired.
                if (UserData.pPlayer.offers.ContainsKey(offers._id))
                {
                    UserData.pPlayer.offers.Remove(offers._id);
                }
                SpecialOfferPopupManager.pInstance.OnOfferTimeExpiredCalled(offers._id);
            }
        }
    }

    public void HandleOnMiniGameClicked()
    {
        SelneRa.UI.UISpinController.pInstance.HandleOnCLickDailySpinner();
    }

    public void OnModeSelect(string inState)
    {
        GuiSingleton<UiMainMenu>.Instance.OnModeSelect(inState);
    }

    public void OnVideoButtonClick()
    {
        ++mVideoCount;
        UiLoadingCursor.Show(true);

        // The counter is raised before the parity test, so the first click (1, odd) requests the
        // Coins ad and sets hard currency, the second (2, even) the Cash ad, and they alternate
        // from there.
        if (mVideoCount % 2 == 0)
        {
            mIsHardCurrency = false;
            RenbevikAdManager.ShowRewardAds(SelneRa.VideoRewardTypes.Cash, VideoAdStateHandler, "MainMenu");
        }
        else
        {
            mIsHardCurrency = true;
            RenbevikAdManager.ShowRewardAds(SelneRa.VideoRewardTypes.Coins, VideoAdStateHandler, "MainMenu");
        }

        SelneRa.CGAnalyticsManager.SendCustomEvent(SelneRa.CGAnalyticEventsData.pInstance.RewardedViewMM);
    }

    public void UpdateLeagueReward()
    {
        PVPLeague m_PVPLeague = new PVPLeague();
        m_PVPLeague.GetLeagueReward(OnGetPVPLeagueReward);
    }

    void VideoAdStateHandler(object inSender, SelneRa.AdState inState)
    {
        // Background music is resumed for every ad state reported, not only when the ad finishes.
        AudioGameplayController.pInstance.PlayBackGroundMusic();

        if (inState == SelneRa.AdState.AdCloseFinish)
        {
            OnAdsWatched();
        }
        else if (inState == SelneRa.AdState.ReachedMaxLimit)
        {
            Singleton<GuiManager>.Instance.popupPanel.ShowPanel("Max limit reached", Localization.Get("ok"), null, string.Empty, null, false, false, true, null, false, "MAX LIMIT");
        }

        // The loading cursor shown in OnVideoButtonClick is hidden here for every state.
        UiLoadingCursor.Show(false);
    }

    void OnAdsWatched()
    {
        if (mIsHardCurrency)
        {
            GSAds.GetVideoRewards(true, OnWatchAds);
        }
        else
        {
            GSAds.GetVideoRewards(false, OnWatchAds);
        }
    }

    void OnWatchAds(GSAds.AdsData reward, bool isHardCurrency, bool hasErrors)
    {
        // Stays 0 on the error path, where no reward text is shown.
        int currencyValue = 0;
        if (!hasErrors)
        {
            if (isHardCurrency)
            {
                // The reward shown is the new balance minus the balance kept from before the
                // video; for example, 150 after and 100 before show 50.
                currencyValue = reward.hardCurrencyBalance - UserData.pPreviousPlayerData.hardCurrency;
                UserData.pPlayer.SetVideoRewardHCPerDay(reward.numberOfVideoHCPlayed);
                Singleton<GuiManager>.Instance.popupPanel.ShowPanel(string.Format(Localization.Get("video_ads_message_gold"), currencyValue), string.Empty, null, string.Empty, null, false, false, true, null, false, "info");
            }
            else
            {
                currencyValue = reward.softCurrencyBalance - UserData.pPreviousPlayerData.softCurrency;
                UserData.pPlayer.SetVideoRewardSCPerDay(reward.numberOfVideoSCPlayed);
                Singleton<GuiManager>.Instance.popupPanel.ShowPanel(string.Format(Localization.Get("video_ads_message_cash"), currencyValue), string.Empty, null, string.Empty, null, false, false, true, null, false, "info");
            }

            // OnPopupPanelDisabled removes itself from OnHide, so the coin animation runs once for
            // this popup.
            Singleton<GuiManager>.Instance.popupPanel.OnHide += OnPopupPanelDisabled;
        }
        else
        {
            Singleton<GuiManager>.Instance.popupPanel.ShowPanel("Max limit reached", Localization.Get("ok"), null, string.Empty, null, false, false, true, null, false, "MAX LIMIT");
        }
    }

    void OnPopupPanelDisabled()
    {
        // Chooses the animation from the field set at click time rather than from the reward
        // callback's flag.
        if (mIsHardCurrency)
        {
            GuiSingleton<UiTopBar>.Instance.ShowCoinAnimation(false, true);
        }
        else
        {
            GuiSingleton<UiTopBar>.Instance.ShowCoinAnimation(true, false);
        }
        UserData.pInstance.UpdateCurrencyWithAnimation(1.0f);    //delay used as coin animation needs some time to change text
        Singleton<GuiManager>.Instance.popupPanel.OnHide -= OnPopupPanelDisabled;
    }

    void OnFBLogin(bool success)
    {
        SelneRa.Facebook.FacebookManager.Instance.OnLogin -= OnFBLogin;
        UiLoadingCursor.Show(false);
        if (success)
        {
            GuiManager.ShowConnectedToFBMessage();
            // HandlePopupHidden only unsubscribes itself from OnDidHide again.
            Singleton<GuiManager>.Instance.Popup.OnDidHide += HandlePopupHidden;
        }
    }

    void HandlePopupHidden(GuiPanel panel)
    {
        Singleton<GuiManager>.Instance.Popup.OnDidHide -= HandlePopupHidden;
    }

    private void OnGetPVPLeagueReward(string[] rewards)
    {
        // Null or empty results leave the stored league reward untouched and queue no popup.
        if (rewards != null && rewards.Length > 0)
        {
            UserData.pPlayer.leagueReward = rewards;
            // The popup loader is queued with the user notification manager instead of being
            // opened here.
            SelneRa.UserNotifyManager.pInstance.AddUserNotifyActionList(UILeagueRewardPopup.LoadLeagueRewardsPopup, 1);
        }
    }

    /////////////////////////////////////////
    /// ui functions
    /////////////////////////////////////////

    void UpdatePlayerPic()
    {
        if (_ProfilPic != null)
        {
            _ProfilPic.UpdatePicture();
        }
    }

    public void OnClickPlay()
    {
        GuiSingleton<UiMainMenu>.Instance.OnClickPlay();
        // Listeners are raised after the main menu has handled the play click.
        if ( OnMatchStarted != null )
        {
            OnMatchStarted ();
        }
    }
    /// <summary>
    /// Called when play button is clicked
    /// </summary>
    public void OnPlayImmediateClick()
    {
        // When an input blocker exists it is turned on for 0.5 seconds and the play sound is
        // played; without one, the click is only forwarded.
        if (GuiSingleton<UiBottomBar>.Instance.inputBlocker != null)
        {
            GuiSingleton<UiBottomBar>.Instance.inputBlocker.SetActive(true);
            if (mInputColliderCoroutine != null)
            {
                // Stopping the previous delay means repeated taps extend the block from the latest
                // tap rather than letting an older coroutine unblock input early.
                StopCoroutine(mInputColliderCoroutine);
            }
            mInputColliderCoroutine = StartCoroutine(EnableWithInDelay(0.5f));
            SelneRa.AudioController.PlaySFX(_PlayButtonSound, false, "SFX", _PlayButtonSoundVolume, 1);
        }

        GuiSingleton<UiMainMenu>.Instance.OnPlayImmediateClick();
    }

    public void ShowTieredSpender()
    {
    }

    public void OnProfileClick()
    {
        UIPlayerProfile.Show();
    }

    public void ShowArenaUnlockWithNotify()
    {
        ShowArenUnlock();
        // The flag is set after the load request, and OnTierLoaded reads it to decide whether a
        // late arrival is dropped.
        mShowingUnlockPopup = true;
    }

    public void ShowArenUnlock()
    {
        UiLoadingCursor.Show (true);
        SelneRa.ResourceManager.Load("arenaunlock/Panel - Arena_levelupPopup", OnTierLoaded);
    }

    private void OnTierLoaded(SelneRa.ResourceEvent inEvent, string inUrl, object inObject, object inUserData)
    {
        // If the unlock popup was requested with notify and the menu has left the main screen by
        // the time the asset arrives, the request is dropped and the flag is reset.
        if( GuiSingleton<UiMainMenu>.Instance.pEndScreenType != UiMainMenu.MainScreenType.MAINMENU && mShowingUnlockPopup == true)
        {
            mShowingUnlockPopup = false;
            UiLoadingCursor.Show (false);
            return;
        }

        // Only a completed load hides the cursor and creates the popup under the GUI root; other
        // events leave the cursor shown.
        if (inEvent == SelneRa.ResourceEvent.COMPLETE )
        {
            UiLoadingCursor.Show (false);
            UiArenaUnlockPopup p = Utilities.Instantiate<UiArenaUnlockPopup>(inObject, inUrl, Singleton<GuiManager>.Instance._Root.transform);
            p.Show (true);
        }
    }

    IEnumerator EnableWithInDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        if (GuiSingleton<UiBottomBar>.Instance.inputBlocker != null)
        {
            GuiSingleton<UiBottomBar>.Instance.inputBlocker.SetActive(false);
        }
    }

    public void OnInfoButtonClicked()
    {
        UIGameInfo.ShowUi();
    }

    public void OnSpecialOfferButtonClicked()
    {
        GuiSingleton<UiMainMenu>.Instance.ShowScreenType(UiMainMenu.MainScreenType.STORE, StoreType.SPECIALOFFER);
    }

    public void OnFriendsButtonClick()
    {
        if (mFriendsPanel)
        {
            mFriendsPanel.Show(true);
        }
    }

    public void OnClickClose()
    {
        // On the main menu itself, close asks for confirmation and quits the application on OK.
        if (GuiSingleton<UiMainMenu>.Instance.pEndScreenType == UiMainMenu.MainScreenType.MAINMENU)
        {
            var data = new PopupData();
            data.title = "exit";
            data.message = "exit_description";
            data.showCancel = true;
            data.showOk = true;
            data.onOkayClicked = HandleQuit;
            Singleton<GuiManager>.Instance.popupPanel.ShowPanel(data);
        }
        else
        {
            // Leaving the inventory while its card select panel is active first reverts the ball
            // swap, then falls through to returning to the main menu.
            if (GuiSingleton<UiMainMenu>.Instance.pEndScreenType == UiMainMenu.MainScreenType.INVENTORY
                && GuiSingleton<UiMainMenu>.Instance._Inventory._CardSelectPanel.isActiveAndEnabled)
            {
                GuiSingleton<UiMainMenu>.Instance._Inventory.OnBallSwapRevert();
            }

            // In the locker room with the custom jersey panel open, close runs every click handler
            // of that panel's close button and stays on the locker room screen.
            if (GuiSingleton<UiMainMenu>.Instance.pEndScreenType == UiMainMenu.MainScreenType.LOCKERROOM
                && GuiSingleton<UiMainMenu>.Instance._LockerRoomPanel.customJerseyPanel._isOpen)
            {
                UIButton closeBTN = GuiSingleton<UiMainMenu>.Instance._LockerRoomPanel.customJerseyPanel.closeBtn.GetComponent<UIButton>();
                if (closeBTN != null)
                {
                    for (int i = 0; i < closeBTN.onClick.Count; i++)
                    {
                        closeBTN.onClick[i].Execute();
                    }
                }
            }
            else
            {
                GuiSingleton<UiMainMenu>.Instance.ShowScreenType(UiMainMenu.MainScreenType.MAINMENU);
            }
        }
    }

    void HandleQuit()
    {
        Application.Quit();

    }

    void InitializeOfferIcon()
    {
        Offer offer = null;
        SpecialOfferIcon currentIcon = null;
        Offer activeOffer = null;

        // All icons are hidden first, so only the icon chosen below can end up shown.
        DeInitOfferIcons();

        foreach (string offerKey in UserData.pPlayer.offers.Keys)
        {
            offer = UserData.pPlayer.offers[offerKey];
            // An offer qualifies when its status is active or its type is instant.
            if ((offer.offerStatus.status == Offer.Status.active) || offer.type == Offer.Types.instant)
            {
                if (specialOfferIcons != null)
                {
                    // A qualifying player-timer offer wins at once and ends the search; other
                    // qualifying offers use the globalExpires icon, and the last one visited is
                    // kept.
                    if (offer.type == Offer.Types.playerTimer)
                    {
                        currentIcon = System.Array.Find<SpecialOfferIcon>(specialOfferIcons, e => e.type == Offer.Types.playerTimer);
                        activeOffer = offer;
                        break;
                    }
                    else
                    {
                        currentIcon = System.Array.Find<SpecialOfferIcon>(specialOfferIcons, e => e.type == Offer.Types.globalExpires);
                        activeOffer = offer;
                    }
                }
            }
        }

        // With no qualifying offer, the globalExpires icon is still chosen and initialized with a
        // null offer.
        if (activeOffer == null)
        {
            currentIcon = System.Array.Find<SpecialOfferIcon>(specialOfferIcons, e => e.type == Offer.Types.globalExpires);
        }

        // Initialization is skipped while the panel is inactive in the hierarchy, leaving every
        // icon hidden.
        if (currentIcon != null && this.gameObject.activeInHierarchy)
        {
            currentIcon.Initialize(activeOffer);
        }
    }

    void DeInitOfferIcons()
    {
        // Hides each icon's game object; an empty or unset array does nothing.
        if (specialOfferIcons != null && specialOfferIcons.Length > 0)
        {
            for (int i = 0; i < specialOfferIcons.Length; i++)
            {
                specialOfferIcons[i].gameObject.SetActive(false);
            }
        }
    }
}
