/*
 * Drives a friends' match from a challenge script message to a running turn-based match. InitMatch
 * reads the arena tier, room name and challenger code, then starts WaitAndStartMatch. The
 * challenger switches the FSM to PlayWithFriends and starts the private match at once, while the
 * other player polls the Photon room list until that room exists or a timeout elapses. StartMatch
 * lazily creates a TurnbasedMatchManager, initializes it and starts a coroutine that hides the
 * main menu once the prematch screen is up or the match has started. DeInitMatch returns to
 * MainMenu only when no match is still running, and DeInit tears the manager down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SelneRa;
using SelneRa.Gameplay;
using SelneRa.Facebook;
using GameSparks.Api.Messages;
using TalmeVia.GamePlay.TurnBased;

/// <summary>
/// Tis class contols the way we play a match in play with friends mode.
/// </summary>
public class PlayWithFriendsStateLogic : StateBase
{
    #region Editor Fields
    [SerializeField] private TurnBasedStateLogic mTurnbasedState = null;
    #endregion
    #region Private Fields
    /// <summary>
    /// Backs pInstance and is set by the first instance to wake.
    /// </summary>
    static PlayWithFriendsStateLogic mInstance = null;
    /// <summary>
    /// Created on the first StartMatch and reused afterwards. It stays null until then, which
    /// DeInit checks.
    /// </summary>
    TurnbasedMatchManager mTurnbasedMatchManager;
    Coroutine mPrematchShownCoroutine = null;
    #endregion

    #region Properties
    /// <summary>
    /// Returns an instance of ths gameobject
    /// </summary>
    public static PlayWithFriendsStateLogic pInstance { get { return mInstance; } }
    #endregion

    #region Public Methods
    /// <summary>
    /// Initianlizes the match based on the challange data reeived via script message.
    /// </summary>
    /// <param name="challengeData"></param>
    public void InitMatch(ScriptMessage challengeData)
    {
        if(mTurnbasedState)
        {
            try
            {
                // The tier is shifted down by one with a floor of 0, so 3 becomes 2 and both 1 and
                // 0 become 0. If the nullable has no value, .Value throws
                // InvalidOperationException, which the catch below logs.
                int? arena = challengeData.Data.GetInt("arenaTier");
                arena = arena.Value - 1 >= 0 ? arena.Value - 1: 0;
                string roomName = challengeData.Data.GetString("roomName");
                string challengerBuddyCode = challengeData.Data.GetString("challengerBuddyCode");
                KOTournamentManager.CurrentGameType = GameType.OneVsOne;
                StartCoroutine(WaitAndStartMatch(challengerBuddyCode, arena.Value, roomName));
            }
            catch (System.Exception e)
            {
                CGDebug.LogException("Failed to start match due to error from script message: " + e.Message);
            }
        }
        else
        {
            CGDebug.LogError("mTurnbasedState is null!");
        }
    }

    /// <summary>
    /// deinitianlizes hte state
    /// </summary>
    public void DeInitMatch()
    {
        // Acts only while the FSM is in PlayWithFriends; calls made in any other state do nothing.
        if(BullyFSM.pInstance.current.name == "PlayWithFriends")
        {
            // Relies on the Status enum order: any status below Ended counts as still in progress,
            // so the state is kept until the match concludes.
            if(CGMatch.pCurrentMatch != null && CGMatch.pCurrentMatch.GetStatus() < CGMatch.Status.Ended)
                return;//Someone left we need to conclude the game first.

            UiLoadingCursor.Show(false);
            if(Singleton<GuiManager>.Instance.popupPanel.gameObject.activeInHierarchy)
                Singleton<GuiManager>.Instance.popupPanel.HidePanel(true);//Prematch was shown but we are still waiting for the opponent just hide it.

            BullyFSM.pInstance.ChangeState("MainMenu");
        }
    }

    protected override void OnAwake()
    {
        base.OnAwake();

        // The first instance wins. A later one removes only this component through Destroy(this),
        // leaving its GameObject in place.
        if (mInstance == null)
        {
            mInstance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    protected override void DeInit()
    {
        base.DeInit();

        if (mTurnbasedMatchManager != null)
        {
            mTurnbasedMatchManager.DeInit();

            // The player is set back to Online only when the manager's pStatusSet flag is true.
            if(mTurnbasedMatchManager.pStatusSet)
                BRADADEX.WebService.GSPlayerStatus.Set(BuddyStatuses.Online, null);//Set as online once we go to main menu.

            if(UserNotifyManager.pInstance != null)
                UserNotifyManager.pInstance.DisableShowiningPopup();
        }
    }

    /// <summary>
    /// Starts a match between friends once the challenger is accepted.
    /// </summary>
    /// <param name="challengerBuddyCode">Buddy code of the friend who sent the challenge.</param>
    /// <param name="arena">Settings for the arena.</param>
    IEnumerator WaitAndStartMatch(string challengerBuddyCode, int arena, string privateRoonName)
    {
        // Decides the role by comparing the challenger's code with the local player's code. The
        // challenger starts at once, while the other player first waits until the room is listed.
        if(challengerBuddyCode == UserData.pPlayer.buddyCode)
        {
            ShowWaitingForBuddy();

            UiLoadingCursor.Show(true);
            // In both branches the state changes before StartMatch is called.
            BullyFSM.pInstance.ChangeState("PlayWithFriends");

            StartMatch(CreateArena(arena), privateRoonName);
        }
        else
        {
            UiLoadingCursor.Show(true);

            ShowJoiningRoom();

            bool end_wait = false;
            // Timeout in seconds, read from CommonData with a default of 20 and counted down by
            // Time.deltaTime each frame. At 50 fps the default allows about 1000 polls.
            float timeOut = CommonData.GetFloat("time_out_on_room_join", 20);
            while (!end_wait)
            {
                timeOut -= Time.deltaTime;
                // The whole room list is scanned every frame, and any exact name match ends the
                // wait.
                RoomInfo[] rooms = PhotonNetwork.GetRoomList();
                for(int i = 0; i < rooms.Length; i++)
                {
                    if (rooms[i].Name == privateRoonName)
                        end_wait = true;
                }

                // On timeout the error popup with an OK button is shown and the cursor hidden. The
                // coroutine then ends without changing state or starting a match.
                if(timeOut <= 0 && !end_wait)
                {
                    ShowErrorJoiningRoom();
                    UiLoadingCursor.Show(false);
                    UserNotifyManager.pInstance.DisableShowiningPopup();
                    yield break;
                }

                yield return null;
            }

            BullyFSM.pInstance.ChangeState("PlayWithFriends");
            StartMatch(CreateArena(arena), privateRoonName);
        }
    }
    #endregion
    #region Private Methods
    void StartMatch(CGMatchArenaSettings.CGMatchAreana arenaSelected, string privateRoomName)
    {
        if(mTurnbasedMatchManager == null)
        {
            // Hosts the manager on a new GameObject, created only once and reused afterwards.
            mTurnbasedMatchManager = new GameObject("TurnbasedMatchManager").AddComponent<TurnbasedMatchManager>();
        }
        // Camera references are assigned before Init, which receives the same References object.
        mTurnbasedMatchManager._PlayerCineMachineBrain = mTurnbasedState._References.pPlayerCineMachineBrain;
        mTurnbasedMatchManager._PlayerVirtualCamera = mTurnbasedState._References.pPlayerVirtualCamera;
        // The stage comes from the zero-based _Id. For tier 2, currentStage is (Stage)2, while
        // CreateArena named the arena after (Stage)3.
        StageManager.currentStage = (Stage)arenaSelected._Id;
        mTurnbasedMatchManager.Init(arenaSelected, mTurnbasedState._References);
        mTurnbasedMatchManager.CreatePrivateTournament(arenaSelected, privateRoomName, null);
        // Stopping the previous coroutine first means only one hide-menu coroutine waits at a
        // time.
        StopPrematchShownCoroutine();
        mPrematchShownCoroutine = StartCoroutine(WaitAndHideMainMenuElementsTillPrematchShown());
    }

    void StopPrematchShownCoroutine()
    {
        if (mPrematchShownCoroutine != null)
        {
            StopCoroutine(mPrematchShownCoroutine);
            mPrematchShownCoroutine = null;
        }
    }

    CGMatchArenaSettings.CGMatchAreana CreateArena(int arenaTier)
    {
        // Builds a two-player turn-based arena. The name comes from arenaTier + 1 and the id is
        // arenaTier, so tier 0 is named after (Stage)1 with _Id 0.
        return new CGMatchArenaSettings.CGMatchAreana
        {
            _Name = ((Stage)(arenaTier + 1)).ToString(),
            _Id = arenaTier,
            _PlayersCount = 2,
            _PlayersPerMatch = 2,
            _BotJoinFrequency = new FloatRange(),
            _MatchType = MatchData.Type.TurnBasedMultiplayer,
        };
    }

    IEnumerator WaitAndHideMainMenuElementsTillPrematchShown()
    {
        // Either condition ends the wait: the 1v1 prematch screen reporting pvsScreenShown, or the
        // current match reaching Started.
        WaitUntil waitTillPrematch = new WaitUntil(() => (GuiSingleton<UiOneVsOnePreMatch>.Instance != null && GuiSingleton<UiOneVsOnePreMatch>.Instance.pvsScreenShown) || (CGMatch.pCurrentMatch != null && CGMatch.pCurrentMatch.GetStatus() == CGMatch.Status.Started));
        yield return waitTillPrematch;
        yield return new WaitForSeconds(0.07f);
        GuiSingleton<UiMainMenu>.Instance.Hide(true);
        GuiSingleton<UiTopBar>.Instance.Hide(true);
        GuiSingleton<UiBottomBar>.Instance.Hide(true);
        UiLoadingCursor.Show(false);
        // This also closes the waiting or joining popup opened by WaitAndStartMatch.
        Singleton<GuiManager>.Instance.popupPanel.HidePanel(true);//Prematch was shown but we are still waiting for the opponent just hide it.
    }

    void ShowWaitingForBuddy()
    {
        Singleton<GuiManager>.Instance.popupPanel._SubState = "PlayWithFriends";
        // The popup has no OK button (showOk is false), so it stays until code hides it, as
        // DeInitMatch and the prematch coroutine do.
        Singleton<GuiManager>.Instance.popupPanel.ShowPanel(GetPopupdataForTitleAndMsg("prep_match", "waiting_for_buddy"));
    }

    void ShowJoiningRoom()
    {        
        Singleton<GuiManager>.Instance.popupPanel._SubState = "PlayWithFriends";
        Singleton<GuiManager>.Instance.popupPanel.ShowPanel(GetPopupdataForTitleAndMsg("challenge_accepted", "prep_match"));
    }
                
    void ShowErrorJoiningRoom()
    {
        Singleton<GuiManager>.Instance.popupPanel._SubState = "PlayWithFriends";
        PopupData pd = GetPopupdataForTitleAndMsg("error_room_join_timeout", "error_room_join_timeout_msg");
        // Only the timeout popup gets an OK button, so the player can dismiss it.
        pd.showOk = true;
        Singleton<GuiManager>.Instance.popupPanel.ShowPanel(pd);
    }

    /// <summary>
    /// Title and message are localization keys, resolved here.
    /// </summary>
    PopupData GetPopupdataForTitleAndMsg(string title, string message)
    {
        return new PopupData()
        {
            title = Localization.Get(title),
            message = Localization.Get(message),
            showOk = false
        };
    }

    #endregion

}
