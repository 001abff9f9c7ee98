/*
 * Builds and drives the settings panel. A static loader fetches the panel bundle asynchronously,
 * instantiates it under the GUI root and shows it. Start configures one-time layout: the language
 * button, the Android group, debug buttons gated by a stored preference, version and player id
 * labels, and social-link reward badges parsed from a config string. OnShown refreshes audio,
 * notification and Facebook state each time the panel opens and raises a static input-blocking
 * flag that OnHidden clears. Clicking a social link opens its page and hides its badge, then after
 * a delay offers a one-time currency reward whose amount is parsed again from the same config
 * string.
 */
namespace BRADADEX.UI {
    using UnityEngine;
    using SelneRa;
    using SelneRa.Facebook;
    using BRADADEX.WebService;
    using System.Collections;
    using System.Collections.Generic;

    public class SettingsPanel : GuiPanel {
        /// <summary>
        /// Used both to load the panel and, in OnDestroy, to unload it, so the two uses must stay
        /// the same string.
        /// </summary>
        public const string BUNDLEPATH = "mainmenu/Panel - Settings";
        /// <summary>
        /// UserData keys that mark a social link as used; a stored 0 (also the default when
        /// missing) means its reward can still be offered, and WaitForUser sets 1.
        /// </summary>
        public const string FBLikeClickedKey = "FBLiked";
        public const string TwitterFollowedKey = "TwitterFollowed";
        public const string InstagramFollowedKey = "InstagramFollowed";
        /// <summary>
        /// SHOW_STAGES and SHOW_PVP_STATS are flipped between 0 and 1 by the debug buttons;
        /// SHOW_DBG_BUTTONS is only read here, and only the value 1 turns the debug controls on.
        /// </summary>
        public const string SHOW_STAGES = "Show_Stages";
        public const string SHOW_PVP_STATS = "Show_Pvp_Stats";
        public const string SHOW_DBG_BUTTONS = "Show_Debug_Btns";

        public GameObject facebookButton;
        public UILabel _FBLblConnect;
        public UITexture _FBProfileTexture;
        public GameObject _Offset;

        public NotificationsTogglePanel _NotificationPanel;
        public GameObject _GameAudioPanel;

        public UICheckbox _SoundCheckbox;
        public UICheckbox _MusicCheckbox;
        public UICheckbox _VOCheckBox;
        public UICheckbox _NotificationCheckBox;

        public GameObject _LanguageButton;

        public GameObject _ResetBtn;
        public GameObject _DebugBtn;
        public GameObject _UnlockBtn;
        public GameObject _SkipTutorials;
        public GameObject _RestartTutorials;
        public GameObject _ShowStageSelectionBtn;
        public GameObject _PvPEditStatsButton;
        public GameObject _UnlockAllBalls;
        public GameObject _SetBallsMaxLevel;

        public CGWidget _VersionNo;
        public CGWidget _PlayerId;

        public UITable _Grid;
        
        public CGWidget _BuddyCode;
        public CGWidget _SelectedLanguageText;
        public CGWidget _FBLikeRewards;
        public CGWidget _TwitterFollowRewards;
        public CGWidget _InstagramFollowRewards;

        public UILabel _GameAudioPopupTitle;
        public UICheckbox _VibrateCheckBox;

        /// <summary>
        /// Played by every audio and notification toggle at _CheckBoxSoundVolume; the Range
        /// attribute limits the volume to 0..1 in the inspector only.
        /// </summary>
        public string _CheckBoxSound = string.Empty;
        [Range(0, 1)]
        public float _CheckBoxSoundVolume = 0.5f;

        /// <summary>
        /// Switched on in Start by EnableAndriodOnlyGroup; the array must be assigned, and a
        /// non-empty array also needs _Grid.
        /// </summary>
        public GameObject[] _AndriodOnlyGroup;
        /// <summary>
        /// Static, so it counts OnShown calls across every instance for the whole session and is
        /// never reset here.
        /// </summary>
        static int mPanelOpenCount;
        /// <summary>
        /// Set while a settings panel is shown and cleared when it is hidden; being static, it can
        /// be read without a panel reference.
        /// </summary>
        public static bool isBlockingInput = false;
        /// <summary>
        /// Names the social link whose reward popup is pending, so OnCollectRewards can look up its
        /// amount; emptied after collection.
        /// </summary>
        private string mSocialRewardCollectionKey = string.Empty;

        #region Static functions
        /// <summary>
        /// Shows the loading cursor before the asynchronous load; OnSettingsLoaded hides it when
        /// the load completes or fails.
        /// </summary>
        public static void ShowSettingsPanel() {
            UiLoadingCursor.Show(true);
            ResourceManager.Load(BUNDLEPATH, OnSettingsLoaded,
                                                   ResourceManager.ResourceType.Object);
        }

        /// <summary>
        /// Events other than COMPLETE and FAILED are ignored, so the cursor stays up until one of
        /// those two arrives.
        /// </summary>
        static void OnSettingsLoaded(ResourceEvent inEvent, string inUrl, object inObject, object inData) {
            if (inEvent == ResourceEvent.COMPLETE) {
                UiLoadingCursor.Show(false);
                // Each completed load creates a new instance under the GUI root and shows it.
                var panel = Utilities.Instantiate<SettingsPanel>(inObject, "SettingsPanel",
                                                                 GuiManager.Instance._Root.transform);
                panel.Show();
            } else if (inEvent == ResourceEvent.FAILED) {
                UiLoadingCursor.Show(false);
            }
        }
        #endregion

        #region Gui module functions
        /// <summary>
        /// Runs once per instance. State that must be current on every opening is refreshed in
        /// OnShown and UpdateUI instead.
        /// </summary>
        public void Start() {
            if (_LanguageButton != null) {
                // With a null list or only one language there is nothing to choose, so the button
                // is hidden and the grid repositioned to close the gap.
                if (Localization.knownLanguages != null && Localization.knownLanguages.Count > 1) {
                    if (_SelectedLanguageText != null) {
                        _SelectedLanguageText.SetText(Localization.language);
                    }
                } else {
                    _LanguageButton.SetActive(false);
                    if (_Grid != null) {
                        _Grid.Reposition();
                    }
                }
            }

            EnableAndriodOnlyGroup();

            if (_BuddyCode != null) {
                _BuddyCode.SetText(UserData.pInstance.BuddyCode);
            }

            // Debug controls show only when the stored value is exactly 1; a missing key or any
            // other value keeps them hidden.
            bool debugModeEnabled = false;
            if (PlayerPrefs.HasKey(SHOW_DBG_BUTTONS)) {
                debugModeEnabled = PlayerPrefs.GetInt(SHOW_DBG_BUTTONS) == 1;
            }

            if (_DebugBtn != null) {
                _DebugBtn.SetActive(debugModeEnabled);
                // Click listeners are added whether or not the button is visible.
                UIEventListener.Get(_DebugBtn).onClick += HandleDebugMode;
            }

            if (_ResetBtn != null) {
                _ResetBtn.gameObject.SetActive(debugModeEnabled);
                UIEventListener.Get(_ResetBtn).onClick += HandleResetPlayer;
            }

            if (_UnlockBtn != null) {
                _UnlockBtn.gameObject.SetActive(debugModeEnabled);
                UIEventListener.Get(_UnlockBtn).onClick += HandleUnlockLevels;
            }

            if (_SkipTutorials != null) {
                _SkipTutorials.SetActive(debugModeEnabled);
                UIEventListener.Get(_SkipTutorials).onClick += HandleOnSkipTutorials;
            }

            if (_RestartTutorials != null) {
                _RestartTutorials.SetActive(debugModeEnabled);
                UIEventListener.Get(_RestartTutorials).onClick += HandleOnRestartTutorials;
            }

            if (_ShowStageSelectionBtn != null) {
                _ShowStageSelectionBtn.SetActive(debugModeEnabled);
                // The first child's label reflects SHOW_STAGES; PlayerPrefs.GetInt returns 0 for a
                // missing key, so by default it reads SHOW STAGES, and OnShowStagesSelect changes
                // it on toggle.
                if (_ShowStageSelectionBtn.transform.childCount > 0) {
                    UILabel label = _ShowStageSelectionBtn.transform.GetChild(0).GetComponent<UILabel>();
                    if (label) {
                        if (PlayerPrefs.GetInt(SHOW_STAGES) > 0) {
                            label.text = "USE PROGRESSION";
                        } else {
                            label.text = "SHOW STAGES";
                        }
                    }
                }
            }

            if (_PvPEditStatsButton != null) {
                _PvPEditStatsButton.SetActive(debugModeEnabled);
            }

            if (_UnlockAllBalls != null) {
                _UnlockAllBalls.SetActive(debugModeEnabled);
            }

            if(_SetBallsMaxLevel != null) {
                _SetBallsMaxLevel.SetActive(debugModeEnabled);
            }

            if (_VersionNo != null) {
                _VersionNo.gameObject.SetActive(true);

                // The version line always shows; in debug mode a second line adds the build number
                // and server type.
                string strVer = string.Empty + ProductSettings.GetProductVersion();

                if (debugModeEnabled) {
                    strVer += "\n Build " + ProductSettings.pInstance._BuildNumber.ToString() + " " + PlatformUtilities.GetBuildServerType();
                }

                _VersionNo.SetText(strVer);
            }

            if (_PlayerId != null ) {
                _PlayerId.gameObject.SetActive(true);
                _PlayerId.SetText(UserData.pPlayer.playerId);                
            }

            // Config format: entries split by ';', fields by '|', read as name|currency|amount;
            // for example "FBLike|SoftCurrency|50" gives a CashIcon badge labelled 50 when that
            // link is unused.
            string socialLinkRewards = GameDataConfig.GetString("SocialLinkRewards", string.Empty);

            if (!string.IsNullOrEmpty(socialLinkRewards)) {                
                string[] arSocialRewards = socialLinkRewards.Split(new char[] { ';' });
                foreach (string strSocialReward in arSocialRewards) {
                    string[] arSocialRewardDetailed = strSocialReward.Split(new char[] { '|' });
                    if (arSocialRewardDetailed.Length < 3) {
                        continue;
                    }

                    int reqValue = 0;
                    // Entries with fewer than three fields are skipped; a non-numeric amount
                    // parses as 0 and hides the reward.
                    int.TryParse(arSocialRewardDetailed[2], out reqValue);

                    // Only these three names are handled; other names are ignored. A badge appears
                    // only while the link's stored flag is 0 and the parsed amount is positive.
                    switch (arSocialRewardDetailed[0]) {
                        case "FBLike":
                            if ((int)UserData.GetData(FBLikeClickedKey, 0) == 0) {
                                if (reqValue > 0 && _FBLikeRewards != null) {
                                    // The label shows the raw amount text rather than the parsed
                                    // number, and any currency other than SoftCurrency gets the
                                    // coin sprite.
                                    _FBLikeRewards._Sprite.spriteName = (arSocialRewardDetailed[1] == "SoftCurrency") ? "CashIcon" : "CoinIcon 1";

                                    _FBLikeRewards._Label.text = arSocialRewardDetailed[2];

                                    _FBLikeRewards.gameObject.SetActive(true);
                                }
                            }
                            break;

                        case "TwitterFollow":
                            if ((int)UserData.GetData(TwitterFollowedKey, 0) == 0) {
                                if (reqValue > 0 && _TwitterFollowRewards != null) {
                                    _TwitterFollowRewards._Sprite.spriteName = (arSocialRewardDetailed[1] == "SoftCurrency") ? "CashIcon" : "CoinIcon 1";

                                    _TwitterFollowRewards._Label.text = arSocialRewardDetailed[2];

                                    _TwitterFollowRewards.gameObject.SetActive(true);
                                }
                            }
                            break;

                        case "Instagram":
                            if ((int)UserData.GetData(InstagramFollowedKey, 0) == 0) {
                                if (reqValue > 0 && _InstagramFollowRewards != null) {
                                    _InstagramFollowRewards._Sprite.spriteName = (arSocialRewardDetailed[1] == "SoftCurrency") ? "CashIcon" : "CoinIcon 1";

                                    _InstagramFollowRewards._Label.text = arSocialRewardDetailed[2];

                                    _InstagramFollowRewards.gameObject.SetActive(true);
                                }
                            }
                            break;
                    }
                }
            }

            // Both widgets must be assigned; the vibrate box is checked by default when the
            // preference was never set.
            if (_GameAudioPopupTitle != null && _VibrateCheckBox != null) {
                _GameAudioPopupTitle.text = Localization.Get("game_audio").ToUpper();
                _VibrateCheckBox.isChecked = Utilities.GetPrefBool("GamePlayVibrate", true);
            }
        }

        /// <summary>
        /// Each opening bumps the static counter, refreshes the checkboxes and Facebook widgets,
        /// and blocks input until OnHidden.
        /// </summary>
        protected override void OnShown() {
            base.OnShown();
            mPanelOpenCount++;
            // Openings 1 to 4 leave the console alone; the fifth and every later one set it
            // enabled.
            if (mPanelOpenCount >= 5) {
                UiConsole.pEnableConsole = true;
            }
            UpdateUI();

            isBlockingInput = true;
            SetUpFacebookIfRequired();
        }

        /// <summary>
        /// The sound box flips both the sound and voice-over mutes together. Mutes change only
        /// while the panel is interactive, but the click sound plays either way.
        /// </summary>
        public void OnToggleSound() {
            if (isInteractive) {
                AudioController.ToggleSoundMute();
                AudioController.ToggleVOMute();
            }
            AudioController.PlaySFX(_CheckBoxSound, false, "SFX", _CheckBoxSoundVolume, 1.0f, 0.0f);
        }

        /// <summary>
        /// Calls when music checkbox is select or deselect.
        /// </summary>
        public void OnToggleMusic() {
            // The mute flips only while interactive, but music is then started or stopped from the
            // resulting state in either case, so a non-interactive call re-applies the current
            // state.
            if (isInteractive) {
                AudioController.ToggleMusicMute();
            }
            
            if(AudioController.MusicMuted) {
                AudioGameplayController.pInstance.StopBackgroundMusic();
            } else {
                AudioGameplayController.pInstance.PlayBackGroundMusic();
            }

            AudioController.PlaySFX(_CheckBoxSound, false, "SFX", _CheckBoxSoundVolume, 1.0f, 0.0f);
        }

        /// <summary>
        /// Calls when Vo checkbox is select or deselect.
        /// </summary>
        public void OnToggleVO() {
            if (isInteractive) {
                AudioController.ToggleVOMute();
            }
            
            AudioController.PlaySFX(_CheckBoxSound, false, "SFX", _CheckBoxSoundVolume, 1.0f, 0.0f);
        }

        /// <summary>
        /// Flips the stored flag without reading the checkbox and cancels all scheduled local
        /// notifications whether it is enabling or disabling them.
        /// </summary>
        public void HandleOnToggleLocalNotifications() {
            UserData.pInstance.LocalNotificationsEnabled =
                    !UserData.pInstance.LocalNotificationsEnabled;
            SelneRa.Notifications.LocalNotifications.CancellAll();
            AudioController.PlaySFX(_CheckBoxSound, false, "SFX", _CheckBoxSoundVolume, 1.0f, 0.0f);
        }

        public void CloseSettings() {
            Hide();
        }

        /// <summary>
        /// The cursor shown here is hidden by OnLanguagesLoaded on whatever event it receives.
        /// </summary>
        public void ShowLanguageSelectionPanel() {
            UiLoadingCursor.Show(true);
            ResourceManager.Load("languagepanel/Panel - SelectLanguage", OnLanguagesLoaded, ResourceManager.ResourceType.Object);
        }

        public void ShowGooglePlayAchievements() {
            CGSocialPlayServices.ShowAchievementsUI();
        }

        public void ShowGooglePlayLeaderboard() {
            CGSocialPlayServices.ShowLeaderboardUI(string.Empty);
        }

        public void SendCustomerMail() {
            SupportManager.ShowHelp();
        }
        #endregion

        #region Helper Functions
        /// <summary>
        /// The language panel is parented to this panel and reports changes through
        /// OnLanguageChanged, which refreshes the selected-language label.
        /// </summary>
        void OnLanguagesLoaded(ResourceEvent inEvent, string inURL, object inObject, object inData) {
            if (inEvent.Equals(ResourceEvent.COMPLETE)) {
                LanguageSelectPanel panel = Utilities.Instantiate<LanguageSelectPanel>(inObject, "Language Panel", this.transform);
                if (panel != null) {
                    panel.Show();
                    panel.OnLanguageChanged = OnLanguageChanged;
                }
            }
            // Runs for every event, not just completion.
            UiLoadingCursor.Show(false);
        }

        /// <summary>
        /// Logged-in users get their name and picture filled in by a coroutine; otherwise the
        /// picture is hidden and the connect prompt shown.
        /// </summary>
        void SetUpFacebookIfRequired() {
            if (FacebookManager.pIsLoggedIn) {
                StartCoroutine(SetFacebookData());
            } else {
                _FBProfileTexture.gameObject.SetActive(false);
                _FBLblConnect.text = Localization.Get("lconnect");
            }
        }

        /// <summary>
        /// Polls once per frame, first for the current user and then for their picture, with no
        /// time limit; the name appears as soon as the user exists, the picture later.
        /// </summary>
        IEnumerator SetFacebookData() {
            while (FacebookManager.pCurrentUser == null) {
                yield return new WaitForEndOfFrame();
            }

            _FBLblConnect.text = FacebookManager.pCurrentUser.FirstName + " " +
                                        FacebookManager.pCurrentUser.LastName;

            while (FacebookManager.pCurrentUser.Picture == null) {
                yield return new WaitForEndOfFrame();
            }

            _FBProfileTexture.gameObject.SetActive(true);
            _FBProfileTexture.mainTexture = FacebookManager.pCurrentUser.Picture;
        }

        void OnLanguageChanged() {
            _SelectedLanguageText.SetText(Localization.language);
        }

        /// <summary>
        /// Without a connection a popup is shown and nothing else happens. Otherwise login starts
        /// and LoginResult is subscribed; it unsubscribes itself, and OnHidden also unsubscribes if
        /// the panel closes first.
        /// </summary>
        public void HandleOnFacebookPressed() {
            if (!ConnectivityMonitor.pIsInternetAvailable) {
                GuiManager.ShowNoInternetPopUp(null);
                return;
            }

            UiLoadingCursor.Show(true);
            FacebookManager.Instance.Login();
            FacebookManager.Instance.OnLogin += LoginResult;
        }

        /// <summary>
        /// Decides by the manager's logged-in state, not the result argument. On success it
        /// refreshes the checkboxes, which hides the connect button, shows a confirmation, switches
        /// to the Facebook avatar and pushes user details; on failure a popup reports it. Either
        /// way the Facebook widgets are refreshed and the cursor hidden.
        /// </summary>
        void LoginResult(bool result) {
            FacebookManager.Instance.OnLogin -= LoginResult;
            if (FacebookManager.pIsLoggedIn) {
                UpdateUI();
                GuiManager.ShowConnectedToFBMessage();
                UserData.pPlayer.useFBAvatar = true;
                GSUserData.ChangeUserDetails();
            } else {
                GuiManager.Instance.popupPanel.ShowPanel(Localization.Get("fb_conn_failed"),
                          string.Empty, null, string.Empty, null, false, false, true,
                          null, false, Localization.Get("tournament_title_info"));
            }

            SetUpFacebookIfRequired();
            UiLoadingCursor.Show(false);
        }

        void OnCancelClicked() {
            Debug.Log("ON cancel clicked");
            Show();
        }

        /// <summary>
        /// Loads the credits prefab from Resources synchronously and parents it to this panel.
        /// </summary>
        public void HandleOnCredits() {
            UnityEngine.Object goPanel = ResourceManager.LoadFromResources("Panel - Credits");
            Utilities.Instantiate<CreditsPanel>(goPanel, "Credits", this.transform).Show(true);
        }

        /// <summary>
        /// Clears the input-block flag and the login handler; removing a handler that is not
        /// subscribed has no effect. An authenticated platform social user is recorded in a
        /// preference.
        /// </summary>
        protected override void OnHidden() {
            base.OnHidden();
            
            isBlockingInput = false;
            FacebookManager.Instance.OnLogin -= LoginResult;

            if (UnityEngine.Social.localUser.authenticated) {
                PlayerPrefs.SetInt("DidPlayerLoggedIntoGC", 1);
            }
        }

        /// <summary>
        /// Syncs checkboxes to the current audio and notification state, hides the Facebook button
        /// and _Offset once logged in, then repositions the grid to close gaps. _MusicCheckbox and
        /// facebookButton are used without null checks, so they must be assigned.
        /// </summary>
        public void UpdateUI() {
            if (_SoundCheckbox != null) {
                _SoundCheckbox.isChecked = !AudioController.SoundMuted;
            }

            _MusicCheckbox.isChecked = !AudioController.MusicMuted;

            if (_VOCheckBox != null) {
                _VOCheckBox.isChecked = !AudioController.VOMuted;
            }

            Debug.Log("UserData.pInstance.LocalNotificationsEnabled : " + UserData.pInstance.LocalNotificationsEnabled);
            if (_NotificationCheckBox != null) {
                _NotificationCheckBox.isChecked = UserData.pInstance.LocalNotificationsEnabled;
            }

            facebookButton.transform.gameObject.SetActive(!FacebookManager.pIsLoggedIn);

            if (_Offset != null) {
                _Offset.SetActive(!FacebookManager.pIsLoggedIn);
            }

            if (_Grid != null) {
                _Grid.Reposition();
            }
        }

        void ResponseCallback(bool accepted) {
            Debug.Log("RESPONSE CALL BACK >>  " + accepted);
        }
        #endregion

        #region Event call backs
        public void OnContactUsClick() {
            SupportManager.ShowHelp();
        }

        /// <summary>
        /// The localized message is a format string whose first placeholder receives the buddy
        /// code.
        /// </summary>
        public void OnShareBuddyCode() {
            string shareMsg = string.Format(Localization.Get("buddycode_share_msg"),
                                                        UserData.pInstance.BuddyCode);
            NativeShare.CGSendAppInvite("Share:", shareMsg);
        }

        public void ToggleNotificationPopup() {
            _NotificationPanel.Show();
        }

        /// <summary>
        /// Each call flips the audio popup's visibility.
        /// </summary>
        public void ToggleGameAudioPopup() {
            _GameAudioPanel.SetActive(!_GameAudioPanel.activeSelf);
        }

        /// <summary>
        /// Clears local player data, then asks GSUserData to reset; the result is only logged by
        /// OnPlayerDataReset.
        /// </summary>
        void HandleResetPlayer(GameObject inObj) {
            UserData.ResetPlayerData();
            GSUserData.ResetPlayerData(OnPlayerDataReset);
        }

        /// <summary>
        /// Toggles by key presence: an existing key is deleted, a missing one is created with 0.
        /// The label and the value sent come from the state before the toggle, e.g. key present
        /// gives delete, label "Debug ON", sends "0".
        /// </summary>
        void HandleDebugMode(GameObject inObj) {
            bool status = PlayerPrefs.HasKey("DebugSgment");
            if (status) {
                PlayerPrefs.DeleteKey("DebugSgment");
            } else {
                PlayerPrefs.SetInt("DebugSgment", 0);
            }

            UILabel text = _DebugBtn.GetComponentInChildren<UILabel>();
            text.text = "Debug " + (status ? "ON" : "OFF");

            GSUserData.SetDebugStatus(status ? "0" : "1", null);
        }

        void OnPlayerDataReset(bool success) {
            string response = success ? "Successfully reset player data" : "Failed to reset player data";
            Debug.LogError(response);
        }

        void HandleUnlockLevels(GameObject inObj) {
            StageManager.Instance.UnlockAllMatches = true;
        }

        void HandleOnSkipTutorials(GameObject inObj) {
            TutorialManager._TutorialsComplete = true;
        }

        /// <summary>
        /// Marks tutorials incomplete, hides the active panels, hides both bars, then starts the
        /// basics tutorial flow.
        /// </summary>
        void HandleOnRestartTutorials(GameObject inObj) {
            TutorialManager._TutorialsComplete = false;

            // Null entries and panels not active in the hierarchy are skipped; the rest are hidden
            // with Hide(false).
            for (int v = 0; v < GuiPanel.activePanels.Count; v++) {
                if (GuiPanel.activePanels[v] != null && GuiPanel.activePanels[v].gameObject.activeInHierarchy) {
                    GuiPanel.activePanels[v].Hide(false);
                }
            }

            GuiSingleton<UiTopBar>.Instance.Hide(true);
            GuiSingleton<UiBottomBar>.Instance.Hide(true);

            SHBasicsTutorialFlowManager.Instance.InitiateBasicsTutorials();
        }


        /// <summary>
        /// Activates every entry and repositions the grid; an empty array leaves everything as it
        /// is.
        /// </summary>
        void EnableAndriodOnlyGroup() {
            
            if (_AndriodOnlyGroup.Length > 0) {
                for (int o = 0; o < _AndriodOnlyGroup.Length; o++) {
                    _AndriodOnlyGroup[o].SetActive(true);
                }
                _Grid.Reposition();
            }
        }

        /// <summary>
        /// Unloads the bundle that ShowSettingsPanel loaded and saves user data when the panel
        /// object is destroyed.
        /// </summary>
        protected override void OnDestroy() {
            base.OnDestroy();
            ResourceManager.Unload(BUNDLEPATH);
            UserData.Save();
        }

        /// <summary>
        /// Opens the page and hides the badge at once; WaitForUser offers the reward after a delay.
        /// The three social handlers differ only in config key and reward name.
        /// </summary>
        public void OnClickFBLikeUs() {
            Application.OpenURL(GameDataConfig.GetString("FBAppPage", string.Empty));
            _FBLikeRewards.gameObject.SetActive(false);

            StartCoroutine(WaitForUser("FBLike"));
        }

        public void OnClickTwitterFollowUs() {
            Application.OpenURL(GameDataConfig.GetString("TwitterPage", string.Empty));
            _TwitterFollowRewards.gameObject.SetActive(false);

            StartCoroutine(WaitForUser("TwitterFollow"));
        }

        public void OnClickInstagramFollowUs() {
            Application.OpenURL(GameDataConfig.GetString("InstagramPage", string.Empty));
            _InstagramFollowRewards.gameObject.SetActive(false);

            StartCoroutine(WaitForUser("Instagram"));
        }

        /// <summary>
        /// Falls back to a fixed address when the config has no entry.
        /// </summary>
        public void OnClickPrivacyPolicy() {
            Application.OpenURL(GameDataConfig.GetString("PrivacyPolicy", "http://www.gamestudio.example/privacy-policy/"));
        }

        /// <summary>
        /// Opens the update address of the entry whose platform name matches the current platform;
        /// with no match nothing happens.
        /// </summary>
        public void HandleOnRateUsClick() {
            VersionUpdateInfo platformInfo = System.Array.Find(ProductConfig.PlatformVersions,
                                                    item => item.PlatformName == PlatformUtilities.GetCurrentPlatform());
            if (platformInfo != null) {
                Application.OpenURL(platformInfo.UpdateURL);
            }
        }

        /// <summary>
        /// Called from the reward popup. Re-reads the amount for the pending key, adds it only when
        /// positive, then clears the key.
        /// </summary>
        void OnCollectRewards() {
            CurrencyType rewardCurrencyType = CurrencyType.SoftCurrency;
            int rewardValue = 0;

            GetSocialRewardInfo(mSocialRewardCollectionKey, ref rewardCurrencyType, ref rewardValue);

            if (rewardValue > 0) {
                UserData.pInstance.AddCurrency(rewardCurrencyType, rewardValue);
            }

            mSocialRewardCollectionKey = string.Empty;
        }

        /// <summary>
        /// Waits three seconds, then offers the reward popup only for a link whose flag is still 0.
        /// The flag is set to 1 whether or not a popup was shown, so each link offers its reward at
        /// most once.
        /// </summary>
        IEnumerator WaitForUser(string socialRewardName) {
            yield return new WaitForSeconds(3.0f);

            CurrencyType rewardCurrencyType = CurrencyType.SoftCurrency;
            int rewardValue = 0;
            
            if (socialRewardName == "FBLike") {
                GetSocialRewardInfo("FBLike", ref rewardCurrencyType, ref rewardValue);
                if ((int)UserData.GetData(FBLikeClickedKey, 0) == 0) {
                    mSocialRewardCollectionKey = "FBLike";
                    // SoftCurrency maps to the Coins popup type and any other currency to Cash.
                    VideoRewardTypes rewardType = (rewardCurrencyType == CurrencyType.SoftCurrency) ? VideoRewardTypes.Coins : VideoRewardTypes.Cash;
                    GuiManager.Instance._VideoRewardPopupPanel.ShowRewardPopup(rewardType, rewardValue, Localization.Get("social_link_reward_msg"),
                                                        OnCollectRewards);
                }
                UserData.AddData(FBLikeClickedKey, 1);
            } else if (socialRewardName == "TwitterFollow") {
                GetSocialRewardInfo("TwitterFollow", ref rewardCurrencyType, ref rewardValue);
                if ((int)UserData.GetData(TwitterFollowedKey, 0) == 0) {
                    mSocialRewardCollectionKey = "TwitterFollow";
                    VideoRewardTypes rewardType = (rewardCurrencyType == CurrencyType.SoftCurrency) ? VideoRewardTypes.Coins : VideoRewardTypes.Cash;
                    GuiManager.Instance._VideoRewardPopupPanel.ShowRewardPopup(rewardType, rewardValue, Localization.Get("social_link_reward_msg"),
                                                        OnCollectRewards);
                }
                UserData.AddData(TwitterFollowedKey, 1);
            } else if (socialRewardName == "Instagram") {
                GetSocialRewardInfo("Instagram", ref rewardCurrencyType, ref rewardValue);
                if ((int)UserData.GetData(InstagramFollowedKey, 0) == 0) {
                    mSocialRewardCollectionKey = "Instagram";
                    VideoRewardTypes rewardType = (rewardCurrencyType == CurrencyType.SoftCurrency) ? VideoRewardTypes.Coins : VideoRewardTypes.Cash;
                    GuiManager.Instance._VideoRewardPopupPanel.ShowRewardPopup(rewardType, rewardValue, Localization.Get("social_link_reward_msg"),
                                                        OnCollectRewards);
                }
                UserData.AddData(InstagramFollowedKey, 1);
            }
        }

        /// <summary>
        /// Scans the same config string as Start; the first entry with at least three fields and a
        /// matching name sets both outputs, e.g. "Instagram|HardCurrency|10" gives HardCurrency and
        /// 10. With no match the ref values keep the caller's initial values; an unparsable amount
        /// sets rewardValue to 0.
        /// </summary>
        void GetSocialRewardInfo(string socialRewardKey, ref CurrencyType currencyType, ref int rewardValue) {
            string socialLinkRewards = GameDataConfig.GetString("SocialLinkRewards", string.Empty);

            if (!string.IsNullOrEmpty(socialLinkRewards)) {
                string[] arSocialRewards = socialLinkRewards.Split(new char[] { ';' });
                foreach(string strSocialReward in arSocialRewards) {
                    string[] arSocialRewardDetailed = strSocialReward.Split(new char[] { '|' });
                    if (arSocialRewardDetailed.Length >= 3 && arSocialRewardDetailed[0] == socialRewardKey) {
                        currencyType = (arSocialRewardDetailed[1] == "SoftCurrency") ? CurrencyType.SoftCurrency: CurrencyType.HardCurrency;
                        int.TryParse(arSocialRewardDetailed[2], out rewardValue);
                        return;
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Defaults to on when never set, so the first toggle stores off.
        /// </summary>
        public void OnToggleVibrate() {
            bool curVibrateStatus = Utilities.GetPrefBool("GamePlayVibrate", true);
            Utilities.SetPrefBool("GamePlayVibrate", !curVibrateStatus);
        }

        /// <summary>
        /// A missing key becomes 1; otherwise a positive value becomes 0 and 0 or below becomes 1.
        /// The change is saved immediately, then the label is set from the new value.
        /// </summary>
        public void OnShowStagesSelect(UILabel label) {

            if (PlayerPrefs.HasKey(SHOW_STAGES)) {
                PlayerPrefs.SetInt(SHOW_STAGES, PlayerPrefs.GetInt(SHOW_STAGES) > 0 ? 0 : 1);
            } else {
                PlayerPrefs.SetInt(SHOW_STAGES, 1);
            }
            PlayerPrefs.Save();

            if(label != null) {
                if(PlayerPrefs.GetInt(SHOW_STAGES) > 0) {                    
                    label.text = "USE PROGRESSION";
                } else {
                    label.text = "SHOW STAGES";
                }                
            }
        }

        /// <summary>
        /// Applies the same toggle rule as OnShowStagesSelect to SHOW_PVP_STATS.
        /// </summary>
        public void OnTogglePvpStatsButton(UILabel btnLabel) {
            if (PlayerPrefs.HasKey(SHOW_PVP_STATS)) {
                PlayerPrefs.SetInt(SHOW_PVP_STATS, PlayerPrefs.GetInt(SHOW_PVP_STATS) > 0 ? 0 : 1);
            } else {
                PlayerPrefs.SetInt(SHOW_PVP_STATS, 1);
            }
            PlayerPrefs.Save();

            if (btnLabel != null) {
                if (PlayerPrefs.GetInt(SHOW_PVP_STATS) > 0) {
                    btnLabel.text = "HIDE EDIT STATS";
                } else {
                    btnLabel.text = "SHOW EDIT STATS";
                }
            }
        }

        /// <summary>
        /// Passes "me" to GSBallCheats.AddAllBalls; a failure is only logged.
        /// </summary>
        public void OnUnlockAllBalls() {
            GSBallCheats.AddAllBalls("me", (bool succes) => {
                if (!succes) {
                    Debug.LogError("Something went wrong while adding balls to players inventory!");
                }
            });
        }

        /// <summary>
        /// Passes the arguments as they stand; a failure is only logged.
        /// </summary>
        public void OnSetBallsMaxLevel() {
            GSBallCheats.SetAllBallLevel("me", ".", (bool succes) => {
                if (!succes) {
                    Debug.LogError("Something went wrong while setting players ball level!");
                }
            });
        }

        #endregion

    }
}
