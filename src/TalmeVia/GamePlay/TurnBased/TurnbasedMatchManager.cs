/*
 * Runs a turn-based one-versus-one match on top of the knockout tournament manager. Init takes the
 * arena and references, sets match type and mode, creates a turn listener and shows the pre-match.
 * Lifecycle overrides forward match creation, countdown, cutscenes and post-match to that
 * listener. Results go out once per match behind mPostedResultsToGameSparks, with analytics
 * recorded alongside. The reply hands out rewards and raises OnMachResultRecieved.
 */
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using SelneRa;
using SelneRa.Gameplay;
using SelneRa.Gameplay.KOTournament;
using SelneRa.Networking;
using SelneRa.SoccerHeroes;
using BRADADEX.WebService;
using TalmeVia.GamePlay;
using UnityEngine;
using System;
using TalmeVia.GamePlay.RecapCapture;

namespace TalmeVia.GamePlay.TurnBased {
public class TurnbasedMatchManager : KOTournamentManager {
    /// <summary>
    /// Raised once the results reply arrives, with the rewards (possibly null) and whether the
    /// local player won; a draw reports false.
    /// </summary>
    public static event Action<Rewards, bool> OnMachResultRecieved = null;

    public CinemachineBrain _PlayerCineMachineBrain;
    public CinemachineVirtualCamera _PlayerVirtualCamera;
    /// <summary>
    /// Each match gets a fresh TurnbasedManager component on its own GameObject, assigned here.
    /// </summary>
    private TurnbasedPunListener mPunTurnListener;
    private TurnBasedReferences mReferences;
    /// <summary>
    /// Ensures one results post per match; cleared whenever a new listener is created, and read by
    /// JoinTournament to decide whether to rebuild.
    /// </summary>
    private bool mPostedResultsToGameSparks = false;
    /// <summary>
    /// Becomes true only when the start-game call in OnJoiningTournament reports success.
    /// </summary>
    private bool mStatusSet = false;
    /// <summary>
    /// Real-time stamp taken when gameplay begins; the match-time event subtracts it.
    /// </summary>
    private float mTimeAtMatchStart;

    public bool pStatusSet {
        get { return mStatusSet; }
    }

    #region Tournament
    /// <summary>
    /// Create PunTurnbased Manager and Initialize Tournament.
    /// </summary>
    /// <param name="arena">Arena.</param>
    private void InitTournament (CGMatchArenaSettings.CGMatchAreana arena) {
        // The listener is created before the pre-match shows, so later overrides that forward to
        // it find it set.
        CreateAndInitPunTurnInterface();
        UiOneVsOnePreMatch.OnBackClicked = OnPreMatchBackClicked;
        UiOneVsOnePreMatch.ShowPreMatch (arena, null);
        mArena = arena;
    }

    private void CreateAndInitPunTurnInterface () {
        mPunTurnListener = new GameObject ("TurnbasedManager").AddComponent<TurnbasedManager>();
        mPunTurnListener._PlayerCinemachineBrain = _PlayerCineMachineBrain;
        mPunTurnListener._PlayerVirtualCamera = _PlayerVirtualCamera;
        mPunTurnListener.Init ( mReferences);
        // OnMatchEnded unsubscribes itself, so it runs once per listener.
        mPunTurnListener.OnMatchOver += OnMatchEnded;
        mPostedResultsToGameSparks = false;
    }

    private void OnMatchEnded () {
        mPunTurnListener.OnMatchOver -= OnMatchEnded;
        pLocalPlayer.AvgSuccessfulShots = UserData.pInstance.UpdateSuccessfulShots ( mArena._Name, pLocalPlayer.GoalsScored);

        // Only the master changes statuses; players already Exited keep that status, everyone else
        // becomes Ended.
        if (CGMultiplayerManager.pIsMaster) {
            List<Player> players = mLocalMatch.GetPlayersInMatch<Player>();

            for (int i = 0; i < players.Count; i++) {
                if (players[i].pStatus != Player.Status.Exited) {
                    players[i].pStatus = Player.Status.Ended;
                }
            }
        }
    }

    private void PostResultsToGameSparks (CGMatch match) {
        if (!mPostedResultsToGameSparks) {
            // Stays null when there is no winner, which is reported as a draw.
            bool? isWinner = null;
            string stateLog = string.Empty;

            KOTournamentPlayer opponentPlayer = PlayerManager.GetPlayersAs <KOTournamentPlayer>().Find (p => !p.IsLocal);

            if (mLocalMatch != null && mLocalMatch.GetWinner () != null) {
                isWinner = (bool?)mLocalMatch.GetWinner().IsLocal;
            }

            GSPVPResults._IsResultSentToGameSparks = false;

            GSPVPResults.PostResult (
                pLocalPlayer.TotalShots,
                pLocalPlayer.GoalsScored,
                opponentPlayer.GoalsScored,
                isWinner,
                pLocalPlayer.GoalsBlocked,
                !Singleton<TutorialManager>.Instance.IsTutorialComplete ("match3_start"),
                OnResultRecieved);

            // The stored key is 1 after a win and deleted after a draw. A loss leaves it as it
            // was, and OnResultRecieved deletes it once the reply arrives.
            if (isWinner.HasValue) {
                if (isWinner.Value) {
                    stateLog = "Win";
                    PlayerPrefs.SetInt ("PreviousMatchStatusKey", 1);
                } else {
                    stateLog = "Loss";
                }
            } else {
                stateLog = "Draw";
                PlayerPrefs.DeleteKey ("PreviousMatchStatusKey");
            }

            // Set right after the request is sent, before the analytics calls below.
            mPostedResultsToGameSparks = true;

            CGMatchEvents.RecordMatchOutcomeEvent (stateLog);
            CGMatchEvents.RecordPlayerAbilitiesUsed (pLocalPlayer.TotalAbilitiesUsed);
            CGMatchEvents.RecordOpponentAbilitiesUsed (opponentPlayer.TotalAbilitiesUsed);
            CGMatchEvents.RecordDefenderSavesEvent (Defender.GetHitCounter ());
            CGMatchEvents.RecordGoalieSavesEvent (GoalieController.GetGoalsBlockedCount ());
            // Example: a start stamp of 100 s and an end at 460 s records 360 s.
            CGMatchEvents.RecordMatchTimeEvent(Time.realtimeSinceStartup - mTimeAtMatchStart);
            PostMostUsedBallForMatch ();

            // The daily matches counter grows only after the gear tutorial and when the rewards
            // manager exists.
            if (Singleton<TutorialManager>.Instance.IsTutorialComplete ("GearGachaTut") &&
                DailyRewardsManager.pInstance) {

                DailyRewardsManager.pInstance.pMatchesPlayed++;
            }
        }
    }

    private void PostMostUsedBallForMatch () {
        // Any exception here is discarded, so a problem with the stored ball data doesn't
        // interrupt the results flow.
        try {
            if (PlayerPrefs.HasKey("BALLS_USE_KEY")) {
                Dictionary<string, int> ballPlayTime = PlayerPrefs.GetString ("BALLS_USE_KEY").FromJson<Dictionary<string, int>>();

                // Picks the ball with the highest stored count; for {"a":5,"b":9} it is "b". An
                // empty dictionary gives a default pair whose key is null.
                KeyValuePair<string, int> maxUsed = ballPlayTime.OrderByDescending (p => p.Value).FirstOrDefault ();
                Dictionary<string, object> dataToStore = null;

                // When no ball is found, the first loadout entry is saved instead. Both branches
                // save the inventory level minus one.
                if (!string.IsNullOrEmpty (maxUsed.Key)) {
                    dataToStore = new Dictionary<string, object> () {
                        { "FAVORITE_BALL", maxUsed.Key },
                        { "favoriteBallLevel", UserData.pPlayer.inventory[maxUsed.Key].level - 1 }
                    };
                } else {
                    dataToStore = new Dictionary<string, object> () {
                        { "FAVORITE_BALL", UserData.pPlayer.loadout[0] },
                        { "favoriteBallLevel", UserData.pPlayer.inventory[UserData.pPlayer.loadout [0]].level - 1 }
                    };
                }

                GSUserData.SavePlayerData (dataToStore, null, true);

                Dictionary<string, object> ballData = new Dictionary<string, object>() {
                    {
                        "BALLS_USE_KEY", ballPlayTime
                    }
                };

                GSUserData.SavePlayerData (ballData, null, true);
            }
        } catch (Exception) { }
    }

    private void OnResultRecieved (Rewards rewards) {
        if (rewards != null) {
            UserData.pPlayer.SetRewardSlots (rewards.rewardSlots);
            UserData.pPlayer.AddReward (rewards, false);
        }

        if (OnMachResultRecieved != null) {
            // The winner is read again from the match, so a draw sends false.
            OnMachResultRecieved (rewards, mLocalMatch.GetWinner () == null ?
                                  false :
                                  mLocalMatch.GetWinner ().IsLocal);
        }

        if (PlayerPrefs.HasKey("PreviousMatchStatusKey")) {
          PlayerPrefs.DeleteKey("PreviousMatchStatusKey");
        }

        RecordAdjustEvents();
    }

    private void RecordAdjustEvents () {
        // Exact milestones only: the event fires on totals of 1, 2, 5 and 10 and never for other
        // counts.
        if (UserData.pPlayer.totalMatches == 1) {
            CGAnalyticsManager.SendCustomEvent (CGAnalyticEventsData.pInstance.Completed1Match, null);
        } else if (UserData.pPlayer.totalMatches == 2) {
            CGAnalyticsManager.SendCustomEvent (CGAnalyticEventsData.pInstance.Completed2Matches, null);
        } else if (UserData.pPlayer.totalMatches == 5) {
            CGAnalyticsManager.SendCustomEvent (CGAnalyticEventsData.pInstance.Completed5Matches, null);
        } else if (UserData.pPlayer.totalMatches == 10) {
            CGAnalyticsManager.SendCustomEvent (CGAnalyticEventsData.pInstance.Completed10Matches, null);
        }
    }

    private void OnPreMatchBackClicked () {
        DeInit();
    }
    #endregion

    #region Overriden Methods
    protected override void OnLocalPlayerEnteringGamePlay (CGKOTournamentStageMatch match) {
        base.OnLocalPlayerEnteringGamePlay (match);
        mPunTurnListener.OnMatchCreated (match);
        mTimeAtMatchStart = Time.realtimeSinceStartup;
        // Counters reset at gameplay start so the results post reports only this match's saves.
        Defender.ResetHitCounter ();
        GoalieController.ResetGoalsBlocked ();
    }

    protected override void AddPlayersToMatch (CGKOTournamentPlayer player, TournamentStages stage) {
        base.AddPlayersToMatch (player, stage);

        // The pre-match panel receives the new player only while it is shown.
        if (GuiSingleton<UiOneVsOnePreMatch>.Instance != null &&
            GuiSingleton<UiOneVsOnePreMatch>.Instance.isShown) {

            GuiSingleton<UiOneVsOnePreMatch>.Instance.SetPlayerData ((object) player as KOTournamentPlayer, true);
        }
    }

    protected override void OnPrematchHidden () {
        base.OnPrematchHidden ();
        mPunTurnListener.OnCountDownDone ();
    }

    /// <summary>
    /// Left empty, so the base class's shot-end handling doesn't run for this mode.
    /// </summary>
    protected override void OnShotEnd (MatchChangeType type) {}

    protected override void OnLocalPlayerMatchAborted (CGKOTournamentStageMatch abortedMatch) {
        EnableNoInternetWifiIconNotification (false);
        // Base handling is skipped; an aborted match posts its results and then finishes directly.
        PostResultsToGameSparks (abortedMatch);
        OnMatchFinished (abortedMatch);
    }

    protected override void OnPlayersReadyForRematch () {
        base.OnPlayersReadyForRematch ();
        // A rematch builds a new listener, which also clears the posted-results flag.
        CreateAndInitPunTurnInterface();
    }

    protected override void OnLocalPlayerMatchEnded (CGMatch match) {
        base.OnLocalPlayerMatchEnded (match);
        // Results are posted after the base class has processed the match end.
        PostResultsToGameSparks (match);
    }

    protected override void OnPostMatchCutSceneStarted (SelneRa.SoccerHeroes.Cutscene.CutSceneBase cutScene) {
        base.OnPostMatchCutSceneStarted (cutScene);
        // Null means a draw, passed on to the listener as such.
        bool? isWinner = null;

        if (CGMatch.pCurrentMatch.GetWinner() != null) {
            isWinner = (bool?)CGMatch.pCurrentMatch.GetWinner().IsLocal;
        }

        mPunTurnListener.OnCutScenePostMatchStarted (isWinner);
    }

    protected override void OnPostMatchCutSceneEnd () {
        base.OnPostMatchCutSceneEnd ();
        mPunTurnListener.OnPostMatchCutSceneEnd ();
    }

    protected override void OnPostMatchUiShown () {
        base.OnPostMatchUiShown ();
        mPunTurnListener.OnPostMatch ();
    }

    protected override void OnPlayerDisconnectedPermanently (Player otherPlayer) {
        UiLoadingCursor.Show (false);

        if (GuiSingleton<UiOneVsOnePreMatch>.Instance != null) {
            GuiSingleton<UiOneVsOnePreMatch>.Instance.OnPlayerDisconnect ();
        }

        if (GuiSingleton<UiOneVsOnePostMatch>.Instance != null) {
            GuiSingleton<UiOneVsOnePostMatch>.Instance.OnOtherPlayerExitingRoom ((object)otherPlayer as KOTournamentPlayer);
        }

        if (Singleton<GuiManager>.HasInstance() &&
            Singleton<GuiManager>.Instance.popupPanel != null &&
            Singleton<GuiManager>.Instance.popupPanel.isShown) {

            Singleton<GuiManager>.Instance.popupPanel.HidePanel (true);
        }
    }
    #endregion

    #region Overriden Public Methods
    public override void Init (params object[] inObject) {
        base.Init ();
        StageManager.CurrentMatchType = MatchData.Type.TurnBasedMultiplayer;
        StageManager.SetMode (StageManager.Mode.PvP);
        // References must be stored before InitTournament, because the new listener's Init
        // receives them. Index 0 holds the arena and index 1 the references.
        mReferences = (TurnBasedReferences)inObject[1];
        InitTournament ((CGMatchArenaSettings.CGMatchAreana)inObject[0]);
    }

    public override void DeInit () {
        base.DeInit ();

        if (mPunTurnListener != null) {
            mPunTurnListener.DeInit();
        }

        if (this != null && gameObject != null) {
            Destroy (gameObject);
        }
    }

    public override void JoinTournament (CGMatchArenaSettings.CGMatchAreana arena) {
        // A join after a finished match (its result posted), a new match from the post-match,
        // starts afresh: a new turn listener and the pre-match.
        if (mPostedResultsToGameSparks) {
            InitTournament (arena);
        }
        // The same tutorial key that GetMatchDataToSetup checks. While it is incomplete, a private
        // tutorial match starts instead of a normal join, and the first-join flags are set.
        if (TutorialMatchManager.Instance != null &&
            Singleton<TutorialManager>.HasInstance () &&
            !Singleton<TutorialManager>.Instance.IsTutorialComplete ("Tutorial_Explore")) {
            TutorialMatchManager.Instance.StartPrivateMatch (arena);
            mIsJoiningRoomFirstTime = true;
            mIsFirstJoin = true;
        } else {
            base.JoinTournament (arena);
        }
    }

    public override void OnJoiningTournament () {
        base.OnJoiningTournament ();
        // Reported as a tutorial match until the "match3_second_shot" step is complete.
        CGMatchEvents.RecordMatchTypeEvent (Singleton<TutorialManager>.Instance.IsTutorialComplete ("match3_second_shot") ? "PVP" : "Tutorial");
        CGMatchEvents.RecordMatchIdEvent (mArena._Id);

        GSStartGame.Start (delegate (bool response) {
            if (response) {
                mStatusSet = true;
            }
        });
    }
    #endregion
}
}
