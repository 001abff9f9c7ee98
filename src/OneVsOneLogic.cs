using SelneRa;
using UnityEngine;


/// <summary>
/// Game state for the 1v1 and 1v3 arenas against players or bots: the arena chosen in the stage selection is played in a
/// tournament manager, made on the first selection and reused on later ones, for the game type the selection's toggle set.
/// The selection's handler stays set when the state is left (as KOTournamentLogic's does): the post-match's Back goes to the
/// main menu and shows the arenas again, and an arena chosen there is played too.
/// </summary>
public class OneVsOneLogic : StateBase
{
    KOTournamentManager mTournamentManager;
    CGMatchArenaSettings.CGMatchAreana mArenaSelected;

    protected override void Init()
    {
        base.Init();
        FriendManager.pCanShowNotification = true;

        UiStageSelection.OnStageSelection = HandleOnStageSelected;
        UiOneVsOnePostMatch.OnNewMatchButtonClicked += OnNewMatchButtonClicked;
    }

    protected override void DeInit()
    {
        base.DeInit();
        UiOneVsOnePostMatch.OnNewMatchButtonClicked -= OnNewMatchButtonClicked;
        if (mTournamentManager != null)
        {
            mTournamentManager.DeInit();
        }
    }

    void HandleOnStageSelected(CGMatchArenaSettings.CGMatchAreana arenaSelected)
    {
        FriendManager.pCanShowNotification = false;
        if (mTournamentManager == null)
        {
            mTournamentManager = new GameObject("KOTournamentManager").AddComponent<KOTournamentManager>();
        }
        mTournamentManager.Init();

        UiStageSelection.HideStageSelection();
        mTournamentManager.JoinTournament(arenaSelected);
        // The selection is kept so a new match from the post-match plays the same arena.
        mArenaSelected = arenaSelected;
    }

    void OnNewMatchButtonClicked()
    {
        mTournamentManager.JoinTournament(mArenaSelected);
    }
}
