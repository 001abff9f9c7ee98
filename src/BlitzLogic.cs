/*
 * A state that builds a Blitz or Challenge match from the stage manager's random blitz setup and
 * runs it. Init fills a MatchData with the stage and resolved scenarios, stores it in StageManager
 * and initialises the match. It then hooks stage-load, match-end and countdown events and adds a
 * goal feedback panel. DeInit removes those hooks, shuts down the match, destroys the panel and
 * clears the stored match data. When a match ends, the state machine moves to "Blitz Pre Match".
 */
using UnityEngine;
using System.Collections.Generic;

public class BlitzLogic : StateBase
{
  public MatchLogic match;

  public PauseMenu _PauseMenu;
  
  [HideInInspector]
  public CareerMapLogic _CareerMapLogic;
  
  public BlitzPreMatchLogic _BlitzPreMatchLogic;

  private ShotFeedbackPanel mShotFeedBackPanel;

  private int mPlayerRankBeforeMatch = 0;

  [System.NonSerialized]
  public bool _NewRankAchieved = false;

  public const string WorldTournamentID = "WorldTournament";
  public const string TournamentDataKey = "TournamentData";
  public const string GuestTournamentDataKey = "GuestTournamentData";
  
  public static BlitzLogic Instance
  {
    get
    {
      return mInstance;
    }
  }
 
  /// <summary>
  /// Set in OnAwake, so it stays null until then, and the most recently awakened instance wins.
  /// </summary>
  static BlitzLogic mInstance = null;

  protected override void OnAwake()
  {
    base.OnAwake();
    
    mInstance = this;
  }

  protected override void Init()
  {
    BlitzData blitzData = StageManager.Instance.blitzData;
    // The blitz data is checked before base.Init runs, since everything below reads its random
    // blitz entry.
    SelneRa.CGDebug.Assert(blitzData != null);
    
    base.Init();
    
    // These are static events and keep a reference to this state until DeInit removes the
    // handlers.
    MatchLogic.StageLoaded += HandleStageLoaded;
    MatchLogic.OnMatchEnded += HandleOnMatchEnded;
    MatchData matchData = ScriptableObject.CreateInstance<MatchData>();
    matchData.stage = (Stage) blitzData.randomBlitz.stage;
    // The model path comes from the stage enum name, lowercased folder first: a stage X gives
    // "x/X".
    matchData.stageModel = matchData.stage.ToString().ToLower() + "/" + matchData.stage.ToString(); 
    matchData.scenarios = new List<ScenarioData>();
    matchData.type = MatchData.Type.Blitz;
    // Each random entry is resolved by its match and scenario ids, and list order is kept.
    for (int i = 0; i < blitzData.randomBlitz.randomScenarios.Count; i++)
    {
      RandomScenarioData randomScenarioData = blitzData.randomBlitz.randomScenarios[i];
      ScenarioData scenarioData = ScenarioData.GetScenarioData(randomScenarioData.match, randomScenarioData.scenario);
      matchData.scenarios.Add(scenarioData);
    }

    matchData.scoreBonus = 0;
    matchData.id = -1;

    // This overrides the Blitz type set above: the match becomes Challenge only when the current
    // match type is Challenge.
    if (StageManager.CurrentMatchType == MatchData.Type.Challenge)
    {
      matchData.type = MatchData.Type.Challenge;
    }else
    {
      matchData.type = MatchData.Type.Blitz;
    }

    // Stored before match.Initialize and cleared again in DeInit.
    StageManager.SetBlitzMatchData(matchData);
    match.Initialize(matchData, string.Empty, true);

    // Both countdown handlers remove themselves the first time they fire. The removals in DeInit
    // then do nothing, because removing an absent delegate is a no-op.
    match.scenarioLogic._Countdown.OnCountDownDone += OnCountDownDone;
    match.scenarioLogic._Countdown.OnCountDownStart += OnCountDownStart; ;

    Singleton<PlayerModelAligner>.Instance.SetPositionMode(PositionMode.SinglePlayer);
    
    
    
    _CareerMapLogic.HideUI();
    
    UiLoadingCursor.Show(false);
    // The feedback panel is optional. If the prefab is missing, no panel is made and DeInit has
    // nothing to destroy.
    Object prefab = SelneRa.ResourceManager.LoadFromResources("Panel - Goal Feedback");
    
    if (prefab != null)
    {
      mShotFeedBackPanel = (Instantiate(prefab as GameObject) as GameObject).GetComponent<ShotFeedbackPanel>();

      // Parented under the state panels, then local position and scale are reset so it sits at the
      // parent's origin at unit scale.
      mShotFeedBackPanel.transform.parent = GuiManager.Instance._StatePanels;
      mShotFeedBackPanel.transform.localPosition = Vector3.zero;
      mShotFeedBackPanel.transform.localScale = Vector3.one;

      mShotFeedBackPanel.gameObject.SetActive(true);
    }

  }

  private void HandleStageLoaded()
  {
    GuiManager.HideTransitionPanel();
  }

  private void OnCountDownStart()
  {
    match.scenarioLogic._Countdown.OnCountDownStart -= OnCountDownStart;
  }

  private void OnCountDownDone()
  {
    match.scenarioLogic._Countdown.OnCountDownDone -= OnCountDownDone;
  }

  /// <summary>
  /// The blitz (world tour) timer shows on the match's lives panel.
  /// </summary>
  public void LoadBlitzTimerPanel()
  {
    // Each link in the chain is null-checked, so calling this before the match is set up does
    // nothing.
    if (match != null && match.scenarioLogic != null && match.scenarioLogic._LifeCountPanel != null)
    {
      match.scenarioLogic._LifeCountPanel.ShowingWorldTour(true, false);
    }
  }

  protected override void DeInit()
  {
    base.DeInit();
    // The countdown handlers are reached through match.scenarioLogic, so they are removed before
    // match.DeInitialize.
    match.scenarioLogic._Countdown.OnCountDownDone -= OnCountDownDone;
    match.scenarioLogic._Countdown.OnCountDownStart -= OnCountDownStart;
    
    MatchLogic.StageLoaded -= HandleStageLoaded;
    MatchLogic.OnMatchEnded -= HandleOnMatchEnded;
    match.DeInitialize();
    
    if (mShotFeedBackPanel != null)
    {
      Destroy(mShotFeedBackPanel.gameObject);
    }

    StageManager.ClearBlitzMatchData();
  }

  public void HandleOnMatchEnded()
  {
    HandleExitGame();
  }

  public void ConnectionLost()
  {
    if (match != null)
    {
      // The match is ended after a two-second delay rather than at once.
      match.EndMatchWithDelay(2.0f);
    }
  }
  
  public void HandleExitGame()
  {
    // The target state is found by name in the state machine. HandleOnMatchEnded routes here too.
    fsm.ChangeState("Blitz Pre Match");
  }
}
