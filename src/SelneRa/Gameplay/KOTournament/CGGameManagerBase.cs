using ExitGames.Client.Photon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SelneRa.Gameplay.KOTournament
{
    /// <summary>
    /// Base for all games managers
    /// Handles
    /// Create & join match
    /// Init match player count
    /// Init stages
    /// </summary>
    public class CGGameManagerBase : Photon.PunBehaviour
    {
        public const string TournamentStart = "TST";
        public const string RematchRequestKey = "RRQ";

        const string GDATACFG_KEY_PVT_PLAYER_TTL = "PvtPlayerTtlmsec"; // Time to live for private tournament players if they are inactive.

        #region Global

        protected List<CGKOTournamentStageMatch> mTournamentMatches = new List<CGKOTournamentStageMatch>();
        protected CGMatchArenaSettings.CGMatchAreana mArena;
        string mPrivateTournamentName = string.Empty;
        bool mHasTournamentStarted;

        public bool pIsPrivateTournament
        {
            get
            {
                return string.IsNullOrEmpty (mPrivateTournamentName) == false;
            }
        }

        public virtual void Init (params object[] inObject)
        {
            PlayerManager.OnPlayerInstantiatedInNetwork += OnPlayersAddingToRoom;
            PlayerManager.OnPlayerDisconnectingPermanently += OnPlayerDisconnectedPermanently;
            EmojiData.Init ();
        }

        public virtual void DeInit ()
        {
            PlayerManager.OnPlayerInstantiatedInNetwork -= OnPlayersAddingToRoom;
            PlayerManager.OnPlayerDisconnectingPermanently -= OnPlayerDisconnectedPermanently;

            SelneRa.Networking.CGMultiplayerManager.OnNetworkEventCall -= OnNetworkEvenCallback;

            ResetMatches ();

            if (PhotonNetwork.otherPlayers != null)
            {
                if (PhotonNetwork.otherPlayers.Length == 0)
                {
                    SelneRa.Networking.CGMultiplayerManager.CloseRoom ();
                }
                else
                {
                    SelneRa.Networking.CGMultiplayerManager.LeaveRoom ();
                }
            }

            if (this != null)
            {
                // Destroy Game prefab
                Destroy (gameObject);
            }
            if (EmojiData.pInstance != null)
            {
                EmojiData.pInstance.DeInit ();
            }
        }

        public virtual void JoinTournament (CGMatchArenaSettings.CGMatchAreana settings)
        {
            mArena = settings;

            if (SelneRa.Networking.CGMultiplayerManager.pIsConnected && SelneRa.Networking.CGMultiplayerManager.pIsInRoom)
            {
                if (PhotonNetwork.otherPlayers.Length == 0)
                {
                    SelneRa.Networking.CGMultiplayerManager.CloseRoom ();
                }
                else
                {
                    SelneRa.Networking.CGMultiplayerManager.LeaveRoom ();
                }
            }

            PlayerManager.Reset ();
            if (mJoinTournamentRoutine != null)
            {
                StopCoroutine (mJoinTournamentRoutine);
            }
            mJoinTournamentRoutine = StartCoroutine (JoinTournament ());
        }

        public virtual void CreatePrivateTournament (CGMatchArenaSettings.CGMatchAreana arena, string privateTournamentName, string[] expectedUserIds, bool online = true)
        {
            mPrivateTournamentName = privateTournamentName;
            mExpectedUserIds = expectedUserIds;
            mArena = arena;
            StartCoroutine (CreateTournament (online));
        }

        public virtual void JoinPrivateTournament (string privateTournamentName, CGMatchArenaSettings.CGMatchAreana arena)
        {
            mPrivateTournamentName = privateTournamentName;
            mArena = arena;
            StartCoroutine (JoinTournament ());
        }

        /// <summary>
        /// Called only by host for creation of tournament structure
        /// </summary>
        public virtual void OnJoiningTournament ()
        {
            Log ("On joining tournament");
            if (SelneRa.Networking.CGMultiplayerManager.pIsMaster)
            {
                CreateTournamentStageMatches ();
            }

            StartCoroutine ("WaitAndStartTournament", mArena._PreMatchDuration);

            RefreshBotJoinTimer ();
        }

        public override void OnJoinedRoom ()
        {
            if (mIsJoiningRoomFirstTime)
            {
                if (pIsPrivateTournament == false)
                {
                    // Check if any player has left the room before we got it.
                    foreach (PhotonPlayer player in PhotonNetwork.otherPlayers)
                    {
                        if (player.IsInactive)
                        {
                            PhotonNetwork.room.IsOpen = false;
                            JoinTournament (mArena);
                            return;
                        }
                    }
                }
                OnJoiningTournament ();
                mIsJoiningRoomFirstTime = false;
            }
        }

        public override void OnPhotonCustomRoomPropertiesChanged (ExitGames.Client.Photon.Hashtable propertiesThatChanged)
        {
        }

        public override void OnMasterClientSwitched (PhotonPlayer newMasterClient)
        {
            // Primary check topmost if tournament has not started we will check whether there are any updates needed to play again
            if (pIsTournamentStarted == false)
            {
                RefreshBotJoinTimer ();
                if (newMasterClient.IsLocal)
                {
                    for (int i = 0; i < PlayerManager.Players.Count; i++)
                    {
                        CGKOTournamentPlayer player = PlayerManager.Players[i] as CGKOTournamentPlayer;
                        if (player.pGroupId == 0)
                        {
                            if (player.pGroupId == 0 || player.pCurrentStage == TournamentStages.None)
                            {
                                player.AssignGroup (i / mArena._PlayersPerMatch + 1);
                            }
                        }
                        if (player.pStatus < Player.Status.GamePlaySetupDone)
                        {
                            player.Init ();
                        }
                    }
                }

                StopCoroutine ("WaitAndStartTournament");
                StartCoroutine ("WaitAndStartTournament", mArena._PreMatchDuration);
            }
        }

        public override void OnPhotonPlayerConnected (PhotonPlayer newPlayer)
        {
            base.OnPhotonPlayerConnected (newPlayer);
            if ((PhotonNetwork.playerList.Length + PlayerManager.Players.FindAll (pl => pl.IsBot).Count) == mArena._PlayersCount)
            {
                CloseRoom ();
            }

            RefreshBotJoinTimer ();
        }

        #endregion

        #region KO Local

        protected CGKOTournamentStageMatch mLocalMatch
        {
            get
            {
                return CGMatch.pCurrentMatch as CGKOTournamentStageMatch;
            }
        }


        /// <summary>
        /// Called once all players in the room have completed the pre match set-up period.
        /// Should be implemented if we are keeping the room open.
        /// Otherwise users should not enter the pre match set up
        /// </summary>
        protected virtual void StartTournament ()
        {
            if (SelneRa.Networking.CGMultiplayerManager.pIsMaster)
            {
                PlayerManager.Players.ForEach (x =>
                {
                    if (x.pStatus <= Player.Status.WaitingGamePlaySetup)
                    {
                        x.pStatus = Player.Status.GamePlaySetupDone;
                    }
                });
            }
            mHasTournamentStarted = true;
            CloseRoom ();
        }

        protected void PlayersEnteringGamePlay (CGKOTournamentStageMatch match)
        {
            List<CGKOTournamentPlayer> players = match.GetPlayersInMatch<CGKOTournamentPlayer> ();
            foreach (CGKOTournamentPlayer player in players)
            {
                if (player.IsLocal)
                {
                    OnLocalPlayerEnteringGamePlay (match);

                    SelneRa.Networking.CGMultiplayerManager.OnNetworkEventCall -= OnNetworkEvenCallback;
                    break;
                }
            }
        }

        /// <summary>
        /// This will be called only if the local player is in the match, the implementers also must check for the local player is in match or not
        /// This is called for final stage matches of each group
        /// </summary>
        protected void PlayersReadyForMatch (CGKOTournamentStageMatch match)
        {
            List<CGKOTournamentPlayer> players = match.GetPlayersInMatch<CGKOTournamentPlayer> ();
            foreach (CGKOTournamentPlayer player in players)
            {
                if (player.IsLocal)
                {
                    OnLocalMatchPlayersReadyForMatch (match);
                    break;
                }
            }
        }

        /// <summary>
        /// This will be called only if the local player is in the match, the implementers also must check for the local player in match or not
        /// This is called for final stage matches of each group
        /// </summary>
        /// <param name="match">Match.</param>
        protected void PlayersReadyToPlay (CGKOTournamentStageMatch match)
        {
            List<CGKOTournamentPlayer> players = match.GetPlayersInMatch<CGKOTournamentPlayer> ();
            foreach (CGKOTournamentPlayer player in players)
            {
                if (player.IsLocal)
                {
                    OnLocalMatchPlayersReadyToPlay (match);
                    break;
                }
            }
        }

        protected virtual void MatchStarted (CGMatch matchStarted)
        {
            List<CGKOTournamentPlayer> players = matchStarted.GetPlayersInMatch<CGKOTournamentPlayer> ();
            foreach (CGKOTournamentPlayer player in players)
            {
                if (player.IsLocal)
                {
                    OnLocalPlayerMatchStarted (matchStarted);
                    break;
                }
            }
        }

        protected virtual void MatchAborted (CGKOTournamentStageMatch abortedMatch)
        {
            List<CGKOTournamentPlayer> players = abortedMatch.GetPlayersInMatch<CGKOTournamentPlayer> ();
            if (players != null && players.Count > 0)
            {
                bool localPlayerAtLeastExited = (players.Count - players.FindAll (p => p.pStatus == Player.Status.Exited).Count) >= 1;
                for (int i = 0; i < players.Count; i++)
                {
                    if (players[i].IsLocal && localPlayerAtLeastExited)
                    {
                        if (players[i].pStatus == Player.Status.Exited)
                        {
                            OnLocalPlayerMatchAborted (abortedMatch);
                            break;
                        }
                        else if (players[i].pStatus != Player.Status.Exited)
                        {
                            OnLocalPlayerMatchEnded (abortedMatch);
                            break;
                        }
                    }
                }
            }
        }

        protected virtual void MatchEnded (CGMatch matchEnded)
        {
            List<CGKOTournamentPlayer> players = matchEnded.GetPlayersInMatch<CGKOTournamentPlayer> ();
            foreach (CGKOTournamentPlayer player in players)
            {
                if (player.IsLocal)
                {
                    OnLocalPlayerMatchEnded (matchEnded);
                }
            }
            if (SelneRa.Networking.CGMultiplayerManager.pIsMaster && matchEnded.GetWinner () != null)
            {
                CGKOTournamentStageMatch stageMatch = matchEnded as CGKOTournamentStageMatch;
                CGKOTournamentPlayer winner = stageMatch.GetWinner () as CGKOTournamentPlayer;
                if (stageMatch.pStage == TournamentStages.Final)
                {
                    winner.pTournamentsWonInSession++;
                    OnTournamentEnded (winner);
                }
                else
                {
                    Log (" Stage match ended is " + stageMatch.pGroupId + "\t winner is" + winner.Name);
                    int newGroupId = (winner.pGroupId - 1) / mArena._PlayersPerMatch + 1;
                    winner.AssignGroup (newGroupId);
                    stageMatch.DeInit ();
                }
            }
        }

        protected void MatchTied (CGMatch match)
        {
            List<CGKOTournamentPlayer> players = match.GetPlayersInMatch<CGKOTournamentPlayer> ();

            int highestScore = 0;
            foreach (Player player in players)
            {
                if (player.pAppStatus == Player.AppStatus.None && player.Score > highestScore)
                {
                    highestScore = player.Score;
                }
            }

            List<CGKOTournamentPlayer> highestScoringPlayers = players.FindAll (player => player.Score == highestScore && player.pAppStatus == Player.AppStatus.None);

            foreach (CGKOTournamentPlayer player in players)
            {
                if (player.IsLocal)
                {
                    OnLocalMatchTied (match);
                }

                if (SelneRa.Networking.CGMultiplayerManager.pIsMaster && player.IsBot && highestScoringPlayers.Contains (player))
                {
                    player.pStatus = Player.Status.GamePlaySetupDone;
                }
            }
        }

        protected void RequestRematch ()
        {
            CGKOTournamentPlayer localPlayer = PlayerManager.GetLocalPlayer<CGKOTournamentPlayer> ();

            if (localPlayer == null)
            {
                LogError ("Local Player is null, ignoring rematch request");
                return;
            }

            localPlayer.pStatus = Player.Status.RematchAccepted;
        }

        #endregion

        #region KO Master

        protected void RefreshBotJoinTimer ()
        {
            if (SelneRa.Networking.CGMultiplayerManager.pIsMaster && string.IsNullOrEmpty (mPrivateTournamentName))
            {
                if (PlayerManager.Players.Count < mArena._PlayersCount)
                {
                    if (Singleton<TutorialManager>.Instance.IsTutorialComplete ("Tutorial_Explore"))
                        mBotJoinTimer = mArena._BotJoinFrequency.GetRandomValue ();
                    else
                        mBotJoinTimer = 0.1f;
                }
                else
                {
                    mBotJoinTimer = 0;
                }
            }
        }

        #endregion

        #region KO Events

        protected virtual void OnLocalPlayerEnteringGamePlay (CGKOTournamentStageMatch match)
        {
        }

        protected virtual void OnLocalMatchPlayersReadyForMatch (CGKOTournamentStageMatch match)
        {
        }

        protected virtual void OnLocalMatchPlayersReadyToPlay (CGKOTournamentStageMatch match)
        {
        }

        protected virtual void OnLocalPlayerMatchStarted (CGMatch match)
        {
        }

        protected virtual void OnLocalPlayerMatchAborted (CGKOTournamentStageMatch match)
        {
        }

        protected virtual void OnLocalPlayerMatchEnded (CGMatch match)
        {
        }

        protected virtual void OnLocalMatchTied (CGMatch matchTied)
        {
        }

        protected virtual void OnTournamentEnded (CGKOTournamentPlayer winner)
        {
        }

        protected virtual void OnRequestingRematch (CGKOTournamentPlayer playerRequested)
        {
        }

        protected virtual void OnLocalPlayerMatchEndedByDisconnection (CGMatch match)
        {
            HandleDisconnectedMatch ();
        }

        protected virtual void OnPlayerDisconnectedPermanently (Player player)
        {
        }

        protected virtual void OnPlayersAddingToRoom (Player player)
        {
            int totalPlayerCount = PlayerManager.Players.Count;

            if (totalPlayerCount <= mArena._PlayersCount)
            {
                CGKOTournamentPlayer koPlayer = player as CGKOTournamentPlayer;
                koPlayer.OnAssigningGroupId += OnAssigningGroupIdForPlayer;
                koPlayer.OnPlayerStatusChange += OnPlayerStatusChanged;
                if (koPlayer.pGroupId == 0)
                {
                    koPlayer.AssignGroup ((totalPlayerCount - 1) / mArena._PlayersPerMatch + 1);
                }
                else if (koPlayer.pCurrentStage == TournamentStages.None || mHasTournamentStarted == false)
                {
                    OnAssigningGroupIdForPlayer (koPlayer);
                }
                else
                {
                    AddPlayersToMatch (koPlayer, koPlayer.pCurrentStage);
                }

                Log ("Player: " + player.Name + " has been added, Total players in room: " + totalPlayerCount);

                //Set join values once all bots in room
                if (totalPlayerCount == mArena._PlayersCount)
                {
                    Log ("Room full. Total players in room: " + totalPlayerCount);
                    RoomFull ();
                }
            }
        }


        protected virtual void OnPlayerStatusChanged (Player player)
        {
            switch (player.pStatus)
            {
                case Player.Status.Exited:
                    {
                        foreach (CGKOTournamentStageMatch match in mTournamentMatches)
                        {
                            if (match.GetStatus () == CGMatch.Status.WaitingForPlayers)
                            {
                                List<CGKOTournamentPlayer> matchPlayerInMatch = match.GetPlayersInMatch<CGKOTournamentPlayer> ();
                                CGKOTournamentPlayer koPlayer = matchPlayerInMatch.Find (p => p == (player as CGKOTournamentPlayer));
                                if (koPlayer != null)
                                {
                                    if (matchPlayerInMatch.Count == mArena._PlayersPerMatch)
                                    {
                                        koPlayer.pStatus = Player.Status.Exited;
                                    }
                                    else
                                    {
                                        match.RemovePlayerFromMatch (koPlayer);
                                    }
                                    break;
                                }
                            }
                        }

                    }
                    break;

                case Player.Status.RematchAccepted:
                case Player.Status.RematchRejected:
                    {
                        if (PlayerManager.Players.Count == mArena._PlayersCount)
                        {
                            List<Player> unknownStatusPlayers = PlayerManager.Players.FindAll (p => p.pStatus < Player.Status.RematchAccepted);
                            if (unknownStatusPlayers == null || unknownStatusPlayers.Count == 0)
                            {
                                int acceptCount = PlayerManager.Players.FindAll (p => p.pStatus == Player.Status.RematchAccepted).Count;
                                int rejectCountIncluding_Players_Exit = PlayerManager.Players.FindAll (p => p.pStatus == Player.Status.RematchRejected || p.pAppStatus != Player.AppStatus.None).Count;

                                if (acceptCount == 1 && rejectCountIncluding_Players_Exit == 0)
                                {
                                    OnRequestingRematch (player as CGKOTournamentPlayer);
                                }
                                else if (acceptCount == mArena._PlayersCount)
                                {
                                    OnPlayersReadyForRematch ();
                                }
                                else if (rejectCountIncluding_Players_Exit + acceptCount == mArena._PlayersCount)
                                {
                                    OnPlayersRejectingRematch ();
                                }
                                else if (rejectCountIncluding_Players_Exit > 0 && pIsPrivateTournament)
                                {
                                    //for private tournament if one or more players are not interested in rematch or exit
                                    OnPlayersRejectingRematch ();
                                }
                            }
                        }
                    }
                    break;
            }
        }

        protected virtual void OnPlayersReadyForRematch ()
        {
            mHasTournamentStarted = false;
            if (SelneRa.Networking.CGMultiplayerManager.pIsMaster)
            {
                for (int i = 0; i < PlayerManager.Players.Count; i++)
                {
                    PlayerManager.Players[i].pStatus = Player.Status.InitCompleted;
                    CGKOTournamentPlayer koPlayer = PlayerManager.Players[i] as CGKOTournamentPlayer;
                    koPlayer.pCurrentStage = TournamentStages.None;
                }
                CreateTournamentStageMatches ();
                for (int i = 0; i < PlayerManager.Players.Count; i++)
                {
                    CGKOTournamentPlayer koPlayer = PlayerManager.Players[i] as CGKOTournamentPlayer;
                    koPlayer.AssignGroup (i / mArena._PlayersPerMatch + 1);
                }

                StartCoroutine (WaitAndDoSetupForRematch ());
            }
        }

        protected virtual IEnumerator WaitAndDoSetupForRematch ()
        {
            WaitUntil waitTillPlayersInit = new WaitUntil (() =>
            {
                return PlayerManager.Players.TrueForAll (p => p.pStatus <= Player.Status.GamePlaySetupDone);
            });
            yield return waitTillPlayersInit;

            StartCoroutine (WaitAndStartTournament (0.1f));
        }

        protected virtual void OnPlayersRejectingRematch ()
        {
            CGKOTournamentPlayer localPlayer = PlayerManager.GetLocalPlayer<CGKOTournamentPlayer> ();
            localPlayer.pStatus = Player.Status.PostGamePlay;

            if (SelneRa.Networking.CGMultiplayerManager.pIsMaster)
            {
                List<Player> bots = PlayerManager.Players.FindAll (p => p.IsBot);
                for (int i = 0; i < bots.Count; i++)
                {
                    bots[i].pStatus = Player.Status.PostGamePlay;
                }
            }
        }

        protected virtual void AddPlayersToMatch (CGKOTournamentPlayer player, TournamentStages stage)
        {
            CGKOTournamentStageMatch stageMatch = mTournamentMatches.Find (m => m.pStage == stage && m.pGroupId == player.pGroupId);
            Log ("Add players to match" + player.Name + "\t" + stage + "\t" + player.pGroupId + "\t" + (stageMatch == null));

            if (stageMatch == null || stageMatch.GetStatus () != CGMatch.Status.WaitingForPlayers)
            {
                mTournamentMatches.Remove (stageMatch);
                stageMatch = CreateStageMatch<CGKOTournamentStageMatch> (stage, player.pGroupId);
            }

            if (player.IsLocal)
            {
                CGMatch.PrivateSetLocalMatch (stageMatch);
            }

            stageMatch.AddPlayersToMatch (player);
        }

        protected virtual T CreateStageMatch<T> (TournamentStages stage, int groupAllowed) where T : CGKOTournamentStageMatch, new()
        {
            T stageMatch = new T ();
            stageMatch.pStage = stage;
            stageMatch.pGroupId = groupAllowed;
            mTournamentMatches.Add (stageMatch);

            stageMatch.OnMatchStatusChanged += OnMatchStatusChanged;

            return stageMatch;
        }

        #endregion

        #region Unity Callbacks

        protected virtual void Start ()
        {
        }

        protected virtual void Update ()
        {
            for (int i = 0; i < mTournamentMatches.Count; i++)
            {
                CGKOTournamentStageMatch match = mTournamentMatches[i];
                match.OnUpdate ();
            }

            if (SelneRa.Networking.CGMultiplayerManager.pIsMaster && SelneRa.Networking.CGMultiplayerManager.pIsConnected && SelneRa.Networking.CGMultiplayerManager.pIsInRoom && Application.isPlaying)
            {

                if (PlayerManager.Players.Count < mArena._PlayersCount && mBotJoinTimer > 0)
                {
                    mBotJoinTimer -= Time.deltaTime;
                    if (mBotJoinTimer <= 1 && PhotonNetwork.room.IsOpen && PlayerManager.Players.Count == mArena._PlayersCount - 1)
                    {
                        CloseRoom ();
                    }
                    if (mBotJoinTimer <= 0 && PlayerManager.Players.Count < mArena._PlayersCount)
                    {
                        Log ("Real players waiting is over, adding Bots to tournament");
                        CreateNewBotPlayer ();
                        if (PlayerManager.Players.Count < mArena._PlayersCount - 1)
                        {
                            if (Singleton<TutorialManager>.Instance.IsTutorialComplete ("Tutorial_Explore"))
                                mBotJoinTimer = mArena._BotJoinFrequency.GetRandomValue ();
                            else
                                mBotJoinTimer = GameDataConfig.GetFloat ("FirstMatchBotJoinTime", 2);
                        }
                    }
                }
            }
        }

        IEnumerator WaitAndStartTournament (float setupDuration)
        {
            WaitForSeconds wait = new WaitForSeconds (0.5f);
            while (SelneRa.Networking.CGMultiplayerManager.pIsConnected == false || pAllPlayersJoined == false)
            {
                yield return wait;
            }

            Log ("All players joined, starting tournament");
            yield return new WaitForSeconds (setupDuration);

            if ((this != null) && pIsTournamentStarted == false)
            {
                StartCoroutine (WaitAndDoWhenConnectionIsAvailable (0.5f, x =>
                {
                    StartTournament ();
                }));
            }
        }

        #endregion

        #region Private Helpers

        protected virtual void RoomFull ()
        {
            CloseRoom ();
            RefreshBotJoinTimer ();
        }

        bool pAllPlayersJoined
        {
            get
            {
                return PlayerManager.Players.Count == mArena._PlayersCount && PlayerManager.Players.Find (x => x.pStatus < Player.Status.InitCompleted) == null;
            }
        }

        bool pIsTournamentStarted
        {
            get
            {
                return pAllPlayersJoined && PlayerManager.Players.FindAll (x => x.pStatus == Player.Status.GamePlaySetupDone).Count == mArena._PlayersCount;
            }
        }

        /// <summary>
        /// This should be created only by the master ,the other clients will automatically sync
        /// </summary>
        void CreateTournamentStageMatches ()
        {
            ResetMatches ();
            mTournamentMatches.Clear ();
            for (int matchCount = mArena._PlayersCount / mArena._PlayersPerMatch; matchCount != 0;)
            {
                int playersCount = matchCount * mArena._PlayersPerMatch;
                TournamentStages stages = PlayersCountInStages.FindTournamentStage (playersCount, mArena._PlayersPerMatch);
                for (int j = 0; j < matchCount; j++)
                {
                    CreateStageMatch<CGKOTournamentStageMatch> (stages, j + 1);
                }

                if (mArena._PlayersCount == 1)
                {
                    matchCount = 0;
                }
                else
                {
                    matchCount = matchCount / mArena._PlayersPerMatch;
                }
            }
        }

        /// <summary>
        /// De Init each match
        /// The instances must not be discarded so the matches are not recreated for same user simultaneous matches
        /// </summary>
        void ResetMatches ()
        {
            for (int i = 0; i < mTournamentMatches.Count; i++)
            {
                mTournamentMatches[i].DeInit ();
                mTournamentMatches[i].ResetLocalMatch ();
            }
        }

        void CreateNewBotPlayer ()
        {
            if (PlayerManager.Players.Count < mArena._PlayersCount)
            {
                PlayerManager.AddBot ();
            }
            else
            {
                Log ("Attempted to create a new bot while one more player joined");
            }
        }

        void CloseRoom ()
        {
            if (SelneRa.Networking.CGMultiplayerManager.pIsInRoom)
            {
                PhotonNetwork.room.IsVisible = false;
                PhotonNetwork.room.IsOpen = false;
            }
        }

        /// <summary>
        /// Called whenever a status changes for the match
        /// Initialize match player count
        /// </summary>
        /// <param name="match"></param>
        void OnMatchStatusChanged (CGMatch match)
        {
            switch (match.GetStatus ())
            {
                case CGMatch.Status.BeginningMatch:
                    PlayersEnteringGamePlay (match as CGKOTournamentStageMatch);
                    break;
                case CGMatch.Status.PlayersReadyForMatch:
                    PlayersReadyForMatch (match as CGKOTournamentStageMatch);
                    break;
                case CGMatch.Status.PlayersReadyToPlay:
                    PlayersReadyToPlay (match as CGKOTournamentStageMatch);
                    break;
                case CGMatch.Status.Started:
                    MatchStarted (match as CGKOTournamentStageMatch);
                    break;
                case CGMatch.Status.Aborted:
                    MatchAborted (match as CGKOTournamentStageMatch);
                    break;
                case CGMatch.Status.Ended:
                    MatchEnded (match as CGKOTournamentStageMatch);
                    break;
                case CGMatch.Status.Tied:
                    {
                        MatchTied (match as CGKOTournamentStageMatch);
                    }
                    break;
                case CGMatch.Status.Disconnected:
                    OnLocalPlayerMatchEndedByDisconnection (match as CGKOTournamentStageMatch);
                    break;
            }
        }

        #endregion

        #region KO Callbacks

        void OnAssigningGroupIdForPlayer (CGKOTournamentPlayer player)
        {
            TournamentStages stage = (player.pCurrentStage == TournamentStages.None) || mHasTournamentStarted == false ? PlayersCountInStages.FindTournamentStage (mArena._PlayersCount, mArena._PlayersPerMatch) : player.pCurrentStage - 1;
            AddPlayersToMatch (player, stage);
        }

        IEnumerator JoinTournament ()
        {
            yield return new WaitUntil (() => SelneRa.Networking.CGMultiplayerManager.mIsInLobby);
            mHasTournamentStarted = false;
            //Create a room if the players are not found or else join the room
            if (string.IsNullOrEmpty (mPrivateTournamentName))
            {
                string rule = CommonData.GetString("MatchMakingMedalsRule", "0-30,31-60,61-90,91-130,131-170");
                string[] medalRanges = rule.Split(new char[] { ',' });
                int minimumSkillLevel = 0, maximumSkillLevel = 0;
                for (int index = 0; index < medalRanges.Length; index++)
                {
                    string[] range = medalRanges[index].Split(new char[] { '-' });
                    int.TryParse(range[0], out minimumSkillLevel);
                    int.TryParse(range[1], out maximumSkillLevel);
                    if (UserData.pPlayer.medals >= minimumSkillLevel && UserData.pPlayer.medals <= maximumSkillLevel)
                    {
                        break;
                    }
                }
                Dictionary<string, object> filters = new Dictionary<string, object>(){
						{ "GAME_MODE", mArena._MatchType.ToString() },
						{ "PPM", mArena._PlayersPerMatch },
						{ "MNSL", minimumSkillLevel },
						{ "MXSL", maximumSkillLevel },
						{ "SI", mArena._Id }
					};
                SelneRa.Networking.CGMultiplayerManager.JoinOrCreateRoom(filters, mArena._PlayersCount, true, true);
                StopCoroutine("WaitAndStartTournament");
            }
            else
            {
                SelneRa.Networking.CGMultiplayerManager.JoinPrivateRoom(mPrivateTournamentName);
            }
            SelneRa.Networking.CGMultiplayerManager.OnNetworkEventCall -= OnNetworkEvenCallback;
            SelneRa.Networking.CGMultiplayerManager.OnNetworkEventCall += OnNetworkEvenCallback;
            mIsJoiningRoomFirstTime = true;
            float timeout = CommonData.GetFloat("time_out_on_room_join", 20.0f);
            while (timeout > 0)
            {
                timeout -= Time.deltaTime;
                yield return null;
            }

            yield return new WaitForSeconds(0.5f);
            if (timeout <= 0 && PlayerManager.Players.Count < mArena._PlayersCount)
            {
                HandleRoomJoinTimeout();
            }
        }

        IEnumerator CreateTournament (bool online)
        {
            yield return new WaitUntil(() => SelneRa.Networking.CGMultiplayerManager.mIsInLobby);
            mHasTournamentStarted = false;

            if (string.IsNullOrEmpty (mPrivateTournamentName) == false)
            {
                Dictionary<string, object> filters = new Dictionary<string, object> ()
                {
                    { "PRN", mArena._Name },
                    { "SI", mArena._Id }
                };

                int autoLeaveTimeout = online ? -1 : GameDataConfig.GetInt (GDATACFG_KEY_PVT_PLAYER_TTL, 25000);
                SelneRa.Networking.CGMultiplayerManager.CreatePrivateRoom (mPrivateTournamentName, filters, mExpectedUserIds, autoLeaveTimeout);
                mIsJoiningRoomFirstTime = true;
                if (online)
                {
                    SelneRa.Networking.CGMultiplayerManager.OnNetworkEventCall += OnNetworkEvenCallback;
                }
                float timeout = CommonData.GetFloat("time_out_on_room_join", 20.0f);
                while (timeout > 0)
                {
                    timeout -= Time.deltaTime;
                    if(UiLoadingCursor.IsActive() == false && (SelneRa.Networking.CGMultiplayerManager.pIsInRoom == false))
                    {
                        UiLoadingCursor.Show(true);
                    }
                    yield return null;
                }

                yield return new WaitForSeconds(0.5f);
                if (SelneRa.Networking.CGMultiplayerManager.pIsInRoom == false)
                {
                    if (UiLoadingCursor.IsActive ())
                    {
                        UiLoadingCursor.Show (false);
                    }
                    HandleRoomJoinTimeout();
                }
                else if (PlayerManager.Players.Count < mArena._PlayersCount)
                {
                    if (UiLoadingCursor.IsActive())
                    {
                        UiLoadingCursor.Show(false);
                    }
                    HandleBuddyJoinTimeout();
                }
            }
        }

        #endregion

        #region Network

        void OnNetworkEvenCallback (Networking.CGNetworkEventCode inEventCode, params object[] eventObjects)
        {
            switch (inEventCode)
            {
                case Networking.CGNetworkEventCode.JoinRoomFailed:
                    {
                        SelneRa.Networking.CGMultiplayerManager.OnNetworkEventCall -= OnNetworkEvenCallback;
                        bool localMatchExists = mLocalMatch != null;
                        bool isPlayerJoinedInMatch = PlayerManager.pInstance != null && PlayerManager.Players.Count != mArena._PlayersPerMatch && pIsPrivateTournament == false;

                        if (pIsPrivateTournament == false)
                        {
                            if (localMatchExists == false)
                            {
                                JoinTournament (mArena);
                            }
                            else
                            {
                                if (isPlayerJoinedInMatch)
                                {
                                    UserData.pInstance.AddCurrency (CurrencyType.SoftCurrency, mArena._BetAmount);
                                    JoinTournament (mArena);
                                }
                                else if (mLocalMatch.GetStatus () < CGMatch.Status.PlayersReadyToPlay)
                                {
                                    JoinTournament (mArena);
                                }
                                else
                                {
                                    ErrorFailingToJoinRoom ();
                                }
                            }
                        }
                        else
                        {
                            ErrorFailingToJoinRoom ();
                        }
                    }
                    break;
            }
        }

        #endregion

        #region Helpers

        CGKOTournamentStageMatch GetStageMatchForGroup(TournamentStages inStage, int groupId)
        {
            Log("Getting stage match for group id" + groupId + "\t" + inStage);
            return mTournamentMatches.Find(match => match.pStage == inStage && match.pGroupId == groupId);
        }

		PopupData GetPopupdataForTitleAndMsg(string title, string message)
		{
			return new PopupData ()
			{
				title = Localization.Get(title), message = Localization.Get(message),showOk = true
			};
		}

		void HandleDisconnectedMatch ()
		{
            if (Singleton<TutorialManager>.Instance.IsTutorialActive)
                Singleton<TutorialManager>.Instance.FinishTutorial();
            
            DeInitOnFailedToJoinRoom();
            if (Singleton<TutorialManager>.Instance.IsTutorialComplete("Tutorial_Explore"))
                Singleton<GuiManager>.Instance.popupPanel.ShowPanel(GetPopupdataForTitleAndMsg("error_match_making_title", "error_match_making_msg"), false);
        }

        void HandleRoomJoinTimeout()
        {
            DeInitOnFailedToJoinRoom();
            Singleton<GuiManager>.Instance.popupPanel.ShowPanel (GetPopupdataForTitleAndMsg("error_room_join_timeout", "error_room_join_timeout_msg"), false);
        }

        void HandleBuddyJoinTimeout()
        {
            DeInitOnFailedToJoinRoom();
            Singleton<GuiManager>.Instance.popupPanel.ShowPanel(GetPopupdataForTitleAndMsg("buddy_room_join_timeout", "buddy_room_join_timeout_msg"), false);
        }

        protected virtual void ErrorFailingToJoinRoom ()
		{            
			DeInitOnFailedToJoinRoom ();
			Singleton<GuiManager>.Instance.popupPanel.ShowPanel(GetPopupdataForTitleAndMsg("error_photon_connectivity_lost_title", "error_photon_connectivity_lost_message"), false);
        }

		protected virtual void DeInitOnFailedToJoinRoom ()
		{
			PlayerManager.DeInit ();
			GuiSingleton<UiMainMenu>.Instance.Show (true);
			BullyFSM.pInstance.ChangeState ("MainMenu");
			if (Singleton<GuiManager>.Instance._FadeInOutTransition.gameObject.activeInHierarchy)
			{
				GuiManager.ShowFadingTransition (false);
			}
		}

        protected IEnumerator WaitAndDoWhenAllPlayersInMatchAreReachable(float updateEvery, System.Action<object[]> function, params object[] parameters)
        {
            WaitForSeconds wait = new WaitForSeconds(updateEvery);
            float sync_delay = SelneRa.Networking.CGMultiplayerManager.pIsConnected && SelneRa.Networking.CGMultiplayerManager.pIsInRoom ? 0.0f : 0.5f;
            List<Player> tiedPlayers = mLocalMatch.GetTiedPlayersInMatch<Player>();
            List<Player> players_in_match = (tiedPlayers.Count == 0) ? mLocalMatch.GetPlayersInMatch<Player>() : tiedPlayers;

            while (players_in_match.FindAll(x => x.pAppStatus == Player.AppStatus.None).Count != players_in_match.Count)
                {
                    yield return wait;
                }
            if (sync_delay > 0)
            {
                yield return new WaitForSeconds(sync_delay);
            }

            if (this != null && function != null)
            {
                function(parameters);
            }
        }

        protected IEnumerator WaitAndDoWhenConnectionIsAvailable (float updateEvery, System.Action<object[]> function, params object[] parameters)
        {
            WaitForSeconds wait = new WaitForSeconds (updateEvery);
            float sync_delay = SelneRa.Networking.CGMultiplayerManager.pIsConnected && SelneRa.Networking.CGMultiplayerManager.pIsInRoom ? 0.0f : 0.5f;
            while (SelneRa.Networking.CGMultiplayerManager.pIsConnected == false || SelneRa.Networking.CGMultiplayerManager.pIsInRoom == false)
            {
                yield return wait;
            }
            if (sync_delay > 0)
            {
                yield return new WaitForSeconds (sync_delay);
            }

            if (this != null && function != null)
            {
                function (parameters);
            }
        }

        void Log (string message)
        {
#if DEBUG_SELNERA_MULTIPLAYER
			Debug.Log(LogPrefix + message);
#endif
        }

        void LogError (string message)
        {
            Debug.LogError (LogPrefix + message);
        }

        #endregion


        #region Private Variables
        float mBotJoinTimer;
        Coroutine mJoinTournamentRoutine;
        private const string LogPrefix = "CGGameManagerBase: ";
        protected bool mIsJoiningRoomFirstTime = false;

        private string[] mExpectedUserIds;
        KOTournamentPlayer mWinner;
        #endregion
    }

}
