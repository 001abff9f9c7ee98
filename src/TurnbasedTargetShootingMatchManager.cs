/*
 * A knockout-tournament manager for a turn-based target-shooting match. Init takes the arena and
 * the TurnBasedReferences, switches StageManager to turn-based PvP and joins. Each join, and each
 * rematch, builds a new TurnbasedTargetShootingManager on its own GameObject, gives it the cameras
 * and listens for its match-over event. Lifecycle steps such as entering gameplay, the countdown
 * and the post-match cut scene are passed on to that listener. When the match ends, the average
 * score is updated, and on the master every player who has not exited is marked as ended.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SelneRa.Gameplay;
using SelneRa.Networking;
using SelneRa;
using TalmeVia;
using TalmeVia.GamePlay;
using SelneRa.Gameplay.KOTournament;
using Cinemachine;

public class TurnbasedTargetShootingMatchManager : KOTournamentManager {

    #region VARIABLES

    /// <summary>
    /// Must be set before Init, because Init joins at once and the turn listener copies these
    /// during the join.
    /// </summary>
    public CinemachineBrain _PlayerCineMachineBrain;
    public CinemachineVirtualCamera _PlayerVirtualCamera;

    private TurnbasedTargetShootingManager mPunTurnListener;
    private TurnBasedReferences mReferences;
    #endregion //VARIABLES

    #region PROPERTIES

    #endregion  //PROPERTIES

    #region METHODS

    #region PRIVATE METHODS

    private void CreateAndInitPunTurnInterface() {
        // Each call replaces mPunTurnListener with a new instance, and the cameras are assigned
        // before its Init runs.
        mPunTurnListener = new GameObject(nameof(TurnbasedTargetShootingManager)).AddComponent<TurnbasedTargetShootingManager>();
        mPunTurnListener._PlayerCinemachineBrain = _PlayerCineMachineBrain;
        mPunTurnListener._PlayerVirtualCamera = _PlayerVirtualCamera;
        mPunTurnListener.Init(mReferences);
        mPunTurnListener.OnMatchOver += OnMatchEnded;
    }

    private void OnMatchEnded() {
        // Unsubscribes first so this handler runs only once per listener.
        mPunTurnListener.OnMatchOver -= OnMatchEnded;
        // The average score is stored per arena name and id, based on the local player's Score.
        pLocalPlayer.AvgScore = UserData.pInstance.UpdateMultiplayerAvgScore(mArena._Name, mArena._Id, pLocalPlayer.Score);

        if (CGMultiplayerManager.pIsMaster) {
            List<Player> players = mLocalMatch.GetPlayersInMatch<Player>();
            for (int playerIndex = 0; playerIndex < players.Count; playerIndex++) {
                // Players who have already exited keep the Exited status.
                if (players[playerIndex].pStatus != Player.Status.Exited)
                    players[playerIndex].pStatus = Player.Status.Ended;
            }
        }
    }

    private void OnPreMatchBackClicked() {
        // Tears down the whole manager, including its GameObject.
        DeInit();
    }
    #endregion //PRIVATE METHODS

    #region PROTECTED METHODS

    protected override void OnLocalPlayerEnteringGamePlay(CGKOTournamentStageMatch match) {
        // The listener receives the match before the base handles entry and is told the match was
        // created only afterwards; keep this order.
        mPunTurnListener.SetCustomMatch(match);
        base.OnLocalPlayerEnteringGamePlay(match);
        mPunTurnListener.OnMatchCreated(match);
    }

    protected override void AddPlayersToMatch(CGKOTournamentPlayer player, TournamentStages stage) {
        base.AddPlayersToMatch(player, stage);
        if (GuiSingleton<UiOneVsOnePreMatch>.Instance != null && GuiSingleton<UiOneVsOnePreMatch>.Instance.isShown) {
            // The pre-match screen is updated only while it is shown; a player that is not a
            // KOTournamentPlayer reaches it as null because of the as cast.
            GuiSingleton<UiOneVsOnePreMatch>.Instance.SetPlayerData(player as KOTournamentPlayer);
        }
    }

    protected override void OnLocalPlayerMatchAborted(CGKOTournamentStageMatch abortedMatch) {
        base.OnLocalPlayerMatchAborted(abortedMatch);
    }

    protected override void OnPlayersReadyForRematch() {
        base.OnPlayersReadyForRematch();
        CreateAndInitPunTurnInterface();
    }

    protected override void OnPostMatchCutSceneStarted(SelneRa.SoccerHeroes.Cutscene.CutSceneBase cutScene) {
        base.OnPostMatchCutSceneStarted(cutScene);
        // GetWinner must return a player here, otherwise reading IsLocal throws.
        mPunTurnListener.OnCutScenePostMatchStarted(CGMatch.pCurrentMatch.GetWinner().IsLocal);
    }

    protected override void OnPostMatchCutSceneEnd() {
        base.OnPostMatchCutSceneEnd();
        mPunTurnListener.OnPostMatchCutSceneEnd();
    }
    #endregion //PROTECTED METHODS

    #region PUBLIC METHODS
    public override void Init(params object[] inObject) {
        // base.Init receives no arguments. inObject[0] must be the arena and inObject[1] the
        // references. mReferences is set before JoinTournament because creating the listener
        // passes it on.
        base.Init();
        StageManager.CurrentMatchType = MatchData.Type.TurnBasedMultiplayer;
        StageManager.SetMode(StageManager.Mode.PvP);
        mReferences = (TurnBasedReferences)inObject[1];
        JoinTournament((CGMatchArenaSettings.CGMatchAreana)inObject[0]);
    }

    public override void DeInit() {
        base.DeInit();

        if (mPunTurnListener != null) {
            mPunTurnListener.DeInit();
        }

        // Unity's overloaded null check makes this false once the object is destroyed, so a second
        // DeInit does not destroy it again.
        if (this != null && this.gameObject != null) {
            Destroy(this.gameObject);
        }
    }

    public override void JoinTournament(CGMatchArenaSettings.CGMatchAreana areana) {
        CreateAndInitPunTurnInterface();
        // This assignment replaces any earlier back handler rather than adding to it.
        UiOneVsOnePreMatch.OnBackClicked = OnPreMatchBackClicked;
        UiOneVsOnePreMatch.ShowPreMatch(areana);
        // The turn listener already exists when the base join begins.
        base.JoinTournament(areana);
    }

    public override void OnCountDownDone() {
        base.OnCountDownDone();
        // The listener hears about the countdown only after the base has handled it.
        mPunTurnListener.OnCountDownDone();
    }
    #endregion //PUBLIC METHODS
    #endregion
}
