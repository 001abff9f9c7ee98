/*
 * Runs the state after a won single-player match. Init poses the player model, plays a win voice
 * line, shows a header, reports the score to the match web service, and shows the post-match panel
 * after _ShowPanelDelay seconds. The panel's button events, wired in OnAwake, choose where to go
 * next: replay, next match or next stage, blitz, home, career map, or a social share. DeInit tears
 * the match down, logs an analytics event with the goal count, and removes the player platform.
 * Info reads the current match's record from StageManager and falls back to an empty record past
 * the end.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using SelneRa;


using SelneRa.Facebook;
using Avatar = SelneRa.SoccerHeroes.Gameplay.Avatar;
using UM = BRADADEX.WebService.UserManager;

public class PostMatchLogic : StateBase 
{
    public PostMatchPanel postMatchPanel;
    public ConfirmSharePanel confirmSharePanel;
    public LevelCompletePanel _LevelCompletePanel;
    public ScenarioLogic _ScenarioLogic;

    public float _ShowPanelDelay = 3f;

    public static event System.Action<Stage> CelebrationTime;

    /// <summary>
    /// When currentMatch is at or past the end of CurrentStageMatchInfo, this returns a fresh
    /// record with a zero high score and three unset ball flags instead of indexing out of range.
    /// For example, with 5 entries and currentMatch 5, the fresh record is returned.
    /// </summary>
    public static MatchInfo Info
    {
        get
        {
            MatchInfo rInfo;
            if (StageManager.currentMatch >= StageManager.CurrentStageMatchInfo.Length)
            {
                rInfo = new MatchInfo
                {
                    highScore = 0,
                    matchBalls = new bool[3]
                };
            }
            else
            {
                rInfo = StageManager.CurrentStageMatchInfo[StageManager.currentMatch];
            }
            return rInfo;
        }
    } 

    protected override void OnAwake()
    {
        postMatchPanel.OnNextMatchPressed     += NextMatch;
        postMatchPanel.OnReplayPressed        += ReplayMatch;
        postMatchPanel.OnReplayBlitzPressed   += HandleOnReplayBlitz;
        postMatchPanel.OnHomePressed          += HandleOnHome;
        postMatchPanel.OnFacebookPressed      += HandleOnFacebookPressed;
        postMatchPanel.OnTwitterPressed       += HandleOnTwitterPressed;

        postMatchPanel.OnStageCompletePressed += HandleLastStageContinue;
        postMatchPanel.OnCelebrationPressed   += HandleLastStageComplete;
    }

    protected override void Init()
    {
        Singleton<PlayerModelAligner>.Instance.SetPositionMode(PositionMode.PostMatch);

        AudioController.PlayVO(Sounds.MatchWonVOs);
        
        HeaderTextManager.ShowText("MatchResults", Localization.Get("youWin"), null);

        BRADADEX.WebService.GSMatch.MatchResults(BRADADEX.WebService.GSMatch.MatchID, StageManager.matchStateData.matchScoreRecord.Score, 1);
        StartCoroutine(ShowPostMatchPanel());
    }

    /// <summary>
    /// Waits _ShowPanelDelay seconds, 3 by default, before the panel appears. The voice line and
    /// header text start first.
    /// </summary>
    IEnumerator ShowPostMatchPanel()
    {
        yield return new WaitForSeconds(_ShowPanelDelay);
        postMatchPanel.Show(true);
    }

    protected override void DeInit()
    {
        Avatar.AvatarManager.pCurrentPlayer.ShowBlobShadow(false);
        AudioController.Stop("ScoreTally1");
        postMatchPanel.Hide(true);
        postMatchPanel.pIsLBLoaded = false;
        RecordResultsClose();
        DestroyStage();
        _ScenarioLogic.RemovePlayerPlatform(true);
    }

    /// <summary>
    /// Sends one custom match event with the action results_closed and the number of goals in the
    /// match just shown.
    /// </summary>
    void RecordResultsClose()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add(CGAnalyticEventsData.pInstance.MatchAction, "results_closed");
        parameters.Add(CGAnalyticEventsData.pInstance.PlayerGoalScored, StageManager.matchStateData.goals);
        CGAnalyticsManager.SendCustomEvent(CGAnalyticEventsData.pInstance.MatchEvent, parameters);
    }

    void HandleOnTwitterPressed()
    {
        Share(ConfirmSharePanel.ShareType.TWITTER);
    }

    /// <summary>
    /// Without internet, shows the no-internet popup. If already logged in, it subscribes OnFBShare
    /// and shares at once. Otherwise it subscribes OnLoginToFB and starts a login, and that handler
    /// shares on success.
    /// </summary>
    void HandleOnFacebookPressed()
    {
        if (ConnectivityMonitor.pIsInternetAvailable)
        {
            if (FacebookManager.pIsLoggedIn)
            {
                FacebookManager.Instance.OnShare += OnFBShare;
                Share(ConfirmSharePanel.ShareType.FACEBOOK);
            }
            else
            {
                FacebookManager.Instance.OnLogin += OnLoginToFB;
                FacebookManager.Instance.Login();
            }
        }
        else
        {
            GuiManager.ShowNoInternetPopUp();
        }
    }
    /// <summary>
    /// Detaches itself only when the share succeeded.
    /// </summary>
    void OnFBShare(bool success)
    {
        if (success)
            FacebookManager.Instance.OnShare -= OnFBShare;
    }
    /// <summary>
    /// Detaches itself before anything else, so each login answer is handled once. On success it
    /// attaches the share handler and shares; on failure it shows the localized connection-failed
    /// popup.
    /// </summary>
    void OnLoginToFB(bool result)
    {
        FacebookManager.Instance.OnLogin -= OnLoginToFB;
        if (result)
        {
            FacebookManager.Instance.OnLogin -= OnLoginToFB;
            FacebookManager.Instance.OnShare += OnFBShare;
            Share(ConfirmSharePanel.ShareType.FACEBOOK);
        }
        else
        {
            Singleton<GuiManager>.Instance.popupPanel.ShowPanel(Localization.Get("fb_conn_failed"));
        }
    }

    /// <summary>
    /// The link carries the one-based match number and the score. The title replaces {X} with that
    /// same number, so currentMatch 4 puts 5 in the title.
    /// </summary>
    void Share(ConfirmSharePanel.ShareType shareType)
    {
        FacebookManager.ShareLink(StageManager.currentMatch + 1, StageManager.matchStateData.matchScoreRecord.Score, Localization.Get("fb_share_level_Complete_title").Replace("{X}", (StageManager.currentMatch + 1).ToString()));
    }

    /// <summary>
    /// Replays only if the player has the energy cost for all rounds of the current match;
    /// otherwise nothing happens. Before restarting, each round's scenario list is shuffled, so the
    /// replay meets the scenarios in a new order.
    /// </summary>
    void ReplayMatch(bool CountAnimOver)
    {
        var livesForAllRounds = StageManager.Instance.GetLivesForAllRounds(StageManager.currentMatch);

        if (PlayerIOManager.Energy.HasEnergy(livesForAllRounds.energyCost))
        {
            var match = StageManager.GetMatch();
            if (match != null && match._QuestData != null && match._QuestData._RoundData != null)
            {
                foreach (var round in match._QuestData._RoundData)
                {
                    Utilities.ShuffleList(round._Scenarios);
                }
            }
            fsm.ChangeState(States.SinglePlayer);
        }  
    }

    void OnShopClose()
    {
        GuiSingleton<UiCommonBackground>.Instance.Hide(true);
    }

    void DestroyStage()
    {
        StageManager.pCurrentRound = 0;
        if (postMatchPanel != null && postMatchPanel._SinglePlayerLogic != null)
        {
            postMatchPanel._SinglePlayerLogic.DestroyStage();
        }
    }

    /// <summary>
    /// If a later match exists in this stage, the player is moved on the career map. Otherwise play
    /// advances to the next stage at its first match through match select.
    /// </summary>
    void NextMatch(bool CountAnimOver)
    {
        CareerMapPanel.pShowPreLevelUI = true;
        var matches = StageManager.GetMatches();
        var length = matches.Length;
        int index = StageManager.currentMatch;
        // With 10 matches, indexes 0 to 8 continue on the career map, and index 9, the last, ends
        // the stage.
        if (index < length - 1)
        {
            // The loop only asks whether any ball flag is true. The scenarios of the match from
            // GetMatch are shuffled once, then the loop breaks, and a match with no flags set
            // keeps its order.
            var balls = Info.matchBalls;
            for (int i = 0; i < balls.Length; i++)
            {
                if (balls[i])
                {
                    var match = StageManager.GetMatch();
                    if (match != null && match._QuestData != null && match._QuestData._RoundData != null)
                    {
                        foreach (var round in match._QuestData._RoundData)
                        {
                            Utilities.ShuffleList(round._Scenarios);
                        }
                    }
                    break;
                }
            }

            CareerMap.pMovePlayer = true;
            CareerMapPanel.pMovePlayer = true;
            fsm.ChangeState(States.CareerMap);
        }
        else
        {
            // Values above 7 wrap to 0, so stage 7 is followed by stage 0. This relies on Stage
            // converting to and from int.
            int stageIndex = (int)StageManager.currentStage + 1;
            if (stageIndex > 7)
            {
                stageIndex = 0;
            }
            StageManager.currentMatch = 0;
            StageManager.currentStage = (Stage)stageIndex;
            fsm.ChangeState(States.MatchSelect);
        }
    }

    /// <summary>
    /// Marks the stage as completed for the career map without the pre-level UI. It raises
    /// CelebrationTime with the current stage for any listeners before opening the career map.
    /// </summary>
    public void HandleLastStageComplete()
    {
        CareerMap.pMovePlayer = true;

        CareerMapPanel.pStageCompleted = true;
        CareerMapPanel.pMovePlayer = true;
        CareerMapPanel.pShowPreLevelUI = false;
        if (CelebrationTime != null)
        {
            CelebrationTime(StageManager.currentStage);
        }
        fsm.ChangeState(States.CareerMap);
    }

    public void HandleLastStageContinue()
    {
        fsm.ChangeState(States.CareerMap);
    }
    
    void HandleOnReplayBlitz()
    {
        fsm.ChangeState(States.BlitzPreMatch);
    }

    void HandleOnHome()
    {
        fsm.ChangeState(States.Home);
    }
}
