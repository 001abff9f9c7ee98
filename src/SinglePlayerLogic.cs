/*
 * Runs the single-player match state. Init resets the scenario index. On round 0 it sets up the
 * match with the cutscene prefab path and hides the HUD; later rounds initialize without a
 * cutscene. When the intro movie ends, MovieStopped shows the HUD, reports the match start and
 * begins the countdown. Static MatchLogic events then end the match. A failed quest resets
 * collectables and rounds and shows the fail panel, while a passed one moves to the post-match
 * state. Update cuts the warm-up movie short partway through its camera animation.
 */
using System.Collections;

using UnityEngine;

using SelneRa;
using SelneRa.SoccerHeroes.Cutscene;

public class SinglePlayerLogic : StateBase
{
	public MatchLogic match;
    public Hud hud;
    public LifeCountPanel lifeCountPanel;
    public OutOfKicksPanel _OutOfKicksPanel;
    public PostMatchFailPanel failPanel;
    public UiRoundFail _UiRoundFail;

    /// <summary>
    /// Raised on a fail and on a win alike, before the HUD is hidden or the state changes.
    /// </summary>
    public static System.Action OnSinglePlayerMatchEnded;

    /// <summary>
    /// Compares against the high score captured when Init last ran, so it is true when the current
    /// match had a zero high score before this play.
    /// </summary>
    public static bool pIsFirstWin
    {
        get { return mPrevHighScore == 0; }
    }

    public const string _CutscenePath = "cutscenes/PfPlayer_Cutscene";

    /// <summary>
    /// Static, so every instance and the static pIsFirstWin share one value.
    /// </summary>
    static uint mPrevHighScore = 0;

    /// <summary>
    /// Cleared on each round-0 Init. While true, HandleOnMovieFinished treats any finished movie as
    /// the end of the intro.
    /// </summary>
    bool mMovieForceStopped = false;

    /// <summary>
    /// Set from a warm-up cutscene when it starts. Update clears it after stopping the movie, so
    /// the stop happens once.
    /// </summary>
    Animator mCameraController;

    protected override void OnAwake()
    {
        base.OnAwake();

        MatchLogic.OnMatchEnded += HandleOnMatchEnded;
        MatchLogic.OnShowOutOfKicks += OnShowOutOfKicks;
        MatchLogic.OnShowRoundFailUI += HandleOnShowRoundFailUI;
        fsm.OnStateChange += HandleOnStateChange;
    }

    /// <summary>
    /// Acts only on round 0, while the animator's Stages parameter equals the current stage. Once
    /// layer 0 reaches normalized time 0.2, a fifth of one loop, the movie is stopped and the
    /// reference dropped so later frames skip this check.
    /// </summary>
    private void Update()
    {
        if (StageManager.pCurrentRound == 0 && mCameraController != null && mCameraController.GetInteger("Stages") == (int)StageManager.currentStage)
        {
            if (mCameraController.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.2f)
            {
                mCameraController = null;
                CutsceneManager.StopMovie();
            }
        }
    }

    /// <summary>
    /// Each entry into the single-player state resets collectables from the current round on. For
    /// example, entering at round 2 of 4 resets rounds 2 and 3.
    /// </summary>
    void HandleOnStateChange()
    {
        if (fsm.current.name == States.SinglePlayer)
        {
            ResetCollectableUses(StageManager.pCurrentRound);
        }
    }

    /// <summary>
    /// Changes only the UI: rounds and collectables stay as they are, unlike in HandleFail.
    /// </summary>
    void HandleOnShowRoundFailUI()
    {
        if (failPanel != null)
        {
            failPanel.Show(true);
        }
        if (hud != null)
        {
            hud.Hide(true);
        }
    }

    void OnShowOutOfKicks()
	{
        failPanel.Show(true);
        if (hud != null)
        {
            hud.Hide(true);
        }
	}

	/// <summary>
	/// Lets other code run Init directly, outside a state change.
	/// </summary>
	public void Initialize()
	{
        Init();
	}

    /// <summary>
    /// Guards the round-0 setup so the movie handlers are subscribed once per entry; DeInit clears
    /// it.
    /// </summary>
    bool mInitialized;

	protected override void Init()
	{
        base.Init();

        if (match != null && match.scenarioLogic != null)
        {
            match.scenarioLogic.RemovePlayerPlatform(true);
        }

        StageManager.matchStateData.currentScenario = 0;

        // Round 0 is the start of a match and sets up the cutscene intro. Later rounds initialize
        // the match with an empty cutscene path.
        if (StageManager.pCurrentRound == 0)
        {
            mMovieForceStopped = false;

            if (!mInitialized)
            {
                mInitialized = true;
                match.Initialize(StageManager.GetMatch(), _CutscenePath, true);
                CutsceneManager.OnMovieFinished += HandleOnMovieFinished;
                CutsceneManager.OnMovieStart += HandleOnMovieStart;

                match.Initialize(StageManager.GetMatch(), _CutscenePath, true);
            }

            hud.Hide(true);
            hud.lifeCountPanel.gameObject.SetActive(false);

            hud.powerUpPanel.Hide(true);
            hud._PauseBtn.SetActive(false);
            // With cutscenes enabled, NPCs and player are disabled and the player is moved to the
            // fixed point (100, 100, 100) while the movie plays. MovieStopped then brings the
            // match up.
            if (GameDataConfig.GetBool("EnableCutscene", false))
            {
                match.DisableNPCnPlayer(true);
                match.scenarioLogic.player.transform.position = new Vector3(100f, 100f, 100f);
            }
        }
        else
        {
            match.Initialize(StageManager.GetMatch(), string.Empty, true);
        }

        // Read by pIsFirstWin; it is refreshed each time Init runs.
        mPrevHighScore = StageManager.Instance.GetMatchHighScore(StageManager.currentMatch);
    }

    protected override void DeInit()
    {
        base.DeInit();
        // Clearing the flag lets the next round-0 Init run the one-time setup and movie
        // subscriptions again.
        mInitialized = false;

        // Both movie handlers are removed here, whatever the round; removing one that is not
        // subscribed has no effect.
        CutsceneManager.OnMovieStart -= HandleOnMovieStart;
        CutsceneManager.OnMovieFinished -= HandleOnMovieFinished;

        match.DeInitialize();

        if (failPanel.isShown)
        {
            failPanel.Hide(true);
        }
    }

    public void DestroyStage()
    {
        match.DestroyStage();
    }

	void HandleOnMatchEnded()
	{
        // Static MatchLogic events reach this object even when the state is inactive, so isRunning
        // filters them. A free kick's end is its manager's.
        if (isRunning && StageManager.CurrentMatchType != MatchData.Type.FREEKICK)
        {
            // A false current quest status counts as a failure.
            bool didFail = DidFail();

            if (didFail)
            {
                HandleFail();
            }
            else
            {
                StartCoroutine(HandleExitGame());
            }
        }
	}

    /// <summary>
    /// Disables aiming, notifies listeners and disables NPCs and player. It resets collectables
    /// from the next round on, reading pCurrentRound before zeroing it. For example, a fail in
    /// round 1 resets rounds 2 and up, and the counter then drops to 0 so a retry starts from the
    /// first round.
    /// </summary>
    public void HandleFail()
    {
        TalmeVia.GamePlay.AimControlSystem.AimControlManager.DisableControlsAndCurveCone();

        if (OnSinglePlayerMatchEnded != null)
        {
            OnSinglePlayerMatchEnded();
        }

        match.DisableNPCnPlayer(true);
        ResetCollectableUses(StageManager.pCurrentRound + 1);
        StageManager.pCurrentRound = 0;
        StartCoroutine(HandleFailGame());
    }

    /// <summary>
    /// Walks rounds from inCurrentRound up to GetNumberOfRounds. It resets each collect item and
    /// zeroes the star count only in rounds that have collect data. A start index at or past the
    /// round count does nothing, and the round list must hold at least GetNumberOfRounds entries.
    /// </summary>
    void ResetCollectableUses(int inCurrentRound)
    {
        var questData = QuestManager.Instance.GetXMLQuestData();
        if (questData != null && questData._RoundData != null)
        {
            int numberOfRounds = questData.GetNumberOfRounds();
            for (int i = inCurrentRound; i < numberOfRounds; i++)
            {
                if (questData._RoundData[i]._CollectData != null && questData._RoundData[i]._CollectData.Count > 0)
                {
                    for (int j = 0; j < questData._RoundData[i]._CollectData.Count; j++)
                    {
                        questData._RoundData[i]._CollectData[j].Reset();
                    }

                    questData._RoundData[i].pCollecedtStarsCount = 0;
                }
            }
        }
    }

    /// <summary>
    /// Collapses the HUD panels and records match data at once. After 0.75 s it shows the fail
    /// panel and the losing voice line only if the state is still running, so leaving the state
    /// during the wait skips them.
    /// </summary>
    IEnumerator HandleFailGame()
    {
        hud.lifeCountPanel.HidePanel();
        match.RecordData();
        hud.lifeCountPanel.ToggleLivesPanelOpen(false);
        hud.powerUpPanel.TogglePowerupPanelOpen(false);
        if (hud.mulliganPanel.mulliganShown)
        {
            hud.mulliganPanel.AnimateMulliganOut();
        }

        yield return new WaitForSeconds(0.75f);
        if (isRunning)
        {
            Singleton<PlayerModelAligner>.Instance.SetPositionMode(PositionMode.FailMatch);
            failPanel.Show(true);
            hud.Hide(false);

            AudioController.PlayVO(Sounds.MatchLoseVOs);
        }
    }

    /// <summary>
    /// Waits 0.75 s, notifies listeners, hides the HUD and switches to PostMatch, then disables
    /// power-ups. HideHud collapses the HUD panels 2.8 s later.
    /// </summary>
    IEnumerator HandleExitGame()
    {
        yield return new WaitForSeconds(0.75f);

        if (OnSinglePlayerMatchEnded != null)
        {
            OnSinglePlayerMatchEnded();
        }

        hud.Hide(true);

        fsm.ChangeState(States.PostMatch);

        DisablePowerUps();

        yield return StartCoroutine(HideHud(2.8f));
    }
    protected void DisablePowerUps()
    {
        PowerupManager.Instance.DisableBoosterHighlight();
        hud.mulliganPanel.DisableMulligan();
        foreach (PowerupSlot powerupSlot in hud.powerUpPanel._PowerUpSlots)
        {
            powerupSlot.DisablePowerUpSlot();
        }
    }

    IEnumerator HideHud(float inDelay)
    {
        yield return new WaitForSeconds(inDelay);

        hud.lifeCountPanel.HidePanel();
        hud.lifeCountPanel.ToggleLivesPanelOpen(false);
        hud.powerUpPanel.TogglePowerupPanelOpen(false);
        if (hud.mulliganPanel.mulliganShown)
        {
            hud.mulliganPanel.AnimateMulliganOut();
        }
        hud.Hide(true);
    }

    bool DidFail()
    {
        return !QuestManager.Instance.GetCurrentQuestStatus();
    }
    
    /// <summary>
    /// Only an exact CutSceneWarmup, not a subclass, passes its camera animator on to Update.
    /// </summary>
    void HandleOnMovieStart(CutSceneBase inCutScene)
    {
        if (inCutScene.GetType() == typeof(CutSceneWarmup))
        {
            mCameraController = (inCutScene as CutSceneWarmup).mCameraController;
        }
    }

    /// <summary>
    /// With cutscenes enabled, only the end of an exact CutSceneWarmup, or any movie after a forced
    /// stop, starts the match; other finished movies are ignored. With cutscenes disabled, any
    /// finish starts it.
    /// </summary>
    public void HandleOnMovieFinished()
    {
        if (GameDataConfig.GetBool("EnableCutscene", false))
        {
            var cutscene = CutsceneManager.GetCurrentMovie<CutSceneBase>();
            var isSP = cutscene.GetType() == typeof(CutSceneWarmup);
            if (isSP || mMovieForceStopped)
            {
                MovieStopped();
            }
        }
        else
        {
            MovieStopped();
        }
    }

    /// <summary>
    /// Unsubscribes from OnMovieFinished last, so the match starts once per intro. The next round-0
    /// Init after DeInit subscribes it again.
    /// </summary>
    void MovieStopped()
    {
        if (Singleton<PlayerModelAligner>.Instance != null)
        {
            Singleton<PlayerModelAligner>.Instance.SetPositionMode(PositionMode.SinglePlayer);
        }
        hud.Show(true);
        HeaderTextManager.HideUi();
        match.OnCutsceneFinished();
        BRADADEX.WebService.GSMatch.MatchStart(StageManager.currentMatch);
        match.scenarioLogic.ShowCountDown(true, false);
        CutsceneManager.OnMovieFinished -= HandleOnMovieFinished;
    }
}
