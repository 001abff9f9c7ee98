/*
 * Tournament selection screen. ShowTournamentSelection loads the settings asset, then the panel
 * prefab, stores the created panel as the static Instance and shows it. The first Show builds one
 * widget per tournament, draws tier bags, then, after grid layout, centers the list and picks
 * either a bag-progress or a tier-unlock animation. mStages[i] is always built from
 * mTournaments._Tournaments[i], and every loop relies on that shared index. A player count of 4
 * gives TwoRounds, and any other count gives OneVsThree.
 */
using SelneRa;
using SelneRa.SoccerHeroes.Gameplay;
using SelneRa.SoccerHeroes.Gameplay.Bag;
using SelneRa.SoccerHeroes.Gameplay.MedalSystem;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UiTournamentSelection : UiStageSelectionBase
{
    /// <summary>
    /// The on tournament selected to play
    /// </summary>
    public static Action<CGTournamentsList.CGTournament> OnTournamentSelectedToPlay = null;
    
    /// <summary>
    /// The instance
    /// </summary>
    public static UiTournamentSelection Instance = null;
    
    /// <summary>
    /// The _ tournament selection template
    /// </summary>
    public GameObject       _TournamentSelectionTemplate;
    
    /// <summary>
    /// The _ grid
    /// </summary>
    public UIGrid           _Grid;
    
    /// <summary>
    /// Touch-blocking object, active while drag and touch are disabled.
    /// </summary>
    public GameObject _DisableTouch;

    /// <summary>
    /// Collider of the back button. It is switched off while touch is disabled, so the player
    /// cannot leave during an animation.
    /// </summary>
    public BoxCollider _BackButtonCollider;
    public UIScrollView _ScrollView;

    /// <summary>
    /// -1 means no tournament is selected. It is static, so the selection outlives a destroyed and
    /// re-created panel, for example after a match.
    /// </summary>
    static int mSelectedTier = -1;
    /// <summary>
    /// Snapshot of total tournaments won. CheckForBagReward compares it with the current total to
    /// detect a new win.
    /// </summary>
    static int mCurrentKOTWins = 1;

    /// <summary>
    /// The tournament stages
    /// </summary>
    List<UiTournamentSelectionWidget> mStages = new List<UiTournamentSelectionWidget>();

    /// <summary>
    /// The tournaments
    /// </summary>
    static CGTournamentsList mTournaments = null;

    /// <summary>
    /// The is tournament list populated
    /// </summary>
    bool mIsTournamentListPopulated = false;
    #region Public Methods

    /// <summary>
    /// Determines whether an instance exists.
    /// </summary>
    public static bool HasInstance()
    {
        return Instance != null;
    }

    /// <summary>
    /// Shows the tournament selection.
    /// </summary>
    public static void ShowTournamentSelection()
    {
        // First step of the chain: settings, then the panel prefab, then the instance.
        ResourceManager.Load("tournamentsettings/Tournaments", OnTournamentsSettingsLoaded, ResourceManager.ResourceType.Object);
    }

    /// <summary>
    /// Called when [tournaments settings loaded].
    /// </summary>
    /// <param name="inEvent">The in event.</param>
    /// <param name="inPath">The in path.</param>
    /// <param name="inObject">The in object.</param>
    /// <param name="inUserdata">The inuserdata.</param>
    static void OnTournamentsSettingsLoaded(ResourceEvent inEvent, string inPath, object inObject, object inUserdata)
    {
        // Settings are taken only while none are cached. If mTournaments is already set, this
        // callback does nothing and the panel prefab is not loaded again.
        if (mTournaments == null)
        {
            if (inEvent == ResourceEvent.COMPLETE)
            {
                mTournaments = inObject as CGTournamentsList;
                ResourceManager.Load("tournamentui.unity3d/Panel - TournamentSelection", OnTournamentUiLoaded, ResourceManager.ResourceType.Object);
            }
            else if (inEvent == ResourceEvent.ERROR)
            {

            }
        }
    }

    /// <summary>
    /// Called when [tournament UI loaded].
    /// </summary>
    /// <param name="inEvent">The in event.</param>
    /// <param name="inPath">The in path.</param>
    /// <param name="inObject">The in object.</param>
    /// <param name="inUserdata">The inuserdata.</param>
    static void OnTournamentUiLoaded(ResourceEvent inEvent, string inPath, object inObject, object inUserdata)
    {
        // Callbacks for any other path are ignored.
        if (inPath == "tournamentui.unity3d/Panel - TournamentSelection")
        {
            if (inEvent == ResourceEvent.COMPLETE)
            {
                Instance = Utilities.Instantiate<UiTournamentSelection>(inObject, "TournamentSelection", GuiManager.Instance._Root.transform);
                // Caches the scroll view's center-on-child component and subscribes OnCentering,
                // so each centering move switches centering off when it finishes.
                Instance._ScrollView.centerOnChild = Instance._ScrollView.GetComponentInChildren<UICenterOnChild>();
                Instance._ScrollView.centerOnChild.onFinished += Instance.OnCentering;
                Instance.Show();
            }
            else if (inEvent == ResourceEvent.ERROR)
            {

            }
        }
    }


    /// <summary>
    /// Shows the specified animate.
    /// </summary>
    /// <param name="animate">if set to <c>true</c> [animate].</param>
    public override void Show(bool animate = true)
    {
        base.Show(animate);
        
        // Widgets are built only on the first Show of each instance. Later shows reuse them.
        if (!mIsTournamentListPopulated)
        {
            PopulateTournaments();
            mIsTournamentListPopulated = true;
        }
    }

    public void ShowBagProgress(int inTier, GameType inGameType, string inBagID)
    {
        // Touch is blocked even when no widget matches. It is released later by UpdateBagProgress
        // or by CheckForTourneyUnlockAnimations.
        DisableDragAndTouch(true);
        if ((mStages.Count > 0) && (inTier >= 0))
        {
            // The widget is matched on tier id and game type together.
            UiTournamentSelectionWidget widget = mStages.Find(p => (p._Id == inTier) && (p._GameType == inGameType));
            if (widget != null)
            {
                widget.SetBagProgressForAnimator(inTier, inGameType);
                widget.ShowBagProgress(inTier, inGameType, inBagID);
            }
        }
    }

    /// <summary>
    /// Set when CheckForPreviousWonBags finds a tier that can reward a bag. Cleared by
    /// UpdateBagProgress.
    /// </summary>
    bool mDidWinABag = false;
    /// <summary>
    /// Updates the bag progress.
    /// </summary>
    public void UpdateBagProgress(bool disableTouch = false)
    {
        mDidWinABag = false;
        // With the default argument, this re-enables touch and the back button.
        DisableDragAndTouch(disableTouch);
        for(int i = 0; i < mStages.Count; ++i)
        {
            // Each widget's bag progress is refreshed from the tournament at the same index.
            mStages[i].SetBagProgress(mTournaments._Tournaments[i]._Id, 
                                      mTournaments._Tournaments[i]._PlayersCount == 4 ? GameType.TwoRounds : GameType.OneVsThree);
        }
    }

    public void UpdateBagTextureFor(int inTier, GameType inGameType)
    {
        UiTournamentSelectionWidget widget = mStages.Find(p => (p._Id == inTier) && (p._GameType == inGameType));
        if (widget != null)
        {
            widget.SetBagTexture(inTier, inGameType);
        }
    }

    public void DisableDragAndTouch(bool inStatus)
    {
        _BackButtonCollider.enabled = !inStatus;
        _DisableTouch.SetActive(inStatus);
    }

    public void CheckForTourneyUnlockAnimations()
    {
        // A per-tournament user-data key records that the unlock animation has already played.
        string PreFix = "PlayedTourneyUnlockAnim_";
        // If every tournament already has its key, this stays 0 and the scan below finds nothing
        // to animate.
        int firstAvailableToPlay = 0;

        for (int i = 0; i < mStages.Count; ++i)
        {
            if (!UserData.HasKey(PreFix + mTournaments._Tournaments[i]._TournamentID))
            {
                firstAvailableToPlay = i;
                break;
            }
        }
        
        bool startedCentering = false;
        if (firstAvailableToPlay >= 0) 
        {
            // The scan starts at the first tournament without a key. The first one found that is
            // also unlocked plays its animation, and its key is saved so the animation plays only
            // once.
            for (int i = firstAvailableToPlay; i < mStages.Count; ++i)
            {
                string key = PreFix + mTournaments._Tournaments[i]._TournamentID;
                if (!UserData.HasKey(key))
                {
                    if (!IsTierLocked(GetTournamentById(mStages[i]._Id, (GameType)mStages[i]._GameType)))
                    {
                        DisableDragAndTouch(true);
                        // Start its the animation
                        mStages[i].PlayTierUnlockedAnimation();

                        UserData.AddData(key, 1);
                        UserData.Save();

                        // The list centers on the stage after the unlocked one. For example, i = 2
                        // of 5 stages centers stage 3, while the last stage centers on itself.
                        int centerIndex = ((i == mStages.Count - 1) ? i : i + 1);
                        // Centering is turned on only for this move. OnCentering turns it off
                        // again when the move finishes.
                        pCenterOnChild.enabled = true;
                        pCenterOnChild.CenterOn(mStages[centerIndex].transform);
                        startedCentering = true;
                        break;
                    }
                }
            }
        }

        // When nothing animates, touch is released. Otherwise it stays blocked while the animation
        // runs.
        if (!startedCentering)
        {
            DisableDragAndTouch(false);
        }
    }

    private void UpdateCenterItem()
    {
        // Centers on the stage after the last played one, capped at the end of the list. For
        // example, last played 1 of 4 centers 2, last played 3 of 4 centers 3, and no selection
        // centers 1.
        int lastPlayed = pLastPlayedIndex;
        if (lastPlayed < mStages.Count - 1)
        {
            lastPlayed++;
        }
        pCenterOnChild.enabled = true;
        pCenterOnChild.CenterOn(mStages[lastPlayed].transform);
    }

    private void OnCentering()
    {
        pCenterOnChild.enabled = false;
    }

    /// <summary>
    /// Index of the first stage whose id equals the selected tier, matched by id alone. Returns 0
    /// when no tier is selected or none matches.
    /// </summary>
    private int pLastPlayedIndex
    {
        get
        {
            if (mSelectedTier >= 0)
            {
                if (mStages.Count > 0)
                {
                    for(int i = 0; i < mStages.Count; ++i)
                    {
                        if (mStages[i]._Id == mSelectedTier)
                        {
                            return i;
                        }
                    }
                }
            }
            return 0;
        }
    }

    UICenterOnChild pCenterOnChild
    {
        get
        {
            if (_ScrollView.centerOnChild == null)
            {
                // If no component is cached yet, the search includes inactive children.
                _ScrollView.centerOnChild = _ScrollView.GetComponentInChildren<UICenterOnChild>(true);
            }

            return _ScrollView.centerOnChild;
        }
    }

    CGTournamentsList.CGTournament GetTournamentById(int ID, GameType inGameType)
    {
        // Loops up to the stage count but reads tournaments at the same index. Returns null when
        // no tournament matches both id and game type.
        for (int i = 0; i < mStages.Count; ++i)
        {
            GameType type = mTournaments._Tournaments[i]._PlayersCount == 4 ? GameType.TwoRounds : GameType.OneVsThree;
            if ((mTournaments._Tournaments[i]._Id == ID) && (type == inGameType))
            {
                return mTournaments._Tournaments[i];
            }
        }
        return null;
    }
    #endregion

    #region GuiPanel Methods
    protected override void OnShown()
    {
        base.OnShown();

        GuiSingleton<UiTopBar>.Instance.Show();
        GuiSingleton<UiBottomBar>.Instance.Hide();
    }
    #endregion

    #region Call Backs

    /// <summary>
    /// Populates the tournaments.
    /// </summary>
    private void PopulateTournaments()
    {
        if (mTournaments != null)
        {
            if (mTournaments._Tournaments.Length > 0)
            {
                for (int i = 0; i < mTournaments._Tournaments.Length; ++i)
                {
                    GameType game_type = mTournaments._Tournaments[i]._PlayersCount == 4 ? GameType.TwoRounds : GameType.OneVsThree;

                    UiTournamentSelectionWidget widget = Utilities.Instantiate<UiTournamentSelectionWidget>(_TournamentSelectionTemplate, "TournamentSelection", _Grid.transform);
                    widget._Id = mTournaments._Tournaments[i]._Id;
                    widget._GameType = game_type;
                    mStages.Add(widget);
                    // Each widget gets OnTournamentSelected as its selection callback.
                    widget.Init(mTournaments._Tournaments[i], OnTournamentSelected);
                    widget.gameObject.SetActive(true);
                }

                // Bags are drawn before layout. OnGridReposition runs once the grid has been
                // placed.
                UpdateTierBag();
                _Grid.DelayedReposition(OnGridReposition);
            }
        }
    }

    private void OnGridReposition()
    {
        // With no selection, bags won earlier are checked and the win count is snapshotted, so
        // CheckForBagReward starts from the current total.
        if (mSelectedTier == -1)
        {
            CheckForPreviousWonBags();

            mCurrentKOTWins = UserData.pInstance.TotalTournamentsWon;
        }

        UpdateCenterItem();
        CheckForBagReward();
    }

    /// <summary>
    /// Called when [tournament selected].
    /// </summary>
    /// <param name="tournament">The tournament.</param>
    private void OnTournamentSelected(CGTournamentsList.CGTournament tournament)
    {
        // The current game type is set even when the tier then turns out to be locked or too
        // expensive.
        KOTournamentManager.CurrentGameType = tournament._PlayersCount == 4 ? GameType.TwoRounds : GameType.OneVsThree;
        if (!IsTierLocked(tournament))
        {
            // The player needs at least the bet amount. For example, a bet of 500 with 499 in hand
            // clears the current and selected tier to -1 and does nothing more. A locked tier
            // changes nothing but the game type.
            if (UserData.GetSoftcurrency() >= tournament._BetAmount)
            {
                KOTournamentManager.CurrentTier = tournament._Id;
                mSelectedTier = tournament._Id;
                if (GuiSingleton<UiMainMenu>.HasInstance())
                {
                    GuiSingleton<UiMainMenu>.Instance._LastShownTournamentUI = false;
                }
                // The top bar and this panel are hidden before OnTournamentSelectedToPlay is
                // raised.
                GuiSingleton<UiTopBar>.Instance.Hide();
                Hide();
                if (OnTournamentSelectedToPlay != null)
                {
                    OnTournamentSelectedToPlay(tournament);
                }
            }
            else
            {
                KOTournamentManager.CurrentTier = -1;
                mSelectedTier = -1;
            }
        }
    }

    bool IsTierLocked(CGTournamentsList.CGTournament tournament)
    {
        if (!tournament._IsAvailableToPlay)
        {
            return true;
        }
        // Example: a tier that needs 30 medals is locked at 25 medals and unlocked at 30.
        int oldScore = MedalSystemManager.GetPlayersTotalMedals();
        int recquiredToUnlock = MedalSystemManager.GetTotalAmountToUnlockTier(tournament._Id, tournament._PlayersCount == 4 ? GameType.TwoRounds : GameType.OneVsThree);

        bool oldUnlocked = (recquiredToUnlock > oldScore);

        // The override flag unlocks every tier that is available to play, whatever the medal
        // count.
        if (MedalSystemManager._OverrideMedalsCountForTiers)
        {
            oldUnlocked = false;
        }
        return oldUnlocked;
    }

    void CheckForPreviousWonBags()
    {
        GameType gameType = GameType.TwoRounds;
        // The first tier that can reward a bag wins, and the loop breaks there, keeping that
        // tier's game type. If no tier qualifies, mDidWinABag ends false.
        for (int i = 0; i < mStages.Count; ++i)
        {
            gameType = mTournaments._Tournaments[i]._PlayersCount == 4 ? GameType.TwoRounds : GameType.OneVsThree;
            if (MedalSystemManager.CanRewardBagForTier(mTournaments._Tournaments[i]._Id, gameType))
            {
                mDidWinABag = true;
                mSelectedTier = mTournaments._Tournaments[i]._Id;
                KOTournamentManager.CurrentTier = mTournaments._Tournaments[i]._Id;
                break;
            }
            mDidWinABag = false;
        }

        if (mDidWinABag)
        {
            // Shows progress for the won bag. Both subscriptions lead, through whichever fires
            // first, to the unlock-animation check.
            string inBagID = UserData.pInstance.GetTierBagForMode(mSelectedTier, gameType).ID;
            ShowBagProgress(mSelectedTier, gameType, inBagID);

            UiLeaderboard.OnFetchingRankFailed += OnFetchingFailed;
            UiLBProgressPopup.OnHiding += OnLBPopupHiding;
        }
    }

    void CheckForBagReward()
    {
        if(mSelectedTier >= 0)
        {
            // Refreshed first: it releases the touch blocker, which the bag progress and unlock
            // animations below take again while they run.
            UpdateBagProgress();
            int currentWin = UserData.pInstance.TotalTournamentsWon;
            string inBagID = UserData.pInstance.GetTierBagForMode(mSelectedTier, KOTournamentManager.CurrentGameType).ID;
            // A negative snapshot is re-seeded from the current total, so no win is detected from
            // it.
            if (mCurrentKOTWins < 0)
            {
                mCurrentKOTWins = UserData.pInstance.TotalTournamentsWon;
            }
            // A changed total means a tournament was won. For example, a snapshot of 4 and a
            // current total of 5 shows bag progress and stores 5, while an unchanged total goes
            // straight to unlock animations.
            if (mCurrentKOTWins != currentWin)
            {
                mCurrentKOTWins = currentWin;
                ShowBagProgress(mSelectedTier, KOTournamentManager.CurrentGameType, inBagID);

                UiLeaderboard.OnFetchingRankFailed += OnFetchingFailed;
                UiLBProgressPopup.OnHiding += OnLBPopupHiding;
            }
            else
            {
                CheckForTourneyUnlockAnimations();
            }
        }

        else if(!mDidWinABag)
        {
            // No selected tier and no earlier bag win: widgets are refreshed, touch is released
            // and unlock animations are checked.
            UpdateBagProgress();
            CheckForTourneyUnlockAnimations();
        }
    }

    void OnFetchingFailed()
    {
        // Both handlers are removed whichever fires first, so the unlock check runs once for each
        // subscription.
        UiLeaderboard.OnFetchingRankFailed -= OnFetchingFailed;
        UiLBProgressPopup.OnHiding         -= OnLBPopupHiding;

        // The unlock check runs only while an Instance is registered.
        if (Instance != null)
        {
            CheckForTourneyUnlockAnimations();
        }
    }

    void OnLBPopupHiding()
    {
        UiLeaderboard.OnFetchingRankFailed -= OnFetchingFailed;
        UiLBProgressPopup.OnHiding -= OnLBPopupHiding;
        if (Instance != null)
        {
            CheckForTourneyUnlockAnimations();
        }
    }

    private void UpdateTierBag()
    {
        for(int i = 0; i < mStages.Count; ++i)
        {
            GameType gameType = mTournaments._Tournaments[i]._PlayersCount == 4 ? GameType.TwoRounds : GameType.OneVsThree;
            UserData.GameMode.Tier tier = UserData.pInstance.GetTierInfoForMode(mTournaments._Tournaments[i]._Id, gameType);

            // A tier counts as first-time when it has no bag and the "TutorialvsBot" tutorial is
            // complete. Its medals are reset before the bag is drawn, and its widget is refreshed
            // afterwards.
            bool isFirstTime = (tier._Bag == null && Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialvsBot"));
            if (isFirstTime)
            {
                tier.ResetMedals();
            }
            // If a bag could not be set, retry and use next time.
            UpdateBag(mTournaments._Tournaments[i]._Id, gameType);

            if (isFirstTime)
            {
                mStages[i].SetBagProgress(mTournaments._Tournaments[i]._Id, gameType);
            }
        }
    }

    public void OnClickedBack()
    {
        // Pending leaderboard continuations are dropped before the panel hides and the state
        // machine moves to "MainMenu".
        UiLeaderboard.OnFetchingRankFailed -= OnFetchingFailed;
        UiLBProgressPopup.OnHiding -= OnLBPopupHiding;
        Hide();
        BullyFSM.pInstance.ChangeState("MainMenu");
    }

    #endregion
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The cached settings are cleared, so the next ShowTournamentSelection loads them again
        // and builds a new panel.
        mTournaments = null;
        
        ResourceManager.Unload("tournamentui", false, true);
        // The panel bundle is unloaded, then each stage widget, then the settings bundle, and
        // finally unused assets are released.
        for(int i = 0; i < mStages.Count; ++i)
        {
            mStages[i].Unload();
        }

        ResourceManager.Unload("tournamentsettings", false, true);
        ResourceManager.UnloadUnusedAssets();
    }
}
