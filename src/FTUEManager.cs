/*
 * Runs the first-time tutorial flow for standard matches, choosing what to do by
 * StageManager.currentMatch. When the objective UI closes, it starts the tutorial tied to that
 * match after a delay, handing out free powerups first for the powerup tutorials that are not yet
 * complete. If the player restarts or gives up from the pause menu, it instead marks that match's
 * tutorials complete, cancels any pending tutorial start and saves. Handlers subscribed in Start
 * show and hide swipe guides as the two swipe tutorials start and finish. FinishFTUE and
 * ObjectiveCompletedTutorial are public entry points.
 */
using BRADADEX;
using System.Collections;
using UnityEngine;

public class FTUEManager : Singleton<FTUEManager> 
{
    public bool isActive = false;
    public Mannequin mannequin;

    public const string FTUE_KEY = "FTUE_COMPLETE";

    /// <summary>
    /// Powerup grants passed to PowerupManager.FreePowerUps before the fire ball (match 4), multi
    /// ball (match 5) and freeze ball (match 6) tutorials.
    /// </summary>
    public MatchData.FreePowerup[] _FireBallPowerUp;
    public MatchData.FreePowerup[] _MagnetBallPowerUp;
    public MatchData.FreePowerup[] _MultiBallPowerUp;
    public MatchData.FreePowerup[] _FreezeBallPowerUp;

    private void Awake()
    {
        // Registered in Awake so the singleton instance exists before other components run their
        // Start.
        RegisterSingleton(this);

        // Restarting and giving up share one handler, because both leave the current match.
        PauseMenu.OnRestarting += HandleOnRestarting;
        PauseMenu.OnGivingUp += HandleOnRestarting;
    }

    private void OnDestroy()
    {
        PauseMenu.OnRestarting -= HandleOnRestarting;
        PauseMenu.OnGivingUp -= HandleOnRestarting;
    }

    /*
     * Segregation of Tutorial complete so the tutorial can play when the user clicks on restart and them they will not enter to the game but the tutorial
     * to perform the tutorial
    */
    void HandleOnRestarting()
    {
        // Match 0 marks five tutorial sets at once, while matches 3 to 7 mark one each. Other
        // match indices, such as 1 or 2, mark nothing but still save.
        if (StageManager.currentMatch == 0) // REGION FTUE
        {
            Data.Persistent.MarkTutorialComplete("TutorialSwipe_Saga");
            Data.Persistent.MarkTutorialComplete("TutorialBend");
            Data.Persistent.MarkTutorialComplete("TutorialKeepGoing");
            Data.Persistent.MarkTutorialComplete("TutorialKick");
            Data.Persistent.MarkTutorialComplete("TutorialEncourage");
        }
        else if (StageManager.currentMatch == 3)
        {
            Data.Persistent.MarkTutorialComplete("TutorialCollect");
        }
        else if (StageManager.currentMatch == 4)
        {
            Data.Persistent.MarkTutorialComplete("TutorialFireBall");
        }
        else if (StageManager.currentMatch == 5)
        {
            Data.Persistent.MarkTutorialComplete("TutorialMultiBall");
        }
        else if (StageManager.currentMatch == 7)
        {
            Data.Persistent.MarkTutorialComplete("TutorialTimer");
        }
        else if (StageManager.currentMatch == 6)
        {
            Data.Persistent.MarkTutorialComplete("TutorialFreezeBall");
        }

        // The handler unsubscribes itself, so it runs at most once for this instance.
        PauseMenu.OnRestarting -= HandleOnRestarting;
        PauseMenu.OnGivingUp -= HandleOnRestarting;

        // Cancels any pending DelayedStartFirstTutorial, so a tutorial cannot start after the
        // player has left the match. The save then persists the marks made above.
        StopAllCoroutines();
        Singleton<Data>.Instance.Save();
    }

    void HandleOnTutorialFinsihed(Tutorial obj)
    {
        // Both swipe tutorials turn off the particles and the finger gesture when they finish.
        if (obj.name == "TutorialSwipe_Saga" || obj.name == "TutorialBend")
        {
            SHBasicsTutorialFlowManager.Instance.SetActiveSwipeParticles(false);
            SHBasicsTutorialFlowManager.Instance.SetActiveFingerGesture(false);
        }        
    }

    public void Start()
    {
        // The subscription happens only if TutorialManager exists when Start runs; otherwise
        // neither handler ever fires for this instance.
        if (TutorialManager.Instance != null)
        {
            TutorialManager.Instance.OnTutorialStarted += HandleOnTutorialStarted;
            TutorialManager.Instance.OnTutorialFinsihed += HandleOnTutorialFinsihed;
        }
    }

    void HandleOnTutorialStarted(Tutorial inTutorial)
    {
        // Both branches make the same two calls, passing true for TutorialSwipe_Saga and false for
        // TutorialBend.
        if (inTutorial.name == "TutorialSwipe_Saga")
        {
            SHBasicsTutorialFlowManager.Instance.ShowSwipeParticles(true);
            SHBasicsTutorialFlowManager.Instance.ShowFingerGestures(true);
        }
        else if (inTutorial.name == "TutorialBend")
        {
            SHBasicsTutorialFlowManager.Instance.ShowSwipeParticles(false);
            SHBasicsTutorialFlowManager.Instance.ShowFingerGestures(false);
        }
    }

    // Logic for triggering FTUE and Tutorial at timed from the FTUE System
    void HandleOnObjectiveUIClosed(PrototypePlayer inPlayer)
    {
        // Non-standard match types never start these tutorials.
        if (StageManager.CurrentMatchType != MatchType.Standard)
        {
            return;
        }

        // All three conditions must hold. At match 0, once TutorialShowTime is complete, none of
        // the later branches match 0, so nothing starts.
        if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialShowTime") && StageManager.currentMatch == 0 && StageManager.CurrentStageMatchInfo.Length == 0)
        {       
            // The StageManager CurrentMatchInfo getData length == 0 is to facilitate the showing of Tutorial on the Scoreboard change 
            // because else it coincided with one of the 3 star popUp

            // tutorial creation count down			
            StartCoroutine(DelayedStartFirstTutorial("TutorialShowTime", 0f));
        }
        else if (StageManager.currentMatch == 2)
        {
            StartCoroutine(DelayedStartFirstTutorial("TutorialScore", 0f));
        }
        else if (StageManager.currentMatch == 3)
        {
            // Only this tutorial waits, 1.85 seconds before starting.
            StartCoroutine(DelayedStartFirstTutorial("TutorialCollect", 1.85f)); 
        }
        else if (StageManager.currentMatch == 4)
        {
            // only gives freepowerup if he didnt watch the tutorial and player have not complete the tutorial
            if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialFireBall"))
            {                
                PowerupManager.FreePowerUps(_FireBallPowerUp, false);
                StartCoroutine(DelayedStartFirstTutorial("TutorialFireBall", 0f));
            }
        }
        else if (StageManager.currentMatch == 5) 
        {
            if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialMultiBall"))
            {
                PowerupManager.FreePowerUps(_MultiBallPowerUp, false);
                StartCoroutine(DelayedStartFirstTutorial("TutorialMultiBall", 0f));
            }
        }
        else if (StageManager.currentMatch == 7)
        {
            // Unlike matches 4, 5 and 6, no completion check is made here, so TutorialTimer is
            // requested on every standard match 7.
            StartCoroutine(DelayedStartFirstTutorial("TutorialTimer", 0f));
        }
        else if (StageManager.currentMatch == 6)
        {
            // free powerup logic of freezing ball tutorial
            if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("TutorialFreezeBall"))
            {
                PowerupManager.FreePowerUps(_FreezeBallPowerUp, false);
                StartCoroutine(DelayedStartFirstTutorial("TutorialFreezeBall", 0f));
            }
        }
    }

    /// <summary>
    /// Runs on this component, so StopAllCoroutines in HandleOnRestarting cancels it before it
    /// starts a tutorial.
    /// </summary>
    private IEnumerator DelayedStartFirstTutorial(string inName, float inDelay = 0f)
    {
        yield return new WaitForSeconds(inDelay);
        Singleton<TutorialManager>.Instance.StartTutorial(inName);
    }

    // Completed FTUE and save as Completed FTUE 
    public void FinishFTUE()
    {              
        PlayerPrefs.SetString(FTUE_KEY, string.Empty);                
    }
    
    private IEnumerator StartTutorial(string inTutorialName, float inDelay)
    {
        yield return new WaitForSeconds(inDelay);
        Singleton<TutorialManager>.Instance.StartTutorial(inTutorialName);
    }

    public void ObjectiveCompletedTutorial()
    {        
        // The tutorial is requested only in standard matches.
        if (StageManager.CurrentMatchType == MatchType.Standard)
        {
            Singleton<TutorialManager>.Instance.StartTutorial("TutorialObjectiveCompleted");
        }
    }

    public void HandleOnKick()
    {
        // A kick ends whichever tutorial TutorialManager has active, through its delayed finish.
        Singleton<TutorialManager>.Instance.DelayedFinishActiveTutorial();
    }
}
