/*
 * Runs a knockout tournament state: Init hooks the selection screen and tree callbacks, choosing a
 * tournament creates or re-initialises one RealTimeTournamentManager and joins it, and a new-match
 * click rejoins the stored tournament. DeInit shuts the manager down only if one was created.
 */
using SelneRa;
using UnityEngine;
using static CGMatchArenaSettings;


public class KOTournamentLogic : StateBase
{
    public const string LogIdentity = "[KOTournamentLogic] - ";

    RealTimeTournamentManager mTournamentManager;
    CGTournamentsList.CGTournament mArenaSelected;
    public KOTournamentLogic()
    {
    }
    protected override void Init()
    {
        base.Init();
        Log(" Inited ");
        GuiManager.HideTransitionPanel();
        FriendManager.pCanShowNotification = true;

        UiTournamentSelection.OnTournamentSelectedToPlay = HandleOnStageSelected;
        UIKOTournamentTree.OnNewMatchClicked = OnNewmatchClicked;
    }
    protected override void DeInit()
    {
        base.DeInit();
        if (mTournamentManager != null)
        {
            mTournamentManager.DeInit();
        }

    }
    void HandleOnStageSelected(CGTournamentsList.CGTournament tournamentSelected)
    {
        FriendManager.pCanShowNotification = false;
        if (mTournamentManager == null)
        {
            // Created once on a new GameObject and kept; later selections reuse it but still call
            // Init before joining.
            mTournamentManager = new GameObject("KOTournamentManager").AddComponent<RealTimeTournamentManager>();
            mTournamentManager.Init();
        }
        else
        {
            mTournamentManager.Init();
        }

        // The static field is set before JoinTournament, and the selection is stored so a
        // new-match click can rejoin it.
        RealTimeTournamentManager._Tournament = tournamentSelected;
        mTournamentManager.JoinTournament(tournamentSelected);
        mArenaSelected = tournamentSelected;

    }

    void Log(string inLog)
    {
    }
    void LogError(string inLog)
    {
    }

    void OnNewmatchClicked()
    {
        mTournamentManager.JoinTournament(mArenaSelected);
    }
}
