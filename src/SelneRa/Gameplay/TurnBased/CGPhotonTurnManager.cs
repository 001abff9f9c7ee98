/*
 * Builds turn-based Photon play on PunTurnManager: PUN's turn events reach the explicit
 * IPunTurnManagerCallbacks methods, which turn Photon players into game-side Player objects and
 * forward to public virtual hooks that subclasses override. Per-player timing runs through room
 * custom properties: when the local player's turn begins its server timestamp is written under
 * "PTstart" plus its player ID, the echoed property change arms a flag, and Update calls
 * OnPlayerTurnTimeEnds once the remaining seconds reach zero. Init must run to subscribe to
 * CGPhotonView's static events; DeInit runs when the room is left. Changed system room properties
 * are merged into a local cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SelneRa.Networking;
using UnityEngine;

namespace SelneRa.Gameplay.TurnBased
{
    // This class helps you to build a turn based game in Unity.
    // There is a Master Client which has the authority over player turn and useful for starting a game
    public class CGPhotonTurnManager : PunTurnManager, ITurnManager, IPunTurnManagerCallbacks, IGameManager, ITurnBasedCallbacks
    {
        // Photon player property key used to save current player start time.
        public static readonly string PlayerTurnStartTime = "PTstart";
        public const string LogIdentity = "[CGPhotonTurnManager]";
        
        // Used to count remaining time for player turn.
        private bool mCheckRemainingTimeInPlayerTurn;
        
        // Photon room properties.
        private Hashtable mCachedRoomProperties = new Hashtable();

        #region Properties

        /// <summary>
        /// Returns the cache itself, so callers see later merges and can change it.
        /// </summary>
        public Hashtable RoomProperties { get { return mCachedRoomProperties; } }
        
        public GameMode Mode { get { return GameMode.TurnbasedMultiplayer; } }
        
        public int MaxTurns { get; set; }

        public new int Turn { get { return base.Turn; } }

        /// <summary>
        /// RoundDuration is just the base TurnDuration; EachTurnDuration is separate and drives the
        /// per-player countdown.
        /// </summary>
        public float RoundDuration { get { return TurnDuration; } set { TurnDuration = value; } }

        public float EachTurnDuration { get; set; }

        /// <summary>
        /// Elapsed time since a round has started
        /// </summary>
        public float ElapsedTimeInRound { get { return (RoundDuration == -1) ? -1 : ElapsedTimeInTurn; } }

        /// <summary>
        /// Elapsed time since a player turn has started
        /// </summary>
        public float ElapsedTimeInPlayerTurn
        {
            get
            {
                // Server timestamps are in milliseconds: a current timestamp of 125000 with a
                // stored start of 120000 gives 5.0 seconds. The result is -1 outside a room or
                // during turn 0.
                return (CGMultiplayerManager.pIsInRoom && Turn > 0) ? 
                    (PhotonNetwork.ServerTimestamp - GetPlayerTurnStart(CurrentPlayerInTurn.ID)) / 1000.0f : -1;
            }
        }

        /// <summary>
        /// Remaining seconds for current player turn.
        /// </summary>
        public float RemainingSecondsInPlayerTurn { get { return (EachTurnDuration - ElapsedTimeInPlayerTurn); } }

        public new bool IsCompletedByAll { get { return base.IsCompletedByAll; } }

        public new bool IsFinishedByMe { get { return base.IsFinishedByMe; } }

        public new bool IsOver { get { return base.IsOver; } }

        public new bool IsMasterClient { get { return PhotonNetwork.isMasterClient; } }
        
        public Player CurrentPlayerInTurn { get; set; }

        public bool IsLocalPlayerTurn { get; set; }

        #endregion /* CLASS PROPERTIES MEMBERS */

        #region Unity Callbacks

        protected virtual void Awake()
        {
            // Registers this object as its own listener, so PUN's turn events arrive at the
            // interface methods below.
            TurnManagerListener = this;
        }
        
        private void Update()
        {
            // Checked every frame only while the local countdown is armed; OnPlayerTurnTimeEnds
            // clears the flag, so it fires once per arming. With EachTurnDuration 30 and 31
            // seconds elapsed, the remainder is -1 and the end is raised.
            if (mCheckRemainingTimeInPlayerTurn && RemainingSecondsInPlayerTurn <= 0)
            {
                OnPlayerTurnTimeEnds(CurrentPlayerInTurn.ID);
            }
        }
        
        #endregion /* UNITY CALLBACKS */
        
        #region Interface

        public virtual void Init(params object[] inObjects)
        {
            // These are static events, so the handlers stay attached after this object is gone
            // unless DeInit removes them; calling Init twice attaches them twice.
            CGPhotonView.OnGOInstantiateInRoom += OnGameObjectInstantiatedInRoom;
            
            CGPhotonView.OnViewDestroyedInRoom += OnViewDestroyedInRoom;
        }

        public virtual void DeInit()
        {
            CGPhotonView.OnGOInstantiateInRoom -= OnGameObjectInstantiatedInRoom;
            
            CGPhotonView.OnViewDestroyedInRoom -= OnViewDestroyedInRoom;
        }

        public virtual void StartGame(params object[] inObjects)
        {
            // The game master (most senior in the room) starts the first turn.
            PhotonNetwork.room.SetTurn(0); 
        }
		
        public virtual void EndGame()
        {
            
        }

        public virtual void OnRoomPropertiesUpdated(Hashtable properties)
        {
            // See if the turn start time has been synced and is available for the current player
            if (properties != null && CurrentPlayerInTurn &&
                properties.Contains(PlayerTurnStartTime + CurrentPlayerInTurn.ID))
            {
                OnPlayerTurnTimeStarts(CurrentPlayerInTurn.ID);
            }
        }
        
        public void SetRoomProperties(Dictionary<string, object> properties)
        {
            // The dictionary is turned into a Photon hashtable before sending; changes come back
            // through OnPhotonCustomRoomPropertiesChanged, which updates the local cache.
            PhotonNetwork.room.SetCustomProperties(CGPhotonNetworkPlayer.GetPhotonHash(properties));
        }
        
        public GameObject InstantiateGOInRoom(string inPrefabName, Vector3 inPosition, Quaternion inRotation, byte inGroup, object[] inData)
        {
            return PhotonNetwork.Instantiate(inPrefabName, inPosition, inRotation, inGroup, inData);
        }

        public virtual void OnGameObjectInstantiatedInRoom(object info)
        {
            
        }
		
        public void DestroyRoomGO(GameObject go)
        {
            PhotonNetwork.Destroy(go);
        }

        public virtual void OnViewDestroyedInRoom(PhotonView inView)
        {
            
        }

        public virtual void OnRoomFull()
        {
            
        }

        #endregion /* INTERFACE CALLBACKS */

        #region Public Functions
        
        public void StartTurn()
        {
            
        }
        
        public virtual void OnAllPlayersCompletedMaxTurns()
        {
            
        }

        public virtual void SendMove(object move, bool finished)
        {
            base.SendMove(move, finished);
        }
        
        #endregion /* PUBLIC MEMBERS */
        
        #region TurnManagerListener callbacks
        
        // All of the notifications below are implemented in regards to the local player.
        
        void IPunTurnManagerCallbacks.OnTurnBegins(int turn)
        {
            // Each explicit interface method forwards to a public virtual overload, so subclasses
            // override those and not PUN's interface.
            OnTurnBegins(turn);
        }

        void IPunTurnManagerCallbacks.OnPlayerMove(PhotonPlayer player, int turn, object move)
        {
            // The Photon player is matched to the game-side Player that has the same ID.
            Player localPlayer = PlayerManager.Find(player.ID);
            
            OnPlayerMove(localPlayer, turn, move);
        }

        void IPunTurnManagerCallbacks.OnPlayerFinished(PhotonPlayer player, int turn, object move)
        {
            Player localPlayer = PlayerManager.Find(player.ID);
            OnPlayerFinished(localPlayer, turn, move);
        }
        
        public virtual void OnTurnBegins(int turn)
        {
            if (turn > 0) // Turn 0 is the initialize state of the game
            {
                // Each turn opens with the master client's player: the master stores itself and
                // starts its local turn, which writes the start timestamp. Other clients look up
                // the entry at the EPlayerOption.SecondPlayer index.
                if (IsMasterClient)
                {
                    CurrentPlayerInTurn = PlayerManager.GetLocalPlayer<Player>();
                    
                    OnLocalPlayerTurnBegins();
                }
                else
                {
                    CurrentPlayerInTurn = PlayerManager.GetAs<Player>((int) EPlayerOption.SecondPlayer);
                }

                OnPlayerTurnBegins(CurrentPlayerInTurn.ID);
            }
        }

        public virtual void OnTurnCompleted(int turn)
        {
            // When the finished turn equals MaxTurns, the end-of-match hook runs instead of a new
            // turn. Only the master calls BeginTurn, so the room's turn number goes up once.
            if (turn == MaxTurns)
            {
                OnAllPlayersCompletedMaxTurns();
            }
            else
            {
                if (PhotonNetwork.isMasterClient)
                    BeginTurn();
            }

        }

        public virtual void OnPlayerMove(Player player, int turn, object move)
        {
            
        }

        public virtual void OnPlayerFinished(Player player, int turn, object move)
        {
            // The next player is stored before the end hooks run, so overrides of OnPlayerTurnEnds
            // already see the new CurrentPlayerInTurn.
            Player nextPlayer = GetNextPlayerTo(player);
            CurrentPlayerInTurn = nextPlayer;

            OnPlayerTurnEnds(player.ID);
            if (player.ID == CGMultiplayerManager.LocalPlayer.ID)
            {
                // Disarming here stops Update from raising a timeout after the local player has
                // already finished.
                mCheckRemainingTimeInPlayerTurn = false;
                OnLocalPlayerTurnEnds();
            }

            // Once every player has finished this turn, no next player is started here.
            if (IsCompletedByAll)
            {
                // No more processing is needed.
                return;
            }
            
            OnPlayerTurnBegins(nextPlayer.ID);
            // Only the client whose player comes next starts its local turn, so that client alone
            // writes the next start timestamp.
            if (nextPlayer.ID == CGMultiplayerManager.LocalPlayer.ID)
            {
                OnLocalPlayerTurnBegins();
            }
        }

        public virtual void OnTurnTimeEnds(int turn)
        {
            
        }
        
        // It is called from photon synced properties when the current player starts his turn
        public virtual void OnPlayerTurnTimeStarts(int playerId)
        {
            // Only the local player's own countdown is armed; start times of other players do not
            // arm it.
            if (playerId == CGMultiplayerManager.LocalPlayer.ID)
            {
                mCheckRemainingTimeInPlayerTurn = true;
            }
        }

        // It is called from the Update method when the remaining time is 0
        public virtual void OnPlayerTurnTimeEnds(int playerId)
        {
            // The base hook only disarms the countdown; overrides that skip the base call leave it
            // armed and it fires again every frame.
            mCheckRemainingTimeInPlayerTurn = false;
        }
        
        public virtual void OnPlayerTurnBegins(int inPlayerId)
        {
            
        }
        
        public virtual void OnPlayerTurnEnds(int inPlayerId)
        {
            
        }

        public virtual void OnLocalPlayerTurnBegins()
        {
            IsLocalPlayerTurn = true;

            // The timestamp key uses CurrentPlayerInTurn, so that must already be the local
            // player; both callers set it before calling this.
            SetPlayerTurnStarTime();
        }
        
        public virtual void OnLocalPlayerTurnEnds()
        {
            IsLocalPlayerTurn = false;
        }

        #endregion /* TURN MANAGER LISTENER MEMBERS */
        
        #region Unity PunBehaviour

        public override void OnLeftRoom()
        {
            base.OnLeftRoom();
            
            // Undoes the static event subscriptions made by Init.
            DeInit();
        }

        public override void OnJoinedRoom()
        {
            base.OnJoinedRoom();

            List<CGNetworkPlayer> players = CGMultiplayerManager.NetworkPlayers;
            Debug.Log("Player Network count: " + players.Count);
            // Runs join handling for players already in the room, so a room that is full when this
            // client joins still raises OnRoomFull, once for each listed player.
            foreach (CGNetworkPlayer cgPlayer in players)
            {
                Debug.Log("Check Joined Players: " + cgPlayer.Name);
                this.OnPlayerJoin(cgPlayer);
            }
        }

        public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
            Debug.Log("OnPhotonPlayerConnected, ID: " + newPlayer.ID + "\t" +
                                    CGMultiplayerManager.NetworkPlayers.Count);
            
            base.OnPhotonPlayerConnected(newPlayer);

            
            // Find returns null when no network player has this ID; the base OnPlayerJoin does not
            // read its argument.
            CGNetworkPlayer nPlayer = CGMultiplayerManager.NetworkPlayers.Find(x => x.ID == newPlayer.ID);
            OnPlayerJoin(nPlayer);
        }

        public override void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
        {
            base.OnPhotonCustomRoomPropertiesChanged(propertiesThatChanged);

            // Only the system subset of the changed keys is merged: existing keys are overwritten,
            // new ones added, none removed. The hook receives just this batch, not the whole
            // cache.
            Hashtable systemProperties = CGPhotonNetworkPlayer.GetSystemHash(propertiesThatChanged);
            foreach (object key in systemProperties.Keys)
            {
                if (mCachedRoomProperties.ContainsKey(key))
                {
                    mCachedRoomProperties[key] = systemProperties[key];
                }
                else
                {
                    mCachedRoomProperties.Add(key, systemProperties[key]);
                }
            }
            
            OnRoomPropertiesUpdated(systemProperties);
        }

        public Player GetNextPlayerTo(Player player)
        {
            // Player IDs are taken as consecutive from 1: with two players, ID 1 gives 2 and ID 2
            // wraps to 1.
            int nextPlayer = player.ID + 1;
            nextPlayer = (nextPlayer > PlayerManager.Players.Count) ? 1 : nextPlayer;

            return PlayerManager.Find(nextPlayer);
        }

        public virtual void OnPlayerJoin(CGNetworkPlayer player)
        {
            if (CGMultiplayerManager.pIsRoomFull)
            {
                OnRoomFull();
            }
        }

        #endregion /* UNITY PUN BEHAVIOUR */

        #region Private Functions
        private float GetPlayerTurnStart(int inPlayerId)
        {
            Room room = PhotonNetwork.room;
            string playerTurnStartId = PlayerTurnStartTime + inPlayerId;

            // With no room, no properties or no stored key, the start time is 0.
            if (room == null || room.CustomProperties == null || !room.CustomProperties.ContainsKey(playerTurnStartId))
            {
                return 0;
            }
                
            // The stored value is the int ServerTimestamp written by SetPlayerTurnStarTime.
            return (int)room.CustomProperties[playerTurnStartId];
        }
        
        private void SetPlayerTurnStarTime()
        {
            Room room = PhotonNetwork.room;

            // Nothing is written when no room is joined.
            if (room == null || room.CustomProperties == null)
            {
                return;
            }
            
            string playerTurnStartId = PlayerTurnStartTime + CurrentPlayerInTurn.ID;
            ExitGames.Client.Photon.Hashtable info = new ExitGames.Client.Photon.Hashtable();
            // Only this key is sent; SetCustomProperties merges it into the room's existing
            // properties, and the change comes back through the property callback that arms the
            // countdown.
            info[playerTurnStartId] = PhotonNetwork.ServerTimestamp;

            room.SetCustomProperties(info);
        }
        
        #endregion /* PRIVATE FUNCTIONS */
    }
}
