using SelneRa.Gameplay;
using SelneRa.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TalmeVia.GamePlay.TurnBased
{
    /// <summary>
    /// Base implementation that serves as a different layer that wraps around the wrapper like usage of PhotonTurnManager of SelneRa API. The 
    /// whole purpose of this class is to remove the complexity of handling the outcomes of PunTurnManager so that inheriting classes can just override
    /// functions of this class
    /// </summary>
	public class BradaDexPunTurnManagerBase : Photon.PunBehaviour, IPunTurnManagerCallbacks
    {
        /// <summary>
        /// Reference to the turn manager component
        /// </summary>
        private BradadexPunTurnManager mTurnManager;

        /// <summary>
        /// Coroutine used to monitor ownership transferring 
        /// </summary>
        private IEnumerator mOwnserShipTransferMonitorCoroutine;

        /// <summary>
        /// Reference to the local player
        /// </summary>
        private SelneRa.Gameplay.Player mLocalPlayer;

        /// <summary>
        /// Reference to the opponent player
        /// </summary>
        private SelneRa.Gameplay.Player mOpponentPlayer;

        /// <summary>
        /// Log prefix to be used with logs made in this class
        /// </summary>
        private string mLogPrefix = "[BradaDexPunTurnManagerBase]";

        /// <summary>
        /// Has to be implememted in child class
        /// </summary>
        protected bool mTurnFinished = true;

        /// <summary>
        /// WaitUntil instance to be save against GM memory allocations
        /// </summary>
        private WaitUntil mPlayersActive;

        /// <summary>
        /// Int value to hold the paused time difference, helpful while resuming the game.
        /// It holds the difference between pausedtime and resumed timestamp
        /// </summary>
        private int mPausedTimeDifference;

        /// <summary>
        /// Key used to save paused time in room props
        /// </summary>
        protected const string mPausedTimeKey = "PAUSED_TIME_KEY";

        /// <summary>
        /// Key used to save timer is over
        /// </summary>
        protected const string mTimerOverKey = "CURRENT_TURN_TIMER_OVER";


        /// <summary>
        /// Set this to true in child class to be used to trigger the timer over call and once timer is over, set it to false.
        /// </summary>
        protected bool mTriggerTimerOverCall = false;

        /// <summary>
        /// Paused time, default set to 0, used as the current timestamp while the game is paused
        /// </summary>
        protected int mPausedTime = 0;

        /// <summary>
        /// Bool value to check for game is paused status
        /// </summary>
        protected bool mPaused = false;

        /// <summary>
        /// Flag useful to decide first turn, used by the first time and master client
        /// </summary>
        protected bool mNewTurnDecided = false;

        /// <summary>
        /// Flag useful to check for ownership transfer status
        /// </summary>
        protected bool mOwnershipWereGranted = false;

        /// <summary>
        /// Flag to set once the first turn is decided, this is relavent to decide the opponents turn point and waitness 
        /// for all previous opponent events to be completed
        /// </summary>
        protected bool mFirstTurnWasDecided = false;

        /// <summary>
        /// Raised when master client switched, the new master client decides the next turn if it is still pending
        /// </summary>
        /// <param name="newMasterClient"></param>
        public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
        {
            // Only the master decides turns, and only once the first turn exists and no next turn
            // has been chosen yet; this lets a client promoted mid-handover finish a decision the
            // old master never made.
            if (SelneRa.Networking.CGMultiplayerManager.pIsMaster && mFirstTurnWasDecided && !mNewTurnDecided)
            {
                DecideNextTurn();
            }
        }

        /// <summary>
        /// Raised when custom room props have beed udpated
        /// </summary>
        /// <param name="propertiesThatChanged"></param>
        public virtual void OnCustomRoomPropertiesChanged(Dictionary<string, object> propertiesThatChanged)
        {
            // Only the player whose turn it is not reacts, because the turn holder already ran its
            // own timeout handling in Update before raising this flag.
            if (propertiesThatChanged.ContainsKey(mTimerOverKey) && (bool)propertiesThatChanged[mTimerOverKey] && !pMyTurn)
            {
                // Clearing the local trigger stops Update from firing a second timeout for the
                // same turn on this client.
                mTriggerTimerOverCall = false;
                // Resetting the room flag to false keeps a later properties update from replaying
                // this timeout.
                CGMultiplayerManager.SetRoomProperty(mTimerOverKey, false);
                OnCurrentTurnTimerOver(pTurn);
            }
        }

        /// <summary>
        /// Callback for getting ownership request from thrid person.This will be useful to make the last shot kik at right happen
        /// </summary>
        /// <param name="viewAndPlayer"></param>
        public override void OnOwnershipRequest(object[] viewAndPlayer)
        {
            // Every ownership request is granted without checks; subclasses override
            // OnLocalPlayerReceivedOwnershipRequest to filter.
            OnLocalPlayerReceivedOwnershipRequest(viewAndPlayer);
        }

        /// <summary>
        /// Override of photon.pun connected to master callback, nothing to do here
        /// </summary>
        public override void OnConnectedToMaster()
        {

        }

        /// <summary>
        /// Property to check pRemainingSecondsInTurn, used as a wait untill condition while waiting for time is over
        /// </summary>
        public bool pIsOver
        {
            get
            {
                // A paused timer never reports over, so waits on this property and the timeout
                // check in Update hold while paused.
                if (mPaused)
                    return false;
                else
                    return pRemainingSecondsInTurn <= 0.0f;
            }
        }

        /// <summary>
        /// Reference to the player list
        /// </summary>
        protected List<SelneRa.Gameplay.Player> pPlayers { get { return PlayerManager.GetPlayersAs<SelneRa.Gameplay.Player>(); } }

        /// <summary>
        /// Reference to the local player
        /// </summary>
        protected SelneRa.Gameplay.Player pLocalPlayer
        {
            get
            {
                // Cached on first successful lookup; while players are not yet listed this stays
                // null and the lookup is retried on each access.
                if (mLocalPlayer == null)
                    mLocalPlayer = pPlayers.Find(p => p.IsLocal);

                return mLocalPlayer;
            }
        }

        /// <summary>
        /// Reference to the opponent player
        /// </summary>
        protected SelneRa.Gameplay.Player pOpponentPlayer
        {
            get
            {
                // Takes the first non-local player in the list, which assumes a two-player room.
                if (mOpponentPlayer == null)
                    mOpponentPlayer = pPlayers.Find(p => !p.IsLocal);

                return mOpponentPlayer;
            }
        }

        /// <summary>
        /// Gets the remaining time for current turn
        /// </summary>
        protected float pRemainingSecondsInTurn
        {
            get
            {
                // Photon server time in milliseconds is shared by all clients, so every client
                // computes the same remaining time from the room's turn start.
                int currentTimestamp = PhotonNetwork.ServerTimestamp;
                if (mPaused == false)
                {
                    // Subtracting the stored pause difference shifts the clock back by the time
                    // spent paused.
                    currentTimestamp = currentTimestamp - mPausedTimeDifference;
                }
                else
                {
                    // While paused the clock is frozen at the timestamp recorded at pause time.
                    currentTimestamp = mPausedTime;
                }
                // Example: duration 15 s, turn start 100000, adjusted now 106500, giving 15 - 6.5
                // = 8.5 s; clamped so it never goes below 0.
                return Mathf.Max(0, GetTurnDuration() - (currentTimestamp - TurnExtensions.GetTurnStart(PhotonNetwork.room)) / 1000.0f);
            }
        }

        /// <summary>
        /// Gets the current turn number from Photon room
        /// </summary>
        protected int pTurn { get { return mTurnManager.Turn; } }

        /// <summary>
        /// Gets the index of the player whose turn is currently active
        /// </summary>
        protected int mChosenPlayerIndex = -1;

        /// <summary>
        /// Quick check to determine wheather it is the current local player's turn
        /// </summary>
        protected bool pMyTurn
        {
            get
            {
                if (pLocalPlayer != null)
                {
                    // Reading the turn flag before the room has written CurrentTurnKey would give
                    // a default value, so false is returned instead.
                    if (pLocalPlayer.HasProperty("CurrentTurnKey"))
                        return pLocalPlayer.pIsCurrentTurn;
                    else
                        LogError(mLogPrefix, "Error, turn has not been set yet!!");
                }

                return false;
            }
        }

        /// <summary>
        /// Check if its bots turn to make appropriate actions
        /// </summary>
        protected bool pIsBotsTurn
        {
            get
            {
                // True if any bot holds the current turn, whichever side it plays on.
                bool botsTurn = false;
                List<SelneRa.Gameplay.Player> players = pPlayers;
                for (int index = 0; index < players.Count; index++)
                {
                    if (players[index].IsBot && players[index].pIsCurrentTurn)
                    {
                        botsTurn = true;
                        break;
                    }
                }
                return botsTurn;
            }
        }

        #region Callback implementation
        /// <summary>
        /// Callback when a new turn has been started
        /// </summary>
        /// <param name="turn"></param>
		public void OnTurnBegins(int turn)
        {
	        // Turn 0 is the placeholder set in Init before any real turn, so it starts no timer.
	        if(turn > 0)
            {
                // Arms the timeout check in Update for the new turn and clears any pause carried
                // over.
                mTriggerTimerOverCall = true;
                mPaused = false;
                // Subclass turn logic starts only after a first turn was decided, so turns begun
                // before that only reset the timer state.
                if (mFirstTurnWasDecided)
                {
                    // Only the master resets the shared timeout flag, so clients do not all write
                    // the same room property.
                    if (CGMultiplayerManager.pIsMaster)
                        CGMultiplayerManager.SetRoomProperty(mTimerOverKey, false);
                    OnNextTurnBegins(turn);
                }
            }
        }

        /// <summary>
        /// Callback when  a new turn has been completed
        /// </summary>
        /// <param name="turn"></param>
        public void OnTurnCompleted(int turn)
        {
            OnTurnCompleteAndFinishedByAllPlayers(turn);
        }

        /// <summary>
        /// Callback when player makes a move
        /// </summary>
        /// <param name="player"></param>
        /// <param name="turn"></param>
        /// <param name="move"></param>
        public void OnPlayerMove(PhotonPlayer player, int turn, object move)
        {
            // The player is resolved from the current-turn flag, not from the Photon sender
            // argument.
            OnPlayerMadeMove(pPlayers.Find(p => p.pIsCurrentTurn), turn, move);
        }

        /// <summary>
        /// Callback when player finishes the turn 
        /// </summary>
        /// <param name="player"></param>
        /// <param name="turn"></param>
        /// <param name="move"></param>
        public void OnPlayerFinished(PhotonPlayer player, int turn, object move)
        {
            // The current turn holder is looked up by flag and cast to the concrete player types
            // used by the shootout.
            SelneRa.Gameplay.CGPhotonPlayer turnPlayer = pPlayers.Find(p => p.pIsCurrentTurn) as SelneRa.Gameplay.CGPhotonPlayer;
            KOTournamentPlayer kicker = turnPlayer as KOTournamentPlayer;
            if (turnPlayer != null && turnPlayer.pPhotonPlayer != null)
            {
                /// Prevent the opponent same data shot send more than once, it doesn't happen ofteen but happens in rare events
                if (turnPlayer.pPhotonPlayer.ID != player.ID)
                    return;
                // For a local or bot kicker, a finish is accepted only after a move was actually
                // made this turn.
                if (turnPlayer.IsLocal
                            || turnPlayer.IsBot)
                {
                    if (kicker != null && !kicker.MoveWasMade)
                        return;
                }
            }

            //Reset pause time, if it was set in previous player turn
            mPausedTime = 0;
            if (kicker != null)
                kicker.MoveWasMade = false;
            mPausedTimeDifference = 0;
            mTriggerTimerOverCall = false;
            OnPlayerFinishedTurn(turnPlayer, turn, move);
        }

        /// <summary>
        /// Callback when time by players is over
        /// </summary>
        /// <param name="turn"></param>
        public void OnTurnTimeEnds(int turn)
        {

        }

        /// <summary>
        /// Initializes the turn based pun turn manager class which wraps around CG.Photon3 turn manager api
        /// </summary>
        public virtual void Init(params object[] parameters)
        {
            // The helper turn manager object is created once and kept across repeated Init calls.
            if (mTurnManager == null)
                mTurnManager = new GameObject("BradaDexTurnBasedPunManager").AddComponent<BradadexPunTurnManager>();
           
            mTurnManager.TurnManagerListener = this;

            // Cleared so a fresh match waits for a new first-turn decision before timers and
            // next-turn logic run.
            mFirstTurnWasDecided = false;

            CGMultiplayerManager.AddCustomRoomPropertiesUpdatedListener(OnCustomRoomPropertiesChanged);

            // Turn 0 is set by the master only after all players are present, so clients never see
            // a turn before the room is full.
            StartCoroutine(WaitTillPlayersAvailabilityAndTriggerCallback(() =>
            {
                if (CGMultiplayerManager.pIsMaster)
                    PhotonNetwork.room.SetTurn(0, false);
            }));
        }

        /// <summary>
        /// Used to deinitialized any dependencies and references
        /// </summary>
        public virtual void DeInit()
        {
            // Listener and event hook are detached before destroying the helper so no callback
            // reaches a destroyed object.
            mTurnManager.TurnManagerListener = null;
            PhotonNetwork.OnEventCall -= mTurnManager.OnEvent;

            CGMultiplayerManager.RemoveCustomRoomPropertiesUpdatedListener(OnCustomRoomPropertiesChanged);

            //Remove player properties changed callback
            List<SelneRa.Gameplay.Player> players = pPlayers;
            if (players != null)
            {
                for (int index = 0; index < players.Count; index++)
                {
                    players[index].OnPlayerPropertiesChanged -= OnPlayerPropertiesChange;
                }
            }
            mFirstTurnWasDecided = false;
            // Destroys the helper object first, then this object; nothing may use this instance
            // after DeInit.
            GameObject.Destroy(mTurnManager.gameObject);
            GameObject.Destroy(this.gameObject);
        }
        #endregion

        #region Virtual methods
        /// <summary>
        /// Starts the next turn
        /// </summary>
        protected virtual void BeginNextTurn()
        {
            Log(mLogPrefix, "Starting next turn!");

            // The master begins the turn only once every player is present and active, so no one
            // misses the turn start.
            StartCoroutine(WaitTillPlayersAvailabilityAndTriggerCallback(() =>
            {
                if (CGMultiplayerManager.pIsMaster)
                    mTurnManager.BeginTurn();
            }));
        }

        /// <summary>
        /// Request ownerhip for a third persons views, sholud be used by local players
        /// </summary>
        /// <param name="view"></param>
        protected virtual void RequestOwnershipForView(PhotonView view)
        {
            if (view != null)
            {
                view.RequestOwnership();
            }
        }

        /// <summary>
        ///  Transfer ownnershipfor views to either third person/server
        /// </summary>
        /// <param name="view"></param>
        protected virtual void RevokeOwnershipForView(PhotonView view)
        {
            if (view != null)
            {
                // Transferring to the local Photon player takes the view back to this client.
                view.TransferOwnership(PhotonNetwork.player);
            }
        }

        /// <summary>
        /// Request ownership for multiple photon views
        /// </summary>
        /// <param name="views"></param>
        protected virtual void RequestOwnershipForViews(List<PhotonView> views)
        {
            if (views != null)
            {
                // Requests are delayed until all players are active so the current owner is
                // present to answer them.
                StartCoroutine(WaitTillPlayersAvailabilityAndTriggerCallback(() =>
                {
                    for (int index = 0; index < views.Count; index++)
                    {
                        RequestOwnershipForView(views[index]);
                    }
                    // An empty list starts no monitor, so OnLocalPlayersOwnershipGranted is not
                    // raised for it.
                    if (views.Count > 0)
                        CheckIfAllOwnerShipWereTransferredAfterRequest(views);
                }));
            }
        }

        /// <summary>
        /// Transfers ownershipfor multiple photon views
        /// </summary>
        /// <param name="view"></param>
        protected virtual void TransferOwnershipForViews(List<PhotonView> views)
        {
            if (views != null)
            {
                // The target is the opponent player; the variable name does not match it.
                SelneRa.Gameplay.CGPhotonPlayer localPlayer = GetPlayerAs<SelneRa.Gameplay.CGPhotonPlayer>(pOpponentPlayer);
                if (localPlayer != null && localPlayer.pPhotonPlayer != null)
                {
                    for (int index = 0; index < views.Count; index++)
                    {
                        // Only views this client currently owns are handed over; others are left
                        // unchanged.
                        if (views[index].ownerId == PhotonNetwork.player.ID)
                            views[index].TransferOwnership(localPlayer.pPhotonPlayer);
                    }
                }
            }
        }
        /// <summary>
        /// Revoke ownership for multiple views from third person/server
        /// </summary>
        /// <param name="views"></param>
        protected virtual void RevokeOwnershipForViews(List<PhotonView> views)
        {
            if (views != null)
            {
                for (int index = 0; index < views.Count; index++)
                {
                    // Views already owned locally are skipped to avoid redundant transfer
                    // requests.
                    if (views[index].ownerId != PhotonNetwork.player.ID)
                        RevokeOwnershipForView(views[index]);
                }
            }
        }

        /// <summary>
        /// Wrapper method for mTurnManager.SendMove
        /// </summary>
        /// <param name="move">Custom data to be sent </param>
        /// <param name="finished">Indication that turn is over</param>
        protected virtual void SendMove(object move, bool finished)
        {
            // Moves are sent only when the local player is active, so a move made while away is
            // held until return.
            StartCoroutine(WaitTillLocalPlayerAvailabilityAndTriggerCallback(() =>
            {
                mTurnManager.SendMove(move, finished);
            }));
        }

        /// <summary>
        /// Sets the current turn duration
        /// </summary>
        /// <param name="duration"></param>
        protected virtual void SetTurnDuration(float duration)
        {
            mTurnManager.TurnDuration = duration;
        }

        /// <summary>
        /// Gets the turn duration
        /// </summary>
        /// <returns></returns>
        protected virtual float GetTurnDuration()
        {
            return mTurnManager.TurnDuration;
        }

        /// <summary>
        /// Callback when local player receives ownership request from other player,
        /// does basically send the event acknowledgent for same ViewID
        /// </summary>
        /// <param name="viewAndPlayer"></param>
        protected virtual void OnLocalPlayerReceivedOwnershipRequest(object[] viewAndPlayer)
        {
            // viewAndPlayer is expected as [PhotonView, requesting PhotonPlayer].
            Log(mLogPrefix, "Received ownsership request from player " + (viewAndPlayer[1] as PhotonPlayer).ID
                + ", now transferrining ownership!");
            PhotonView pView = viewAndPlayer[0] as PhotonView;
            pView.TransferOwnership(viewAndPlayer[1] as PhotonPlayer);

        }
        #endregion

        #region Virtual callback methods
        protected virtual void OnLocalPlayersOwnershipGranted()
        {

        }

        /// <summary>
        /// When a new turn is decided
        /// </summary>
        /// <param name="myTurn"></param>
        protected virtual void OnLocalPlayersTurnDecided(bool myTurn)
        {
            // A new turn resets ownership and finish state; both flags mark that a decision now
            // exists, which blocks repeat decisions in DecideNextTurn.
            mOwnershipWereGranted = false;
            mFirstTurnWasDecided = true;
            mTurnFinished = false;
            mNewTurnDecided = true;
        }

        /// <summary>
        /// On new turn begins
        /// </summary>
        protected virtual void OnNextTurnBegins(int currentTurn)
        {

        }

        /// <summary>
        /// When a turn is complete and finished by all players
        /// </summary>
        protected virtual void OnTurnCompleteAndFinishedByAllPlayers(int currentTurn)
        {

        }

        /// <summary>
        /// Callback when a player makes a move
        /// </summary>
        protected virtual void OnPlayerMadeMove(SelneRa.Gameplay.Player player, int currentTurn, object move)
        {

        }
        /// <summary>
        /// Typically called on master client to decide turn
        /// </summary>
        protected virtual void OnPlayerFinishedTurn(SelneRa.Gameplay.Player finishedPlayer, int currentTurn, object move)
        {

        }

        /// <summary>
        /// Callback when a players turn is expired
        /// </summary>
        /// <param name="currentTurn"></param>
        protected virtual void OnCurrentTurnTimerOver(int currentTurn)
        {
            
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Typically called only by master client to decide first turn
        /// </summary>
        protected virtual void ImplDecideFirstTurn()
        {
            Log(mLogPrefix, "Deciding first turn");
            List<SelneRa.Gameplay.Player> players = pPlayers;
            // Random.Range with ints excludes the upper bound, so every listed player can be
            // chosen with equal chance.
            int randomPlayerIndex = UnityEngine.Random.Range(0, players.Count);
            // Exactly one player ends with the turn flag set; all others are explicitly cleared.
            for (int index = 0; index < players.Count; index++)
            {
                if (index == randomPlayerIndex)
                {
                    players[index].pIsCurrentTurn = true;
                    mChosenPlayerIndex = index;
                }
                else
                {
                    players[index].pIsCurrentTurn = false;
                }
            }

        }

        /// <summary>
        /// Typically called only by master client to decide next turn, this is the right method to override to provide
        /// next turn based on custom events like player leaving etc
        /// </summary>
        protected virtual void ImplDecideNextTurn()
        {
            
        }

        protected virtual void Update()
        {
            // The timeout check runs only while connected, in a room and with the local player
            // active.
            if (pLocalPlayer != null && CGMultiplayerManager.pIsConnected && CGMultiplayerManager.pIsInRoom)
            {
                if (!pLocalPlayer.IsInactive) { 
                    // Needs a decided first turn, an expired unpaused timer and an armed trigger;
                    // the trigger is cleared at once so the timeout fires only once per turn.
                    if (mFirstTurnWasDecided && pIsOver && mTriggerTimerOverCall)
                    {
                        mTriggerTimerOverCall = false;
                        mPausedTimeDifference = 0;
                        // Only the turn holder handles its own timeout and publishes it through
                        // the room flag so the other client can react.
                        if (pMyTurn)
                        {
                            OnCurrentTurnTimerOver(pTurn);
                            CGMultiplayerManager.SetRoomProperty(mTimerOverKey, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Typically called only by master client to redecide the first turn if needed, this is useful when one player left 
        /// the room and other who stayed back in the room should take first turn then again
        /// </summary>
        protected virtual void ReDecideFirstTurn()
        {
            
        }

        /// <summary>
        /// A wrapper method to decide first turn
        /// </summary>
        protected void DecideFirstTurn()
        {
            StartCoroutine(WaitTillPlayersAvailabilityAndTriggerCallback(() =>
            {
                // Re-checked inside the callback because master status or the first-turn flag can
                // change during the wait.
                if (CGMultiplayerManager.pIsMaster && !mFirstTurnWasDecided)
                {
                    ImplDecideFirstTurn();
                }
            }));
        }

        /// <summary>
        /// Wrapper method to decide next turn, inherited class should override the ImplDecideNextTurn method to 
        /// provide next turn decision logic
        /// </summary>
        protected void DecideNextTurn()
        {
            // Next-turn decisions are ignored until a first turn exists.
            if (mFirstTurnWasDecided)
            {
                StartCoroutine(WaitTillPlayersAvailabilityAndTriggerCallback(() =>
                {
                    // mNewTurnDecided is set when the turn flag change arrives, which blocks a
                    // second decision for the same turn.
                    if (CGMultiplayerManager.pIsMaster && !mNewTurnDecided)
                    {
                        ImplDecideNextTurn();
                    }
                }));
            }
        }

        /// <summary>
        /// Casts the player to the expected unity generic CGPhotonPlayer
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="player"></param>
        /// <returns></returns>
        protected T GetPlayerAs<T>(SelneRa.Gameplay.Player player) where T : SelneRa.Gameplay.Player
        {
            // Direct cast; throws InvalidCastException if the player is not of type T.
            return (T)player;
        }

        /// <summary>
        /// Subscribe for each player property changed event
        /// </summary>
        protected void SubscribeForPlayerPropertiesChanged()
        {
            // Each call adds another handler; DeInit removes one per player.
            pPlayers.ForEach(p => p.OnPlayerPropertiesChanged += OnPlayerPropertiesChange);
        }

        /// <summary>
        /// Wait till all players are available and trigger the callback on all players were both available
        /// </summary>
        /// <param name="callBack"></param>
        /// <returns></returns>
        protected IEnumerator WaitTillPlayersAvailabilityAndTriggerCallback(Action callBack)
        {
            // Recorded before waiting: if a connection or room join had to be awaited, an extra
            // half second is given for room state to sync.
            bool wait_for_sync = !(CGMultiplayerManager.pIsConnected && CGMultiplayerManager.pIsInRoom);
            /// Wait till connected to multiplayer network
            yield return new WaitUntil(() => CGMultiplayerManager.pIsConnected && CGMultiplayerManager.pIsInRoom);

            /// Wait till all players(local & opponent) are not null and not inactive i.e local gameobjects could still be active status
            mPlayersActive = new WaitUntil(() => pPlayers.TrueForAll(p => p != null && !p.IsInactive));
            yield return mPlayersActive;

            if (wait_for_sync)
                yield return new WaitForSeconds(0.5f);

            if (callBack != null)
                callBack();
        }

        /// <summary>
        /// Wait till the local player is available and trigger the callback once it is available
        /// </summary>
        /// <param name="callBack"></param>
        /// <returns></returns>
        protected IEnumerator WaitTillLocalPlayerAvailabilityAndTriggerCallback(Action callBack)
        {
            bool wait_for_sync = !(CGMultiplayerManager.pIsConnected && CGMultiplayerManager.pIsInRoom);
            /// Wait till connected to multiplayer network
            yield return new WaitUntil(() => CGMultiplayerManager.pIsConnected && CGMultiplayerManager.pIsInRoom);

            /// Wait till the local player is not inactive
            mPlayersActive = new WaitUntil(() => !pLocalPlayer.IsInactive);
            yield return mPlayersActive;

            if (wait_for_sync)
                yield return new WaitForSeconds(0.5f);

            if (callBack != null)
                callBack();
        }

        /// <summary>
        /// Log hook taking a prefix and a message, currently produces no output
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="inMessage"></param>
        protected void Log(string prefix, string inMessage)
        {
        }

        /// <summary>
        /// Error log hook taking a prefix and a message, currently produces no output
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="errorMessage"></param>
        protected void LogError(string prefix, string errorMessage)
        {
        }

        #endregion

        #region Private methods
        /// <summary>
        /// When player properties are changed
        /// </summary>
        /// <param name="player"></param>
        /// <param name="properties"></param>
        private void OnPlayerPropertiesChange(SelneRa.Gameplay.Player player, Dictionary<string, object> properties)
        {
            // Only the local player's turn flag drives turn decisions on this client.
            if (player.IsLocal && properties.ContainsKey("CurrentTurnKey"))
                OnLocalPlayersTurnDecided((bool)properties["CurrentTurnKey"]);
        }

        /// <summary>
        /// Check if the requested views were transferred to local player after an ownership request
        /// </summary>
        /// <param name="views"></param>
        private void CheckIfAllOwnerShipWereTransferredAfterRequest(List<PhotonView> views)
        {
            if (views != null && views.Count > 0)
            {
                // Only one monitor runs at a time; a new request replaces the pending one.
                if (mOwnserShipTransferMonitorCoroutine != null)
                    StopCoroutine(mOwnserShipTransferMonitorCoroutine);
                mOwnserShipTransferMonitorCoroutine = WaitTillOwnershipTransfer(views);
                mOwnershipWereGranted = false;
                StartCoroutine(mOwnserShipTransferMonitorCoroutine);
            }
        }

        /// <summary>
        /// Coroutinue to monitor and await ownership transfer to all players along with their views
        /// </summary>
        /// <param name="views"></param>
        /// <returns></returns>
        private IEnumerator WaitTillOwnershipTransfer(List<PhotonView> views)
        {
            bool allOwnershipTransferred = false;
            // Gives up after about 10 seconds of frame time.
            float timeout = 10;
            while (!allOwnershipTransferred && timeout >= 0)
            {
                bool trueForAll = true;
                for (int index = 0; index < views.Count; index++)
                {
                    // All views must be owned locally for the wait to end early.
                    trueForAll &= (views[index].ownerId == PhotonNetwork.player.ID);
                }
                allOwnershipTransferred = trueForAll;
                timeout -= Time.deltaTime;
                yield return null;
            }
            // Set and reported even when the timeout expired without every view transferred.
            mOwnershipWereGranted = true;

            //Trigger the ownership granted callback
            OnLocalPlayersOwnershipGranted();
        }
        #endregion
    }
}
