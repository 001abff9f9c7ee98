/*
 * A game state that starts a turn-based target-shooting match from a fixed arena built in code.
 * Init records the stage name and subscribes to the post-match new-match button. It then calls
 * OnStageSelection, which creates the match manager once, hands it the cameras and references, and
 * hides the top bar, bottom bar and stage selection. The new-match button rejoins through the same
 * manager with a fresh arena. DeInit unsubscribes and deinitializes the manager.
 */
using SelneRa;
using SelneRa.Networking;
using System;
using UnityEngine;

public class TurnbasedTargetShootingLogic : StateBase {
    #region VARIABLES

    public TurnBasedReferences _References;
    [SerializeField] private Cinemachine.CinemachineBrain mPlayerCineMachineBrain;
    [SerializeField] private Cinemachine.CinemachineVirtualCamera mPlayerVirtualCamera;

    private TurnbasedTargetShootingMatchManager mTurnbasedMatchManager;

    #endregion //VARIABLES


    #region METHODS

    #region PRIVATE METHODS

    /// <summary>
    /// Subscribes to the post-match new-match button; DeInit unsubscribes, so
    /// re-entering this state does not add a second handler.
    /// </summary>
    protected override void Init() {
        base.Init();
        // _References and its _TempMatch must be set before Init runs, otherwise this line throws
        // a NullReferenceException.
        MatchLogic._StageName = _References._TempMatch.stage.ToString();
        UiOneVsOnePostMatch.OnNewMatchButtonClicked += OnNewMatchButtonClicked;
        OnStageSelection(CreateTempArena());
    }

    protected override void DeInit() {
        base.DeInit();
        UiOneVsOnePostMatch.OnNewMatchButtonClicked -= OnNewMatchButtonClicked;
        // Relies on Init having run first, because OnStageSelection is what creates the manager.
        mTurnbasedMatchManager.DeInit();
    }

    private void OnStageSelection(CGMatchArenaSettings.CGMatchAreana arenaSelected) {
        // Creates the manager only when the field is null. The manager's DeInit destroys its own
        // GameObject, and once that takes effect Unity's overloaded null comparison treats the
        // field as null, so a later Init builds a new manager.
        if (mTurnbasedMatchManager == null) {
            mTurnbasedMatchManager = new GameObject(nameof(TurnbasedTargetShootingMatchManager)).AddComponent<TurnbasedTargetShootingMatchManager>();
            // The cameras are assigned before Init because Init joins the tournament at once and
            // the turn listener copies them during that join.
            mTurnbasedMatchManager._PlayerCineMachineBrain = mPlayerCineMachineBrain;
            mTurnbasedMatchManager._PlayerVirtualCamera = mPlayerVirtualCamera;
            mTurnbasedMatchManager.Init(arenaSelected, _References);
        }

        GuiSingleton<UiTopBar>.Instance.Hide();
        GuiSingleton<UiBottomBar>.Instance.Hide();
        // Disable friend notification as we are in a match
        FriendManager.pCanShowNotification = false;

        UiStageSelection.HideStageSelection();
    }

    private void OnNewMatchButtonClicked() {
        mTurnbasedMatchManager.JoinTournament(CreateTempArena());
    }

    private CGMatchArenaSettings.CGMatchAreana CreateTempArena() {
        // Each call returns a new arena with identical values: 2 players per match, play duration
        // 60, 15 extra on a tie, countdown 3, bots joining between 10 and 12, no bet and a winner
        // amount of 40000.
        CGMatchArenaSettings.CGMatchAreana newAreana = new CGMatchArenaSettings.CGMatchAreana();
        newAreana._Name = "CityPlayground";
        newAreana._Id = 1;
        newAreana._PlayersCount = 2;
        newAreana._PlayersPerMatch = 2;
        newAreana._PlayDuration = 60;
        newAreana._ExtraTimeOnMatchTie = 15;
        newAreana._CountDownTime = 3;
        newAreana._BotJoinFrequency = new FloatRange();
        newAreana._BotJoinFrequency._Min = 10;
        newAreana._BotJoinFrequency._Max = 12;
        newAreana._BetAmount = 0;
        newAreana._WinnerAmount = 40000;
        newAreana._PreMatchDuration = 8f;
        newAreana._MatchType = MatchData.Type.TurnbasedTargetShooting;
        return newAreana;
    }
    #endregion //PRIVATE METHODS 

    #endregion //METHODS
}
