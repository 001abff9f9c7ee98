/*
 * Runs a one-versus-one turn-based match as a state. Init builds an arena description, sets the
 * global stage, creates or reuses a TurnbasedMatchManager, joins a tournament with the arena and
 * waits for the pre-match screen before hiding the main menu and bars; the post-match new-match
 * button joins again through the same manager. DeInit unsubscribes, shuts the manager down and
 * sets the player status back to Online if the manager set one. Start separately posts a result
 * stored from an earlier match.
 */
using UnityEngine;
using System.Collections;
using TalmeVia.GamePlay.TurnBased;
using BRADADEX;

public class TurnBasedStateLogic : StateBase
{
    public TurnBasedReferences _References;

    private TurnbasedMatchManager mTurnbasedMatchManager;
    private Coroutine mPrematchShownCoroutine;


    protected override void Init()
    {
        base.Init();
        KOTournamentManager.CurrentGameType = GameType.OneVsOne;

        // Removed in DeInit, so each Init and DeInit pair adds and removes one handler.
        UiOneVsOnePostMatch.OnNewMatchButtonClicked += OnNewMatchButtonClicked;

        StartMatch(CreateArena());
    }

    protected override void DeInit()
    {
        base.DeInit();
        UiOneVsOnePostMatch.OnNewMatchButtonClicked -= OnNewMatchButtonClicked;
        if (mTurnbasedMatchManager != null)
        {
            mTurnbasedMatchManager.DeInit();

            if (mTurnbasedMatchManager.pStatusSet)
            {
                BRADADEX.WebService.GSPlayerStatus.Set("Online", null);
            }
        }
    }

    private void Start()
    {
        UpatePreviousMatchMedals();
    }

    private void StartMatch(CGMatchArenaSettings.CGMatchAreana arenaSelected)
    {
        if (mTurnbasedMatchManager == null)
        {
            // Created once and reused by later StartMatch and new-match calls.
            mTurnbasedMatchManager = new GameObject("TurnbasedMatchManager").AddComponent<TurnbasedMatchManager>();
        }
        mTurnbasedMatchManager._PlayerCineMachineBrain = _References.pPlayerCineMachineBrain;
        mTurnbasedMatchManager._PlayerVirtualCamera = _References.pPlayerVirtualCamera;

        // PlayerPerspectiveSpectatorCamera reads this value to pick its per-stage placement.
        StageManager.currentStage = (Stage)arenaSelected._Id;

        mTurnbasedMatchManager.Init(new object[] { arenaSelected, _References });

        mTurnbasedMatchManager.JoinTournament(arenaSelected);

        if (mPrematchShownCoroutine != null)
        {
            // Stopping an earlier waiter leaves only one coroutine hiding the menus.
            StopCoroutine(mPrematchShownCoroutine);
        }
        mPrematchShownCoroutine = StartCoroutine(WaitAndHideMainMenuElementsTillPrematchShown());

        SelneRa.FriendManager.pCanShowNotification = false;
    }

    #region HIDING_MAIN_MENU_ELEMENTS
    private IEnumerator WaitAndHideMainMenuElementsTillPrematchShown()
    {
        // Polls each frame until the pre-match screen exists and reports itself shown, then waits
        // 0.07 seconds more before hiding the main menu, top bar and bottom bar.
        var waitTillPrematch = new WaitUntil(delegate
        {
            return GuiSingleton<UiOneVsOnePreMatch>.Instance != null && GuiSingleton<UiOneVsOnePreMatch>.Instance.isShown;
        });
        yield return waitTillPrematch;

        yield return new WaitForSeconds(0.07f);
        GuiSingleton<UiMainMenu>.Instance.Hide(true);
        GuiSingleton<UiTopBar>.Instance.Hide(true);
        GuiSingleton<UiBottomBar>.Instance.Hide(true);
    }

    #endregion

    #region EVENT_CALL_BACKS
    private void OnNewMatchButtonClicked()
    {
        // Only joins again with a fresh arena; Init is not called again, and
        // StageManager.currentStage keeps the value set by StartMatch.
        mTurnbasedMatchManager.JoinTournament(CreateArena());
    }
    #endregion

    private CGMatchArenaSettings.CGMatchAreana CreateArena()
    {
        CGMatchArenaSettings.CGMatchAreana arena = new CGMatchArenaSettings.CGMatchAreana();
        arena._Name = "CityPlayground";
        // With the Show_Stages preference above zero the id comes from MatchLogic._StageName;
        // otherwise it is arenaTier minus one floored at 0, e.g. tier 3 gives 2 and tier 0 gives
        // 0.
        arena._Id = PlayerPrefs.GetInt("Show_Stages", 0) > 0 ? GetStageIdTemp() :
            (UserData.pPlayer.arenaTier - 1 < 0 ? 0 : UserData.pPlayer.arenaTier - 1);
        arena._PlayersCount = 2;
        arena._PlayersPerMatch = 2;

        arena._BotJoinFrequency = new FloatRange();
        arena._BotJoinFrequency._Min = CommonData.GetFloat("BotMinJoinTimer", 6);
        arena._BotJoinFrequency._Max = CommonData.GetFloat("BotMaxJoinTimer", 7);
        arena._PreMatchDuration = CommonData.GetFloat("PreMatchWaitDuration", 8);
        arena._MatchType = MatchData.Type.TurnBasedMultiplayer;

        return arena;
    }

    private int GetStageIdTemp()
    {
        // Lower-cased before comparing, so case is ignored; an unknown name falls back to 2, the
        // same id as national.
        string stageName = MatchLogic._StageName.ToLower();
        if (stageName == "national")
            return 2;
        if (stageName == "international")
            return 4;
        if (stageName == "street")
            return 0;
        if (stageName == "cityground")
            return 1;
        if (stageName == "international_ii")
            return 5;
        if (stageName == "national_ii")
            return 3;
        return 2;
    }

    private void UpatePreviousMatchMedals()
    {
        // The key is deleted only inside the result callback, so if posting never calls back the
        // stored status is posted again on the next Start.
        if (PlayerPrefs.HasKey("PreviousMatchStatusKey") && Singleton<TutorialManager>.Instance.IsTutorialComplete("match3_second_shot"))
        {
            bool status = PlayerPrefs.GetInt("PreviousMatchStatusKey") > 0;
            BRADADEX.WebService.GSPVPResults.PostResult(0, 0, 0, status, 0, false, rewards =>
            {
                PlayerPrefs.DeleteKey("PreviousMatchStatusKey");
            });
        }
    }
}
