/*
 * Runs the screen before a blitz tournament match. Init reloads the saved next play time, decides
 * whether play is unlocked and fetches blitz data. Play stays blocked until
 * HandleOnBlitzDataReceived stores that data and sets the stage and match type. Each frame, Update
 * watches the leaderboard reset values and, once per second while running, unlocks play when
 * server time passes the next play time. Losing connection in either blitz state stops swipes and
 * shows a popup that returns to the career map.
 */
using System;
using System.Collections;
using SelneRa;
using BRADADEX.WebService;
using UnityEngine;

public class BlitzPreMatchLogic : StateBase
{
    /// <summary>
    /// Seconds the reset cooldown lasts; Update copies it into mUpdateServerTimeFrequency each time
    /// a leaderboard reset is first seen.
    /// </summary>
    public float _UpdateServerTimeFrequency = 10;
    public UIButton _PlayBtn;

    private float mUpdateServerTimeFrequency = 0;
    private int mPlayerRank;
    private LBEntry mPlayerEntry;

    /// <summary>
    /// Stays DateTime.MinValue when no saved value exists, so Init then finds play unlocked.
    /// </summary>
    private DateTime nextPlayTime;
    public const string mNextPlayTimeKey = "NextPlayTime";
    private readonly float updateFrequency = 1f;
    /// <summary>
    /// Starts equal to updateFrequency so the first running Update checks the play time at once.
    /// </summary>
    private float timeSinceLastUpdate = 1f;
    private bool mCanPlay;
    private bool mIsReplaying = false;
    public System.Action OnMatchStarted;
    
    [HideInInspector] public bool pFreeRound = false;

    public bool pIsReplaying
    {
        get { return mIsReplaying; }
    }


    private BlitzData blitzData
    {
        get { return StageManager.Instance.blitzData; }
        set { StageManager.Instance.blitzData = value; }
    }

    public bool pCanPlay
    {
        get { return mCanPlay; }
        set { mCanPlay = value; }
    }
    
    public int pPlayerRank
    {
        get { return mPlayerRank; }
        set { mPlayerRank = value; }
    }

    public LBEntry pPlayerEntry
    {
        get
        {
            // Built lazily so readers never get null; Update nulls it on a reset, so the next read
            // starts again at rank 0 and score 0.
            if (mPlayerEntry == null)
            {
                mPlayerEntry        = new LBEntry();
                mPlayerEntry.rank   = 0;
                mPlayerEntry.score  = 0;
                mPlayerEntry.member_data = new MemberData();
                mPlayerEntry.member = string.Empty;
            }
            return mPlayerEntry;
        }
        set { mPlayerEntry = value; }
    }

    private void Start()
    {
            ConnectivityMonitor.AddListener(OnInternetStateChange);
            UIEventListener.Get(_PlayBtn.gameObject).onClickBegin += (GameObject go) => { OnClickPlay(); };
    }

    private void OnInternetStateChange(ConnectivityMonitor.Status status)
    {
        // Reacts only to going offline, and only while this state or BlitzLogic is running in one
        // of the two blitz states.
        if (status != ConnectivityMonitor.Status.Online)
            if (fsm.current.name == "Blitz" || fsm.current.name == "Blitz Pre Match")
                if (this.isRunning || (BlitzLogic.Instance != null && BlitzLogic.Instance.isRunning))
                {
                    {
                        if (BlitzLogic.Instance != null && BlitzLogic.Instance.match != null && BlitzLogic.Instance.match.scenarioLogic != null)
                        {
                            // Stops swipe input so the match cannot go on behind the popup.
                            BlitzLogic.Instance.match.scenarioLogic.AcceptingSwipes = false;
                        }

                        GuiManager.ShowNoInternetPopUp(HandleOnClickedOkay, true, true);
                    }
                }
    }

    private void HandleOnClickedOkay()
    {
        if (BlitzLogic.Instance != null)
        {
            BlitzLogic.Instance.ConnectionLost();
        }

        if (fsm != null)
        {
            fsm.ChangeState("Career Map");
        }
    }

    private void HandleOnClose()
    {
        // With a GuiManager, the loading panel is shown first and the state change waits for its
        // transition delay; otherwise the change follows a zero delay.
        if (Singleton<GuiManager>.Instance != null)
        {
            GuiManager.ShowTransitionPanel("loading", UiTransitionPanel.TextPriority.Overridable);
            StartCoroutine(HideTransition(Singleton<GuiManager>.Instance._TransitionDeay));
        }
        else
        {
            StartCoroutine(HideTransition(0));
        }
    }

    IEnumerator HideTransition(float inDelay)
    {
        yield return new WaitForSeconds(inDelay);
        fsm.ChangeState("Career Map");
    }
    
    private float mTournamentTimer;
    private bool mResetingLBTimer = false;

    void UpdateLBTimer()
    {
        mTournamentTimer += Time.deltaTime;
        // Wraps to zero once it reaches one second.
        if (mTournamentTimer >= 1)
        {
            mTournamentTimer = 0;
        }

    }

    void Update()
    {
        if (GSConfiguration.mCatalog != null)
        {
            // Both reset values above zero means the leaderboards are counting down; zero or less
            // means a reset is under way.
            if (GSConfiguration.pDailyLBReset > 0 && GSConfiguration.pWeeklyLBReset > 0)
            {
                UpdateLBTimer();
                mResetingLBTimer = false;
            }
            else
            {
                // The flag makes this block run once per detected reset: it clears the
                // notification key, starts the cooldown and drops the cached player entry.
                if (!mResetingLBTimer)
                {
                    PlayerPrefs.DeleteKey("NotificationSet");
                    mResetingLBTimer = true;
                    mUpdateServerTimeFrequency = _UpdateServerTimeFrequency;
                    BlitzLogic.Instance._BlitzPreMatchLogic.pPlayerEntry = null;
                }
            }
        }

        // When the cooldown falls below zero the flag clears, so if the reset values are still not
        // positive, the block above runs again; with the default 10, that is about every 10
        // seconds.
        if (mUpdateServerTimeFrequency > 0 && mResetingLBTimer)
        {
            mUpdateServerTimeFrequency -= Time.deltaTime;
            if (mUpdateServerTimeFrequency < 0)
            {
                mResetingLBTimer = false;
            }
        }
        if (isRunning)
        {
            // Skipped while a fetch is pending, so play cannot unlock before blitz data arrives.
            if (!refreshingData)
            {
                if (timeSinceLastUpdate >= updateFrequency)
                {
                    timeSinceLastUpdate = 0;

                    // Only unlocks; nothing in this method locks play again.
                    if (ServerTime.pCurrentTime >= nextPlayTime && !mCanPlay)
                    {
                        mCanPlay = true;
                    }
                }
                else
                {
                    timeSinceLastUpdate += Time.deltaTime;
                }
            }
        }
    }

    private bool refreshingData = false;

    private void Refresh()
    {
        refreshingData = true;

        PlayerIOManager.Database.GetBlitzData(HandleOnBlitzDataReceived);
    }

    protected void HandleOnBlitzDataReceived(BlitzData blitzData)
    {
        this.blitzData = blitzData;
            
        StageManager.currentStage = (Stage)blitzData.randomBlitz.stage;

        StageManager.CurrentMatchType = MatchData.Type.Blitz;

        // Makes the next Update check the play time straight away instead of waiting up to a
        // second.
        timeSinceLastUpdate = updateFrequency;
            
        refreshingData = false;

        BlitzLogic.Instance.LoadBlitzTimerPanel();
    }

    protected override void Init()
    {
        base.Init();

        if (UserData.HasKey(mNextPlayTimeKey))
        {
            // A missing key leaves nextPlayTime unchanged.
            nextPlayTime = DateTime.Parse((string)UserData.GetData(mNextPlayTimeKey));
        }
        // Uses strictly earlier; if the times are equal, play stays locked until the >= check in
        // Update unlocks it.
        mCanPlay = nextPlayTime < ServerTime.pCurrentTime;
        Refresh();
        _PlayBtn.gameObject.SetActive(true);
    }

    void SwitchAccount()
    {
        UiLoadingCursor.Show(false);
    }
    
    protected override void DeInit()
    {
        base.DeInit();
        BlitzLogic.Instance._NewRankAchieved = false;
        _PlayBtn.gameObject.SetActive(false);
        Resources.UnloadUnusedAssets();
        
    }
    
    void LiveBundleLoadEvent(ResourceEvent inEvent, string inURL, System.Object inObject, System.Object inUserData)
    {
        switch (inEvent)
        {
            case ResourceEvent.COMPLETE:
                // Only COMPLETE is handled; the loaded prefab is cloned under the state panels
                // with its scale reset to one before the panel is shown.
                GameObject tClone = GameObject.Instantiate<GameObject>(inObject as GameObject);
                tClone.transform.parent     = Singleton<GuiManager>.Instance._StatePanels;
                tClone.transform.localScale = Vector3.one;
                LivesRefillPanel tLivesRefillPanel = tClone.GetComponent<LivesRefillPanel>();
                tLivesRefillPanel.Show(true);
                break;
        }
    }

    public void ReplayRound()
    {
        // Lets OnClickPlay go ahead while play is locked, and makes it check the replay cost
        // rather than the tournament cost.
        mIsReplaying = true;
    }

    /// <summary>
    /// Play, once the blitz data is in: a locked blitz (before its replay time) starts only as a replay. The
    /// blitz starts when the player has the lives it costs (a replay's or the tournament's); else the lives panel opens.
    /// </summary>
    public void OnClickPlay()
    {
        if (refreshingData || (!mCanPlay && !mIsReplaying))
            return;
        // 2 and 5 are passed as the fallback costs for the replay and the tournament.
        int energyCost = mIsReplaying ? GameDataConfig.GetInt("TournamentReplayCost", 2) : GameDataConfig.GetInt("TournamentCost", 5);
        if (!PlayerIOManager.Energy.HasEnergy(energyCost))
        {
            ResourceManager.Load("buylives/Panel - BuyLives", LiveBundleLoadEvent);
            return;
        }
        if (OnMatchStarted != null)
            OnMatchStarted();
        fsm.ChangeState(States.Blitz);
    }
}
