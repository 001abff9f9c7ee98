/*
 * Keeps one scene-wide manager that creates and tracks every player, human or bot, in a Photon
 * room. Init<T> creates the manager as T, gives it a fixed view ID so the same RPCs reach it on
 * every client, clears the list and asks all clients to build the local player. Each instantiate
 * RPC builds a child GameObject with a CGPhotonView and lets OnInstantiate choose the Player type,
 * which subclasses override. Lookups work on copies of the player list. Permanent disconnects go
 * first to the static event and then to the virtual hook.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Objects = UnityEngine.Object;
using SelneRa.Networking;

namespace SelneRa.Gameplay
{
    public class PlayerManager : Photon.PunBehaviour
    {
        #region Static Methods

        /// <summary>
        /// This subscribes to events when the person gets instantiated in the network and a Player Script gets attached
        /// </summary>
        public static Action<Player> OnPlayerInstantiatedInNetwork;
        /// <summary>
        /// Raised before the OnPlayerDisconnectedPermanently hook whenever a player leaves for
        /// good.
        /// </summary>
        public static Action<Player> OnPlayerDisconnectingPermanently;

        const string LogPrefix = "PlayerManager";
        
        static List<Player> mPlayers = new List<Player>();
        public static bool pIsReady
        {
            get
            {
                return mInstance != null;
            }
        }
        public static List<Player> Players
        {
            get
            {
                // Returns a copy, so callers can keep or change it while players are added or
                // removed.
                return new List<Player>(mPlayers);
            }
        }
        /// <summary>
        /// Initialise a PlayerManager of type T
        /// specifically, Init can be used to wake up a player manager and
        /// instantiate a player in the network
        /// </summary>
        public static void Init<T>() where T : PlayerManager
        {
            // RPCs and view IDs need a room, so Init does nothing outside one.
            if (!PhotonNetwork.inRoom)
            {
                LogError("Failed to initialise, not in room", LogPrefix);
                return;
            }

            // An existing manager is reused as it is, even if T differs from its type.
            if (mInstance == null)
            {
                var m = new GameObject(LogPrefix);
                mInstance = m.AddComponent<T>();
            }

            pInstance.ImplInit<T>();
        }
        public static void DeInit()
        {
            if (pInstance != null)
            {
                pInstance.ImplDeInit();
            }
        }
        public static void Reset()
        {
            if (pInstance != null)
            {
                pInstance.ImplReset();
            }
        }
        public static void Remove(Player player)
        {
            pInstance.ImplRemove(player);
        }

        /// <summary>
        /// Adds a bot to current game
        /// However bots are also instantiated in network so that we keep track of them without host disconnecting
        /// </summary>
        public static void AddBot()
        {
            pInstance.ImplAddBot();
        }

        protected virtual void OnInstantiate( GameObject playerGO,int viewID, bool bot )
        {
            // The default adds the base Player type; subclasses override this to add a
            // game-specific type.
            InitialiseNetworkInstanceAs<Player>(playerGO, bot);
        }

        protected virtual void OnPlayerDisconnectedPermanently( Player p )
        {
        }

        protected T InitialiseNetworkInstanceAs<T>(GameObject go, bool bot) where T : Player, new()
        {
            T player = go.AddComponent<T>();
            // IsBot is set before Init so Init can read it. The player joins the list and the
            // event fires only after Init.
            player.IsBot = bot;
            player.Init();
            mPlayers.Add(player);
            if (OnPlayerInstantiatedInNetwork != null)
            {
                OnPlayerInstantiatedInNetwork(player);
            }
            return player;
        }

        #endregion Static Methods

        #region Instance Methods and Variables

        private PhotonView mView;
        public static PlayerManager pInstance
        {
            get
            {
                if (mInstance == null)
                {
                    Debug.LogError("PlayerManager Log: Not initialised, instance null");
                }
                return mInstance;
            }
        }
        private static PlayerManager mInstance;

        void ImplInit<T>() where T : PlayerManager
        {
            // Set up a PhotonView
            if (mView == null)
            {
                mView = gameObject.AddComponent<PhotonView>();
                // Every client uses view ID 5000 and registers it as manually allocated, so RPCs
                // sent on this view reach each client's manager.
                mView.viewID = 5000;
                PhotonNetwork.manuallyAllocatedViewIds.Add(mView.viewID);
            }
            // Players left over from an earlier session are destroyed before the local player is
            // created.
            ImplReset();
            InstantiateLocalPlayer();
        }
        void ImplDeInit()
        {
            // Unity's null check: a manager that has already been destroyed skips the teardown.
            if (this == null)  // It has been destroyed
            {
                return;
            }
            ImplReset();
            Objects.Destroy(gameObject);
        }
        public void ImplRemove( Player player )
        {
            Log("Removing Player: " + player.Name + " from list", mask: CGDebug.Mask.Gameplay);
            Objects.Destroy(player.gameObject);
            if (mPlayers.Remove(player) == false)
            {
                LogError("Player object not found");
            }
        }
        void ImplReset()
        {
            // Keeps removing the first entry until the list is empty; each Remove takes that
            // player out of the list, so the loop ends.
            while( mPlayers.Count > 0 )
            {
                Remove(mPlayers[0]);
            }
        }
        void ImplAddBot()
        {
            // Bots get a scene view ID, which the player code treats as not local.
            int id = PhotonNetwork.AllocateSceneViewID();
            // Buffered through the server so clients that join later also build the bot.
            mView.RPC("RPCInstantiatePlayerOverNetwork", PhotonTargets.AllBufferedViaServer, id, true );
        }

        #endregion Instance Methods and Variables

        #region RPC CALLS and FireCALLs

        /// <summary>
        /// Instantiate a player over the network
        /// </summary>
        void InstantiateLocalPlayer()
        {
            int viewId = PhotonNetwork.AllocateViewID();
            // As with bots, every client builds the local player through one buffered RPC, here
            // using a view ID owned by this client.
            mView.RPC("RPCInstantiatePlayerOverNetwork", PhotonTargets.AllBufferedViaServer, viewId, false);
        }

        void PlayerHasDisconnectedPermanently(Player player)
        {
            Log("Player disconnected permanently: " + player.Name, mask: CGDebug.Mask.Gameplay);
            if (OnPlayerDisconnectingPermanently != null)
            {
                OnPlayerDisconnectingPermanently(player);
            }
            OnPlayerDisconnectedPermanently(player);
        }
        bool IsViewIDAlreadyAvailable(int viewId)
        {

            // Buffered RPCs can be replayed, so an existing player with this view ID blocks a
            // second copy.
            return (mPlayers.Find((p) => p.GetComponent<PhotonView>().viewID == viewId) != null);
        }

        [PunRPC]
        public void RPCInstantiatePlayerOverNetwork(int viewId, bool isBot)
        {
            // MaxPlayers 0 means no limit. Bots count toward the limit because Players includes
            // them. Example: with MaxPlayers 4, three humans and one bot, the next instantiate is
            // rejected.
            if(PhotonNetwork.room.MaxPlayers != 0 && Players.Count == PhotonNetwork.room.MaxPlayers )
            {
                LogError("Room is already full");
            }
            else if (IsViewIDAlreadyAvailable(viewId) == false)
            {
                Log("Player instantiate, isBot: " + isBot + " viewID: " +viewId, mask: CGDebug.Mask.Gameplay );
                var playerGO = new GameObject("NetworkPlayer" + viewId);
                playerGO.transform.parent = transform;
                var photonView = playerGO.AddComponent<CGPhotonView>();
                // Takeover ownership lets another client claim this view later.
                photonView.ownershipTransfer = OwnershipOption.Takeover;
                photonView.viewID = viewId;
                OnInstantiate(playerGO, photonView.viewID, isBot);
            }
            else
            {
                Log("Player not instantiated for, isBot: "+ isBot +" viewID: " + viewId + " since another instance is available", mask: CGDebug.Mask.Gameplay);
            }

        }
        public void FCALLPlayerDisconnectedPermanently(Player player)
        {
            PlayerHasDisconnectedPermanently(player);
        }

        #endregion RPC CALLS and FireCALLs

        #region Gameplay

        public static List<T> GetPlayersAs<T>()where T : Player
        {
            return Players.Cast<T>().ToList();
        }
        public static T GetMasterPlayer<T>()where T : Player
        {
            // Bots are skipped, so a bot is never returned as the master here.
            Player ret = Players.Find(x => x.IsBot == false && x.IsMaster == true);
            return ret != null ? ret.GetAs<T>() : null;
        }
        public static T GetLocalPlayer<T>()where T : Player
        {
            Player ret = Players.Find(x => x.IsLocal == true);
            return ret != null ? ret.GetAs<T>() : null;
        }
        public static Player Find(int ID)
        {
            return Players.Find(x => x.ID == ID);
        }
        public static T GetAs<T>(int ID) where T : Player
        {
            return GetAs<T>(Find(ID));
        }
        public static T GetAs<T>( Player player ) where T : Player
        {
            return player != null ? player.GetAs<T>() : null;
        }
        #endregion Gameplay


        #region Logging

        protected static void LogError(string message, string prefix = LogPrefix)
        {
            string l = LogFormatter(message, prefix);
            Debug.LogError(l);
        }
        protected static void Log(string message, CGDebug.Mask mask = CGDebug.Mask.Gameplay, string prefix = LogPrefix)
        {
            string l = LogFormatter(message, prefix);
        }

        protected static void UniversalLog(string message, CGDebug.Mask mask = CGDebug.Mask.Gameplay, string prefix = LogPrefix)
        {
            CGMultiplayerManager.UniversalLog(message, mask, prefix);
        }

        static string LogFormatter(string message, string prefix)
        {
            return prefix + " Log: " + message;
        }
        #endregion Logging
    }
}
