/*
 * Runs friend challenges: it loads the arena settings when the component starts, then creates or
 * joins private tournaments through one PWFMatchManager that it makes on first use. A match counts
 * as synchronous when the arena has more than one player per match, and as asynchronous otherwise.
 * Photon room-list updates are scanned for open rooms that name the local buddy code, and each
 * fresh room becomes one notification. When an async match ends, the host path builds a challenge,
 * sends it and stores it in the PlayerPrefs history; the accepting path plays a cutscene, compares
 * scores and sends the completed challenge. A CGPlayerInfo set of methods and a RemotePlayerData
 * (GS) set share mArenaSelected, mMatchManager and the two mode flags.
 */
using UnityEngine;
using System.Collections;
using BRADADEX;
using System.Collections.Generic;
using SelneRa;
using SelneRa.Gameplay;
using SelneRa.SoccerHeroes.Cutscene;
using SelneRa.SoccerHeroes.Gameplay.MedalSystem;

public class PWFModeManager : Photon.PunBehaviour
{
    /// <summary>
    /// Used after the post-match cutscene and on continue, to remove the player platform.
    /// </summary>
    public MatchLogic _Matchlogic;

    /// <summary>
    /// Assigned in Start and read through pInstance; the instance whose Start ran last is the one
    /// returned.
    /// </summary>
    static PWFModeManager mInstance;

    /// <summary>
    /// Filled by OnSettingLoadEvent once the asynchronous load completes, and null before that;
    /// FindSelectedArena and GetArenaByName index into it, so they need the load to have finished.
    /// </summary>
    CGMatchArenaSettings mSelectedSettings;
    /// <summary>
    /// Working copy of the arena for the current challenge, set by CreatePrivateTournament(GS) or
    /// FindSelectedArena. The wait-over handlers switch it to single-player values, and
    /// SendChallengeData(GS) reads its bet and winner amounts.
    /// </summary>
    CGMatchArenaSettings.CGMatchAreana mArenaSelected;

    /// <summary>
    /// Full room names already turned into notifications, so later room-list updates skip them;
    /// only additions happen in this class.
    /// </summary>
    List<string> mNotifiedRoomIds = new List<string>();
    /// <summary>
    /// Participants given to CreatePrivateTournament; index 0 is treated as the opponent. It is
    /// null after an accepted challenge, which passes no participants.
    /// </summary>
    SelneRa.CGPlayerInfo[] mOtherParticipants;

    PWFMatchManager mMatchManager = null;
    /// <summary>
    /// True when the arena allows more than one player per match; it picks which end-of-match and
    /// back-button handlers get subscribed.
    /// </summary>
    bool mIsPlayingSyncMatch = false;
    /// <summary>
    /// True on the host side. It decides whether an async match end sends a new challenge or
    /// completes an accepted one, and whether OnChallengeSent shows the sent popup or the result
    /// panel.
    /// </summary>
    bool mIsInitiatedAsyncMatch = false;
    /// <summary>
    /// Either the accepted challenge or, after a sync match with a winner, a record holding only
    /// the stage; the cutscene and result code read ChallengerScore from it.
    /// </summary>
    CGChallengeData mChallengeData;

    public MatchStartUI _MatchStartUiType;

    /// <summary>
    /// GS counterpart of mOtherParticipants, set by CreatePrivateTournamentGS; index 0 is the
    /// opponent.
    /// </summary>
    BRADADEX.RemotePlayerData[] mOtherParticipantsGS;

    void Start()
    {
        // The load finishes later through OnSettingLoadEvent, so arena lookups before that
        // callback find no settings.
        SelneRa.ResourceManager.Load("onevsonedata/OneVsOne", new System.Action<SelneRa.ResourceEvent, string, object, object>(OnSettingLoadEvent), SelneRa.ResourceManager.ResourceType.Object, null, true, false);
        mInstance = this;
        // Both events are static, so these handlers stay attached to this instance for as long as
        // it lives; going offline before the match routes to the GS wait-over handler.
        PWFMatchManager.OnSyncMatchEnds += OnSyncChallengeMatchEnds;
        UiOneVsOnePreMatch.OnChallengeOffline += OnChallengeWaitOverGS;
    }

    public SelneRa.CGPlayerInfo pOtherParticipantInfo
    {
        get
        {
            // Gives the first participant as the opponent, or null when there are none.
            if (mOtherParticipants != null && mOtherParticipants.Length > 0)
            {
                return mOtherParticipants[0];
            }
            return null;
        }
    }

    #region Property

    public static PWFModeManager pInstance
    {
        get
        {
            return mInstance;
        }
    }

    public PWFMatchManager pMatchManager
    {
        get
        {
            return mMatchManager;
        }
    }

    public CGMatchArenaSettings pArenaInfo
    {
        get
        {
            return mSelectedSettings;
        }
    }

    public RemotePlayerData pOtherParticipantInfoGS
    {
        get
        {
            // Falls back to a new, empty RemotePlayerData rather than null, so callers can read
            // fields without a null check.
            if(mOtherParticipantsGS != null && mOtherParticipantsGS.Length > 0)
            {
                return mOtherParticipantsGS[0];
            }
            return new RemotePlayerData();
        }
    }

    #endregion


    /// <summary>
    /// Hosts a private tournament: it makes the match manager on first use, copies the arena into
    /// mArenaSelected, turns participants into buddy codes and picks the sync or async handlers.
    /// Both the host and the accept flows go through here.
    /// </summary>
    public void CreatePrivateTournament(CGMatchArenaSettings.CGMatchAreana arena, string privateTournamentName, SelneRa.CGPlayerInfo[] otherParticipants)
    {
        FriendManager.pCanShowNotification = false;

        //Instantiate only once with first match
        if (mMatchManager == null)
        {
            // The manager is made once and reused by later matches; JoinPrivateTournament and
            // CreatePrivateTournamentGS share the same instance.
            mMatchManager = new GameObject("PWFMatchManager").AddComponent<PWFMatchManager>();
            mMatchManager.Init();
        }

        //Data needed for locally initiated challenge
        mArenaSelected = arena.Clone() as CGMatchArenaSettings.CGMatchAreana;

        // The manager always gets an array: empty when there are no participants, otherwise one
        // buddy code per participant in the same order.
        string[] paramters = null;

        if (otherParticipants == null)
        {
            paramters = new string[0];
        }
        else
        {
            paramters = new string[otherParticipants.Length];
            for (int i = 0; i < otherParticipants.Length; i++)
            {
                paramters[i] = otherParticipants[i]._BuddyCode;
            }
        }

        // For example, _PlayersPerMatch 2 gives a live sync match, and 1 gives an async challenge
        // played alone.
        mIsPlayingSyncMatch = arena._PlayersPerMatch > 1;

        mMatchManager.CreatePrivateTournament(mArenaSelected, privateTournamentName, paramters, mIsPlayingSyncMatch);

        mOtherParticipants = otherParticipants;

        // A sync match cleans up when the post-match back button is pressed; an async match waits
        // for the manager's async-end event, which then unsubscribes itself.
        if (mIsPlayingSyncMatch)
        {
            UiOneVsOnePostMatch.OnBackButtonClickedCallback += OnBackClicked;
        }
        else
        {
            mMatchManager.OnAsyncMatchEnds += OnAsyncChallengeMatchEnds;

            // Only a stored value of 1 is moved on to 2; a missing key (read as -1) or any other
            // value is left as it is.
            if (UserData.GetInt("PlayedFTUEHostChallenge", -1) == 1)
            {
                UserData.AddData("PlayedFTUEHostChallenge", 2);
                UserData.Save();
            }
        }
    }

    /// <summary>
    /// Joins a named private tournament as a guest in a sync match, so only the back-button handler
    /// is attached.
    /// </summary>
    public void JoinPrivateTournament(string privateTournamentName, CGMatchArenaSettings.CGMatchAreana arena)
    {
        FriendManager.pCanShowNotification = false;

        //Instantiate only once with first match
        if (mMatchManager == null)
        {
            mMatchManager = new GameObject("PWFMatchManager").AddComponent<PWFMatchManager>();
            mMatchManager.Init();
        }

        mMatchManager.JoinPrivateTournament(privateTournamentName, arena);

        UiOneVsOnePostMatch.OnBackButtonClickedCallback += OnBackClicked;
    }

    /// <summary>
    /// Relies on mArenaSelected having been set by FindSelectedArena when CheckForOnlineChallenge
    /// built the notification for this room.
    /// </summary>
    public void JoinRoom(RoomInfo roomInfo)
    {
        UiFriendChallengeNotification.pAcceptedChallenge = false;
        BullyFSM.pInstance.ChangeState("ChallengeFriends");
        JoinPrivateTournament(roomInfo.Name, mArenaSelected);
    }

    /// <summary>
    /// Turns a sync wait into an async challenge. It closes the Photon room so no one can join,
    /// sets the arena to one player with no pre-match time, and shows the opponent as waiting with
    /// a score of 0. It then swaps the back-button handler for the async-end handler. It needs a
    /// current room and a non-empty mOtherParticipants.
    /// </summary>
    void OnChallengeWaitOver()
    {
        PhotonNetwork.room.IsOpen = false;

        mArenaSelected._PlayersPerMatch = 1;
        mArenaSelected._PlayersCount = 1;
        mArenaSelected._PreMatchDuration = 0;

        mIsPlayingSyncMatch = false;
        UiHudOneVsOne.mChallengerInfo = new UiHudOneVsOne.ChallengerInfo()
        {
            _Name = mOtherParticipants[0]._Name,
            _UUID = mOtherParticipants[0]._UUID,
            _Country = mOtherParticipants[0]._Country,
            _ScoreToBeat = 0,
            _ChallengeState = CGChallengeData.ChallengeState.Waiting
        };

        mIsInitiatedAsyncMatch = true;

        mMatchManager.OnAsyncMatchEnds += OnAsyncChallengeMatchEnds;

        UiOneVsOnePostMatch.OnBackButtonClickedCallback -= OnBackClicked;
    }

    /// <summary>
    /// On ERROR nothing is stored, so mSelectedSettings stays null.
    /// </summary>
    void OnSettingLoadEvent(SelneRa.ResourceEvent inEvent, string inPath, object inObject, object inUserdata)
    {
        if (inEvent == SelneRa.ResourceEvent.COMPLETE)
        {
            mSelectedSettings = inObject as CGMatchArenaSettings;
        }
        else if (inEvent == SelneRa.ResourceEvent.ERROR)
        {
        }
    }

    #region Host And Join Challenge

    /// <summary>
    /// Runs only while no match is in progress. Room names are split on ';': field 0 is the
    /// sender's buddy code or UUID, and field 2 is the creation time in Photon time. The loading
    /// count goes down exactly once per run, either when a notification is queued or at the end.
    /// </summary>
    public void CheckForOnlineChallenge()
    {
        if (!MatchLogic.pIsMatchOngoing)
        {
            bool hasNotification = false;

            RoomInfo[] roomlist = PhotonNetwork.GetRoomList();

            for (int i = 0; i < roomlist.Length; i++)
            {
                // Contains is a substring match, so the local buddy code can appear anywhere in
                // the room name.
                if (roomlist[i].IsOpen &&
                   roomlist[i].Name.Contains(UserData.pInstance.BuddyCode))
                {
                    string[] roomName = roomlist[i].Name.Split(';');

                    double createTime = PhotonNetwork.time;

                    double.TryParse(roomName[2], out createTime);

                    // Skips stale rooms. For example, with PhotonNetwork.time 1000 and a creation
                    // time of 960, the age is 40, which is over the default 30, so the room is
                    // ignored.
                    if ((PhotonNetwork.time - createTime) > GameDataConfig.GetFloat("PrivateMatchWaitDuration", 30))
                    {
                        continue;
                    }

                    // The loop breaks after the first matching room that has not been notified, so
                    // each run makes at most one notification. If the sender is unknown or
                    // blocked, the room is not recorded and is checked again on the next update.
                    if (!mNotifiedRoomIds.Contains(roomlist[i].Name))
                    {
                        //Getting player from friend list via buddycode/facebookId fetched from room name 
                        string[] name = roomlist[i].Name.Split(';');

                        // The sender is looked up first by buddy code, then by UUID, since field 0
                        // may hold either.
                        SelneRa.CGPlayerInfo player = SelneRa.FriendManager.GetFriendByBuddyCode(name[0]);
                        if (player == null)
                        {
                            player = SelneRa.FriendManager.GetFriendByUUID(name[0]);
                        }

                        if (player != null && !player.pIsBlocked)
                        {
                            string prefStage = string.Empty;

                            // The PRN custom property carries the stage name. If it is missing,
                            // the empty name matches no arena and mArenaSelected stays as it was.
                            if (roomlist[i].CustomProperties.ContainsKey("PRN"))
                            {
                                prefStage = roomlist[i].CustomProperties["PRN"] as string;
                            }

                            FindSelectedArena(prefStage);

                            //Show notification that some one has challenged
                            SelneRa.Notification notification = new SelneRa.Notification();
                            notification._Type = SelneRa.NotificationType.ONLINE_CHALLENGE;
                            notification._RoomToJoin = roomlist[i];
                            notification._Players = new System.Collections.Generic.List<SelneRa.CGPlayerInfo>() { player };
                            notification._Arena = mArenaSelected;
                            // The notification carries the room and arena that JoinRoom uses when
                            // the challenge is accepted.
                            notification._Priority = 100;

                            mNotifiedRoomIds.Add(roomlist[i].Name);

                            SelneRa.CGNotificationManager.Instance.AddToNotificationQueue(notification);
                            SelneRa.CGNotificationManager.Instance.pLoadingCount--;
                            hasNotification = true;
                        }
                        break;
                    }
                }
            }

            if (!hasNotification)
            {
                SelneRa.CGNotificationManager.Instance.pLoadingCount--;
            }
        }
    }

    /// <summary>
    /// Photon callback: every room-list refresh re-checks for incoming challenges.
    /// </summary>
    public override void OnReceivedRoomListUpdate()
    {
        base.OnReceivedRoomListUpdate();
        CheckForOnlineChallenge();
    }

    /// <summary>
    /// Exact, case-sensitive name match; the first hit is cloned into mArenaSelected. With no
    /// match, the previous value is kept.
    /// </summary>
    void FindSelectedArena(string stageName)
    {
        for (int i = 0; i < mSelectedSettings._Arena.Length; i++)
        {
            if (mSelectedSettings._Arena[i]._Name == stageName)
            {
                mArenaSelected = mSelectedSettings._Arena[i].Clone() as CGMatchArenaSettings.CGMatchAreana;
                break;
            }
        }
    }

    /// <summary>
    /// Same lookup as FindSelectedArena, but it returns the clone, or null when no arena has that
    /// name, and leaves shared state alone.
    /// </summary>
    public CGMatchArenaSettings.CGMatchAreana GetArenaByName(string stageName)
    {
        for (int i = 0; i < mSelectedSettings._Arena.Length; i++)
        {
            if (mSelectedSettings._Arena[i]._Name == stageName)
            {
                return mSelectedSettings._Arena[i].Clone() as CGMatchArenaSettings.CGMatchAreana;
            }
        }

        return null;
    }

    /// <summary>
    /// The host path sends a new challenge through the GS sender, which reads
    /// mOtherParticipantsGS[0]. The accepting path goes on to the post-match cutscene. The handler
    /// then unsubscribes, so each subscription handles a single match end.
    /// </summary>
    void OnAsyncChallengeMatchEnds(KOTournamentStageMatch match)
    {
        UiPlayWithFriends.pShowInterstitials = true;

        if (mIsInitiatedAsyncMatch)
        {
            SendChallengeDataGS(match);
        }
        else
        {
            OnCompletingChallengedMatch(match);
        }

        mMatchManager.OnAsyncMatchEnds -= OnAsyncChallengeMatchEnds;
    }

    //This for make data for all player local and remote as they are the on the same time
    void OnSyncChallengeMatchEnds(KOTournamentStageMatch match, List<KOTournamentPlayer> players)
    {
        UiPlayWithFriends.pShowInterstitials = true;

        // Only the first sync match end that has a winner fills mChallengeData, and it records
        // just the stage.
        if (match.GetWinner() != null && mChallengeData == null)
        {
            CGChallengeData data = new CGChallengeData();

            data.MatchData = new MultiplayerMatchData();
            data.MatchData._Stage = match.GetStage();
            mChallengeData = data;
        }
    }

    /// <summary>
    /// Shared completion callback for both a newly sent challenge and a completed accepted one. On
    /// ERROR it only hides the loading cursor, and no popup or panel is shown.
    /// </summary>
    void OnChallengeSent(SelneRa.WebServiceEvent inEvent, string inData, object inUserData)
    {
        if (inEvent == SelneRa.WebServiceEvent.COMPLETE)
        {
            if (mIsInitiatedAsyncMatch)//Dont take reference from actual data as it may have loaded 1st time after console launch.
            {
                UiLoadingCursor.Show(false);

                // inUserData is formatted into the localized sent message.
                Singleton<GuiManager>.Instance.Popup.ShowPanel(string.Format(Localization.Get("challeng_sent_descr"), (string)inUserData),
                        Localization.Get("continue"),
                        OnContinueClicked, string.Empty, null, false, false, true, null, false, Localization.Get("challenge_sent_title"));

                CGGooglePlayAchievementManager.Instance.IncrementAchievement(4, 1);
            }
            else
            {
                // On the accepting side, success loads the challenge result panel, which
                // OnChallengeResultUiLoaded fills from mChallengeData.
                SelneRa.ResourceManager.Load("playwithfriendsgroup/Panel-ChallengeResult", OnChallengeResultUiLoaded, SelneRa.ResourceManager.ResourceType.Object);
            }
        }
        else if (inEvent == SelneRa.WebServiceEvent.ERROR)
        {
            UiLoadingCursor.Show(false);
        }
    }

    /*Host Challenge*/
    public void OnInitiatingAsyncChallenge(CGMatchArenaSettings.CGMatchAreana arenaSelected, SelneRa.CGPlayerInfo[] challengeParticipants)
    {
        // The flag is set before CreatePrivateTournament, because the async-end handler checks it
        // to send a new challenge. It needs at least one participant.
        mIsInitiatedAsyncMatch = true;

        //Data needed for locally initiated challenge
        CGMatchArenaSettings.CGMatchAreana actualArena = new CGMatchArenaSettings.CGMatchAreana();

        // Working on a clone leaves the caller's arena unchanged while the player counts are
        // forced to 1.
        actualArena = arenaSelected.Clone() as CGMatchArenaSettings.CGMatchAreana;

        // With one player per match, CreatePrivateTournament takes the async branch (1 > 1 is
        // false) and subscribes the async-end handler.
        actualArena._PlayersCount = 1;
        actualArena._PlayersPerMatch = 1;
        actualArena._PreMatchDuration = 0;

        UiHudOneVsOne.mChallengerInfo = new UiHudOneVsOne.ChallengerInfo()
        {
            _Name = challengeParticipants[0]._Name,
            _Country = challengeParticipants[0]._Country,
            _UUID = challengeParticipants[0]._UUID,
            _ScoreToBeat = 0,
            _ChallengeState = CGChallengeData.ChallengeState.Waiting
        };

        // The player ID plus a new GUID gives each hosted challenge its own tournament name.
        CreatePrivateTournament(actualArena, UserData.GetPlayerID() + System.Guid.NewGuid().ToString(), challengeParticipants);
    }

    /*Join Challenge*/
    public void OnAcceptingAsyncChallenge(CGChallengeData challengeData)
    {
        // Accept path: it sets up a solo match against the stored challenger score and marks this
        // side as not the host.
        SelneRa.FriendManager.pCanShowNotification = false;

        KOTournamentManager.CurrentGameType = GameType.WithFriends;

        mIsInitiatedAsyncMatch = false;

        mChallengeData = challengeData.Clone();

        // The stage enum name is upper-cased to match an arena _Name; for example, a stage named
        // Park looks up "PARK". If no arena matches, the previous mArenaSelected is used.
        FindSelectedArena(((Stage)mChallengeData.MatchData._Stage).ToString().ToUpper());

        CGMatchArenaSettings.CGMatchAreana actualArena = new CGMatchArenaSettings.CGMatchAreana();
        actualArena = mArenaSelected.Clone() as CGMatchArenaSettings.CGMatchAreana;

        actualArena._PlayersCount = 1;
        actualArena._PlayersPerMatch = 1;
        actualArena._PreMatchDuration = 0;

        UiHudOneVsOne.ChallengerInfo info = new UiHudOneVsOne.ChallengerInfo();
        info._Name = challengeData.ChallengerName;
        info._UUID = challengeData.ChallengeOwnerUUID;
        // The country is filled in only when the challenger is in the friend list.
        SelneRa.CGPlayerInfo player = SelneRa.FriendManager.GetFriendByUUID(challengeData.ChallengeOwnerUUID);
        if (player != null)
        {
            info._Country = player._Country;
        }
        // The challenger's score becomes the HUD target, truncated to an int.
        info._ScoreToBeat = (int)challengeData.ChallengerScore;
        info._ChallengeState = CGChallengeData.ChallengeState.Accepted;

        UiHudOneVsOne.mChallengerInfo = info;

        // Passing null participants gives an empty buddy-code list and the async path.
        // CreatePrivateTournament must run first, because it makes mMatchManager on first use
        // before SetChallengedMatchData is called.
        CreatePrivateTournament(actualArena, UserData.GetPlayerID() + System.Guid.NewGuid().ToString(), null);
        mMatchManager.SetChallengedMatchData(challengeData);
    }

    /// <summary>
    /// Builds the challenge from the local player's score and the first participant, sends it, and
    /// adds it to the local history at once, without waiting for the server reply. The loading
    /// cursor stays shown until OnChallengeSent hides it.
    /// </summary>
    void SendChallengeData(KOTournamentStageMatch match)
    {
        KOTournamentPlayer player = PlayerManager.GetLocalPlayer<KOTournamentPlayer>();
        CGChallengeData challengeData = new CGChallengeData();
        challengeData.ChallengeID = System.Guid.NewGuid().ToString();
        challengeData.ChallengeOwnerUUID = UserData.GetPlayerID();
        challengeData.ChallengeOwnerCountry = UserData.GetCountryGS();
        challengeData.Challenger = UserData.GetPlayerID();
        challengeData.ChallengerName = UserData.GetName();
        challengeData.OpponentName = mOtherParticipants[0].Name;
        challengeData.Receivers = new string[1] { mOtherParticipants[0]._UUID };
        challengeData.ChallengerScore = player.Score;
        // With the default values, ExpiryTime is 1440 + 5 = 1445, while ChallengeExpiryTime below
        // is now plus 1440 minutes, without the buffer.
        challengeData.ExpiryTime = GameDataConfig.GetInt("ChallengeExpiryTime", 1440) + GameDataConfig.GetInt("ChallengeExpiryBuffer", 5);
        challengeData.MatchData = match.GetGeneratedMatchData();
        challengeData.BetAmount = mArenaSelected._BetAmount;
        challengeData.RewardAmount = mArenaSelected._WinnerAmount;
        challengeData.BetMedalAmount = MedalSystemManager.GetAmountOnLoseForMode(KOTournamentManager.CurrentGameType, KOTournamentManager.CurrentTier);
        challengeData.RewardMedalAmount = MedalSystemManager.GetAmountOnWinForMode(KOTournamentManager.CurrentGameType, KOTournamentManager.CurrentTier);
        challengeData.ChallengeExpiryTime = ServerTime.pCurrentTime.AddMinutes(GameDataConfig.GetInt("ChallengeExpiryTime", 1440));

        // The buzz expiry uses the first BuzzResetTimer entry in minutes; when the config is
        // missing or empty, it falls back to 2880 minutes.
        var buzzConfig = GameDataConfig.GetIntArray("BuzzResetTimer", new int[0]);
        if (buzzConfig != null && buzzConfig.Length > 0)
            challengeData.BuzzExpireTime = ServerTime.pCurrentTime.AddMinutes(buzzConfig[0]);
        else
            challengeData.BuzzExpireTime = ServerTime.pCurrentTime.AddMinutes(2880);

        WSChallengeSystem.SendChallenge(OnChallengeSent, challengeData.ToJson(), player.Score.ToString());
        SaveToSentChallenges(challengeData);
        UiLoadingCursor.Show(true);
    }

    /// <summary>
    /// Medals can be deducted only when the challenger is a friend and both sides hold at least the
    /// configured minimum (default 4). For example, a friend with 5 and a local player with 3 gives
    /// false.
    /// </summary>
    public static bool CanDeductMedalsAgainstParticipant(string challengerId)
    {
        int minimumMedalsRequired = SelneRa.GameDataConfig.GetInt("MedalsToDedudctInVsFriendsMode", 4);
        bool canDecuctMedals = false;

        // if the challenger exists in the friend list
        SelneRa.CGPlayerInfo challenger = SelneRa.FriendManager.GetFriendByUUID(challengerId);
        if (challenger != null && challenger._CurrentMedals >= minimumMedalsRequired)
        {
            // if current player has minimum medals required
            if (UserData.pInstance.CurrentMedals >= minimumMedalsRequired)
                canDecuctMedals = true;
            else
                canDecuctMedals = false;
        }
        else
        {
            canDecuctMedals = false;
        }

        return canDecuctMedals;
    }

    /// <summary>
    /// The match argument is not used; the cutscene reads the current match itself.
    /// </summary>
    void OnCompletingChallengedMatch(KOTournamentStageMatch match)
    {
        StartCoroutine(ShowPostMatchCutScene());
    }

    /// <summary>
    /// Waits 2 seconds, then decides the outcome from the local player (index 0) against the
    /// challenger's score. For example, 3 against 3 makes the local player the winner with tied set
    /// to true and shows "matchDraw"; 2 against 3 gives winner null and "you_lose". The
    /// movie-finished handler is attached only after the movie starts.
    /// </summary>
    IEnumerator ShowPostMatchCutScene()
    {
        //waiting for some time for network message to be transferred
        yield return new WaitForSeconds(2f);

        GuiSingleton<UiHudOneVsOne>.Instance.Hide(true);

        List<KOTournamentPlayer> playersInMatch = SelneRa.Gameplay.CGMatch.pCurrentMatch.GetPlayersInMatch<KOTournamentPlayer>();
        KOTournamentPlayer winner = (playersInMatch[0].Score >= mChallengeData.ChallengerScore) ? playersInMatch[0] : null;
        bool tied = false;

        //Check if you are the winner, although this is 1V1
        //Local player will be first player in the playersInMatch list. We are checking if he is winner
        if (playersInMatch.Count == 1 && winner != null)
        {
            tied = winner.IsLocal && winner.Score == mChallengeData.ChallengerScore;
        }

        SelneRa.SoccerHeroes.Cutscene.CutsceneManager.StartMovie("cutscenes/PfCutScenePostMatch", gameObject, StageManager.currentStage,
            SelneRa.SoccerHeroes.Gameplay.Avatar.AvatarManager.pCurrentPlayer, null, winner, tied);

        if (playersInMatch[0].Score > mChallengeData.ChallengerScore)
        {
            HeaderTextManager.ShowText("MatchResults", Localization.Get("youWin"));
        }
        else if (playersInMatch[0].Score < mChallengeData.ChallengerScore)
        {
            HeaderTextManager.ShowText("MatchResults", Localization.Get("you_lose"));
        }
        else
        {
            HeaderTextManager.ShowText("MatchResults", Localization.Get("matchDraw"));
        }

        CutsceneManager.OnMovieFinished += OnPostMatchCutSceneEnd;
    }

    /// <summary>
    /// Unsubscribes itself, then stores a completed copy of the challenge with the local score as
    /// OpponentScore. If the challenge owner is not the host user, the copy is sent to the server;
    /// otherwise OnChallengeSent is called directly with COMPLETE. On this path
    /// mIsInitiatedAsyncMatch is false, so the result panel loads either way.
    /// </summary>
    void OnPostMatchCutSceneEnd()
    {
        _Matchlogic.scenarioLogic.RemovePlayerPlatform(true);
        CutsceneManager.OnMovieFinished -= OnPostMatchCutSceneEnd;

        CGChallengeData challenge = mChallengeData.Clone();
        List<KOTournamentPlayer> playersInMatch = SelneRa.Gameplay.CGMatch.pCurrentMatch.GetPlayersInMatch<KOTournamentPlayer>();
        challenge.OpponentScore = playersInMatch[0].Score;
        challenge.State = CGChallengeData.ChallengeState.Completed;

        mChallengeData = challenge;

        if (mChallengeData.ChallengeOwnerUUID != HostSystem.GetHostUserID())
        {
            UiLoadingCursor.Show(true);
            WSChallengeSystem.SendChallenge(OnChallengeSent, challenge.ToJson());
        }
        else
        {
            OnChallengeSent(SelneRa.WebServiceEvent.COMPLETE, null, null);
        }

        HeaderTextManager.HideUi();
    }

    /// <summary>
    /// Continue button on the sent-challenge popup; it hands control back to the match manager and
    /// clears the player platform.
    /// </summary>
    void OnContinueClicked()
    {
        mMatchManager.OnContinueClicked();
        _Matchlogic.scenarioLogic.RemovePlayerPlatform(true);
    }

    /// <summary>
    /// Creates the result panel under the GUI root and fills it with the completed challenge;
    /// closing it calls OnClosingResults. The cursor is hidden on both success and error.
    /// </summary>
    void OnChallengeResultUiLoaded(SelneRa.ResourceEvent inEvent, string inURL, object inObject, object inUserData)
    {
        if (inEvent == SelneRa.ResourceEvent.COMPLETE)
        {
            UiChallengeResult challengeResult = Utilities.Instantiate<UiChallengeResult>(inObject, "UiChallengeResult", Singleton<GuiManager>.Instance._Root.transform);

            challengeResult.InitUI(mChallengeData, OnClosingResults);

            UiLoadingCursor.Show(false);
        }
        else if (inEvent == SelneRa.ResourceEvent.ERROR)
        {
            UiLoadingCursor.Show(false);
        }
    }

    void OnClosingResults()
    {
        mMatchManager.OnContinueClicked();
    }
    #endregion

    #region Challenges History
    /// <summary>
    /// Appends to the stored history, starting a new list when nothing is saved yet.
    /// </summary>
    void SaveToSentChallenges(CGChallengeData challengeData)
    {
        List<CGChallengeData> history = GetSavedChallenges();

        if (history == null)
            history = new List<CGChallengeData>();

        history.Add(challengeData);
        SaveToSentChallenges(history);
    }

    /// <summary>
    /// A null or empty list deletes the key instead of writing an empty array, so
    /// GetSavedChallenges then returns null.
    /// </summary>
    public static void SaveToSentChallenges(List<CGChallengeData> history)
    {
        if (history != null && history.Count != 0)
        {
            PlayerPrefs.SetString("SentChallenges", history.ToJson());
            PlayerPrefs.Save();
        }
        else
        {
            PlayerPrefs.DeleteKey("SentChallenges");
        }
    }

    /// <summary>
    /// Returns null, not an empty list, when no history is stored.
    /// </summary>
    public static List<CGChallengeData> GetSavedChallenges()
    {
        List<CGChallengeData> history = null;

        if (PlayerPrefs.HasKey("SentChallenges"))
        {
            history = new List<CGChallengeData>(PlayerPrefs.GetString("SentChallenges").FromJson<CGChallengeData[]>());
        }

        return history;
    }
    #endregion

    /// <summary>
    /// Detaches itself before de-initializing, so the match manager is torn down only once per
    /// subscription; it does nothing if the singleton or its manager is missing.
    /// </summary>
    void OnBackClicked()
    {
        UiOneVsOnePostMatch.OnBackButtonClickedCallback -= OnBackClicked;
        if (pInstance != null && pInstance.pMatchManager != null)
        {
            pInstance.pMatchManager.DeInit();
        }
    }

    public enum MatchStartUI
    {
        PlayWithFriends,
        Inbox
    }

    #region GAME_SPARKS

    /// <summary>
    /// Same flow as CreatePrivateTournament for RemotePlayerData participants. It uses their
    /// buddyCode and stores them in mOtherParticipantsGS, leaving mOtherParticipants untouched.
    /// </summary>
    public void CreatePrivateTournamentGS(CGMatchArenaSettings.CGMatchAreana arena, string privateTournamentName, RemotePlayerData[] otherParticipants)
    {
        FriendManager.pCanShowNotification = false;

        //Instantiate only once with first match
        if (mMatchManager == null)
        {
            mMatchManager = new GameObject("PWFMatchManager").AddComponent<PWFMatchManager>();
            mMatchManager.Init();
        }

        //Data needed for locally initiated challenge
        mArenaSelected = arena.Clone() as CGMatchArenaSettings.CGMatchAreana;

        string[] paramters = null;

        if (otherParticipants == null)
        {
            paramters = new string[0];
        }
        else
        {
            paramters = new string[otherParticipants.Length];
            for (int i = 0; i < otherParticipants.Length; i++)
            {
                paramters[i] = otherParticipants[i].buddyCode;
            }
        }

        mIsPlayingSyncMatch = arena._PlayersPerMatch > 1;

        mMatchManager.CreatePrivateTournament(mArenaSelected, privateTournamentName, paramters, mIsPlayingSyncMatch);

        mOtherParticipantsGS = otherParticipants;

        if (mIsPlayingSyncMatch)
        {
            UiOneVsOnePostMatch.OnBackButtonClickedCallback += OnBackClicked;
        }
        else
        {
            mMatchManager.OnAsyncMatchEnds += OnAsyncChallengeMatchEnds;

            if (UserData.GetInt("PlayedFTUEHostChallenge", -1) == 1)
            {
                UserData.AddData("PlayedFTUEHostChallenge", 2);
                UserData.Save();
            }
        }
    }

    /// <summary>
    /// GS version of OnChallengeWaitOver, called when UiOneVsOnePreMatch raises OnChallengeOffline.
    /// It turns the live wait into an async challenge using mOtherParticipantsGS[0], which must
    /// exist.
    /// </summary>
    void OnChallengeWaitOverGS()
    {
        PhotonNetwork.room.IsOpen = false;

        mArenaSelected._PlayersPerMatch = 1;
        mArenaSelected._PlayersCount = 1;
        mArenaSelected._PreMatchDuration = 0;

        mIsPlayingSyncMatch = false;
        UiHudOneVsOne.mChallengerInfo = new UiHudOneVsOne.ChallengerInfo()
        {
            _Name = mOtherParticipantsGS[0].displayName,
            _UUID = mOtherParticipantsGS[0].playerId,
            _Country = mOtherParticipantsGS[0].countryCode,
            _ScoreToBeat = 0,
            _ChallengeState = CGChallengeData.ChallengeState.Waiting
        };

        mIsInitiatedAsyncMatch = true;

        mMatchManager.OnAsyncMatchEnds += OnAsyncChallengeMatchEnds;

        UiOneVsOnePostMatch.OnBackButtonClickedCallback -= OnBackClicked;
    }

    /// <summary>
    /// Reached from OnAsyncChallengeMatchEnds on the host path. It fills the same fields as
    /// SendChallengeData, but takes IDs and names from the GS user data and
    /// mOtherParticipantsGS[0], with the same expiry and buzz rules.
    /// </summary>
    void SendChallengeDataGS(KOTournamentStageMatch match)
    {
        KOTournamentPlayer player = PlayerManager.GetLocalPlayer<KOTournamentPlayer>();
        CGChallengeData challengeData = new CGChallengeData();
        challengeData.ChallengeID = System.Guid.NewGuid().ToString();
        challengeData.ChallengeOwnerUUID = UserData.GetPlayerIDGS();
        challengeData.ChallengeOwnerCountry = UserData.GetCountryGS();
        challengeData.Challenger = UserData.GetPlayerIDGS();
        challengeData.ChallengerName = UserData.GetNameGS();
        challengeData.OpponentName = mOtherParticipantsGS[0].displayName;
        challengeData.Receivers = new string[1] { mOtherParticipantsGS[0].playerId };
        challengeData.ChallengerScore = player.Score;
        challengeData.ExpiryTime = GameDataConfig.GetInt("ChallengeExpiryTime", 1440) + GameDataConfig.GetInt("ChallengeExpiryBuffer", 5);
        challengeData.MatchData = match.GetGeneratedMatchData();
        challengeData.BetAmount = mArenaSelected._BetAmount;
        challengeData.RewardAmount = mArenaSelected._WinnerAmount;
        challengeData.BetMedalAmount = MedalSystemManager.GetAmountOnLoseForMode(KOTournamentManager.CurrentGameType, KOTournamentManager.CurrentTier);
        challengeData.RewardMedalAmount = MedalSystemManager.GetAmountOnWinForMode(KOTournamentManager.CurrentGameType, KOTournamentManager.CurrentTier);
        challengeData.ChallengeExpiryTime = ServerTime.pCurrentTime.AddMinutes(GameDataConfig.GetInt("ChallengeExpiryTime", 1440));

        var buzzConfig = GameDataConfig.GetIntArray("BuzzResetTimer", new int[0]);
        if (buzzConfig != null && buzzConfig.Length > 0)
            challengeData.BuzzExpireTime = ServerTime.pCurrentTime.AddMinutes(buzzConfig[0]);
        else
            challengeData.BuzzExpireTime = ServerTime.pCurrentTime.AddMinutes(2880);

        WSChallengeSystem.SendChallenge(OnChallengeSent, challengeData.ToJson(), player.Score.ToString());
        SaveToSentChallenges(challengeData);
        UiLoadingCursor.Show(true);
    }

    /*Host Challenge*/
    public void OnInitiatingAsyncChallengeGS(CGMatchArenaSettings.CGMatchAreana arenaSelected, RemotePlayerData[] challengeParticipants)
    {
        // Same preparation as OnInitiatingAsyncChallenge for RemotePlayerData participants;
        // forcing one player per match makes CreatePrivateTournamentGS take its async branch.
        mIsInitiatedAsyncMatch = true;

        //Data needed for locally initiated challenge
        CGMatchArenaSettings.CGMatchAreana actualArena = new CGMatchArenaSettings.CGMatchAreana();

        actualArena = arenaSelected.Clone() as CGMatchArenaSettings.CGMatchAreana;

        actualArena._PlayersCount = 1;
        actualArena._PlayersPerMatch = 1;
        actualArena._PreMatchDuration = 0;

        UiHudOneVsOne.mChallengerInfo = new UiHudOneVsOne.ChallengerInfo()
        {
            _Name = challengeParticipants[0].displayName,
            _Country = challengeParticipants[0].countryCode,
            _UUID = challengeParticipants[0].playerId,
            _ScoreToBeat = 0,
            _ChallengeState = CGChallengeData.ChallengeState.Waiting
        };

        CreatePrivateTournamentGS(actualArena, UserData.GetPlayerID() + System.Guid.NewGuid().ToString(), challengeParticipants);
    }

    #endregion
}
