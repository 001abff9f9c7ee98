/*
 * Network player backed by a Photon view. Its ID is the view ID, it counts as local when this
 * client owns the view, and its named values live in shared room properties under keys prefixed
 * with "PDATA" and its ID. Init fills in the local player's name, user, country and buddy values,
 * and on the master it starts the out-of-focus simulation for a player who was already inactive. A
 * permanent disconnect travels as a buffered RPC to every client, where the player is marked
 * Exited and handed to PlayerManager. Scores are applied only on the client that owns the view.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using SelneRa.Networking;

namespace SelneRa.Gameplay
{
    public class CGPhotonPlayer : Player
    {
        #region Header Keys

        /// <summary>
        /// This stores the buddy code of the person who played
        /// </summary>
        public const string PROPKEY_BuddyCode = "BCD";
        public const string PROPKEY_CountryName = "CNK";

        /// <summary>
        /// This stores the scoring data
        /// </summary>
        public const string PROPPREFIX_PlayerData = "PDATA";

        #endregion Header Keys

        private const string LogPrefix = "CGPhotonPlayer";

        public static List<CGPhotonPlayer> Players
        {
            get
            {
                // Casts every entry of PlayerManager.Players, so the cast throws if any player is
                // not a CGPhotonPlayer. Each call builds a new list.
                return PlayerManager.Players.Cast<CGPhotonPlayer>().ToList();
            }
        }
        public static CGPhotonPlayer LocalPlayer
        {
            get
            {
                return Player.GetLocalPlayer<CGPhotonPlayer>();
            }
        }
        public static CGPhotonPlayer GetPlayerWithPhotonID(int id)
        {
            // Matches on the actor number of the view's owner rather than on ID, and returns the
            // first match or null.
            return Players.Find(p => p.GetPhotonID() == id);
        }

        private bool mIsLocal;
        private CGPhotonView mPhotonView;
        /// <summary>
        /// Read lazily from the view and cached once the view is found; until then the value is -1.
        /// The setter ignores any assignment.
        /// </summary>
        public override int ID
        {
            get
            {
                if (mID == -1 && pPhotonView != null)
                {
                    mID = pPhotonView.viewID;
                }
                return mID;
            }
            protected set
            {
            }
        }
        private int mID = -1;

        public override bool IsLocal
        {
            get
            {
                return mIsLocal;
            }
        }
        public override bool IsMaster
        {
            get
            {
                // True only for the player whose ID equals the manager's master ID.
                return CGMultiplayerManager.pMasterID == ID;
            }
        }
        public override bool IsInactive
        {
            get
            {
                if (pPhotonPlayer != null)
                {
                    return pPhotonPlayer.IsInactive;
                }
                // When no PhotonPlayer can be resolved, the player counts as inactive.
                return true;
            }
        }
        public string BuddyCode
        {
            get
            {
                return GetProperty<string>(PROPKEY_BuddyCode);
            }
            set
            {
                SetProperty(PROPKEY_BuddyCode, value);
            }
        }
        public string CountryID
        {
            get
            {
                return GetProperty<string>(PROPKEY_CountryName);
            }
            protected set
            {
                SetProperty(PROPKEY_CountryName,value);
            }
        }
        public override string NickName
        {
            get
            {
                return "-";
            }
        }
        public override AppStatus pAppStatus
        {
            get
            {
                // The local player reports itself out of focus whenever this client is
                // disconnected or not in a room, whatever status is stored.
                if (IsLocal && (CGMultiplayerManager.pIsConnected == false || CGMultiplayerManager.pIsInRoom == false))
                {
                    return AppStatus.OutOfFocus;
                }
                return base.pAppStatus;
            }
            set
            {
                base.pAppStatus = value;
            }
        }

        public override void Init()
        {
            base.Init();

            // Local means a non-scene view owned by this client. Bot views come from
            // AllocateSceneViewID in PlayerManager, so bots are not local here.
            mIsLocal = pPhotonView != null && pPhotonView.isSceneView == false && pPhotonView.owner == PhotonNetwork.player;

            // Only the owning client writes these values. They go to room properties, so other
            // clients read them through the getters.
            if (IsLocal == true)
            {
                Name = UserData.GetName();
                UserID = UserData.PlayerID;
                CountryID = UserData.GetCountryGS();
                BuddyCode = UserData.pInstance.BuddyCode;
            }

            // Status moves forward only from Initialising, so a player already past that stage
            // keeps its status.
            if (pStatus == Status.Initialising)
            {
                pStatus = Status.InitCompleted;
            }

            // Check for pending updates
            PhotonPlayer p = Array.Find(PhotonNetwork.otherPlayers, x => x.ID == GetPhotonID());
            bool isinactive = p == null ? false : p.IsInactive;
            if (CGMultiplayerManager.pIsMaster && isinactive )
            {
                pAppStatus = AppStatus.OutOfFocus;
                StartOutOfFocusSimulation(CGMultiplayerManager.pRoomTime);
            }
        }

        public void DisconnectPermanently()
        {
            // Only the master or the owning client can trigger this; on other clients the call
            // does nothing.
            if (CGMultiplayerManager.pIsMaster || IsLocal == true)
            {
                pAppStatus = AppStatus.Disconnected;
                // Sent buffered through the server to all clients, so clients that join later also
                // see the disconnect.
                FireRPC("RPCPlayerDisconnectedPermenantly");
            }
        }
        public int GetPhotonID()
        {
            // Returns the actor number of the view's owner, or -1 when there is no view.
            return pPhotonView == null ? -1 : pPhotonView.ownerId;
        }

        protected CGPhotonView pPhotonView
        {
            get
            {
                // this != null uses Unity's destroyed-object check, so a destroyed component
                // yields null instead of throwing.
                if (this != null && gameObject != null)
                {
                    if (mPhotonView == null)
                    {
                        mPhotonView = GetComponent<CGPhotonView>();
                    }
                    return mPhotonView;
                }
                else
                {
                    return null;
                }
            }
        }
        protected internal PhotonPlayer pPhotonPlayer
        {
            get
            {
                // Local players and bots both map to this client's own PhotonPlayer.
                if (IsLocal || IsBot)
                {
                    return PhotonNetwork.player;
                }
                PhotonView pv = pPhotonView;
                if (pv != null)
                {
                    PhotonPlayer[] players = PhotonNetwork.playerList;
                    for (int i = 0; i < players.Length; i++)
                    {
                        if (pPhotonView.owner == players[i])
                        {
                            return players[i];
                        }
                    }
                    // If the owner is not in the current player list, it is looked up by owner ID
                    // on the networking peer.
                    return PhotonNetwork.networkingPeer.GetPlayerWithId(pPhotonView.ownerId);
                }
                else
                {
                    return null;
                }
            }
        }

        #region Simulation Stuff

        protected override void OnPlayerDisconnectedPermanently()
        {
            // Status only moves forward: a player already at or beyond Exited keeps its status.
            if ((int)pStatus < (int)Status.Exited)
            {
                pStatus = Status.Exited;
            }
        }
        protected override void OnOutOfFocusTimedOut()
        {
            // Running out of out-of-focus time leads into the same permanent-disconnect path.
            DisconnectPermanently();
        }
        protected override void SetScore(int score)
        {
            // Only the client that owns the view applies score changes.
            if (pPhotonView.isMine)
                base.SetScore(score);
        }

        #endregion Simulation Stuff


        #region Properties and Data Syncing

        /// <summary>
        /// Key is formatted internally
        /// </summary>
        public override bool HasProperty(string key)
        {
            key = GetFormattedKey(key);
            return CGMultiplayerManager.ContainsKey(key);
        }
        /// <summary>
        /// Key is formatted internally
        /// </summary>
        public override T GetProperty<T>(string key, T defaultvalue)
        {
            key = GetFormattedKey(key);
            return CGMultiplayerManager.GetRoomProperty<T>(key, defaultvalue);
        }
        /// <summary>
        /// Key is formatted internally
        /// </summary>
        public override void SetProperty(string key, object value)
        {
            key = GetFormattedKey(key);
            CGMultiplayerManager.SetRoomProperty(key, value);
        }

        #endregion Properties and Data Syncing

        #region RPC CALLS and FireCALLs

        [PunRPC]
        public void RPCPlayerDisconnectedPermenantly()
        {
            OnPlayerDisconnectedPermanently();
            PlayerManager.pInstance.FCALLPlayerDisconnectedPermanently(this);
        }
        private void FireRPC(string method, PhotonTargets target = PhotonTargets.AllBufferedViaServer, params object[] parameters)
        {
            // When offline, the RPC is dropped with an error rather than queued.
            if (CGMultiplayerManager.pIsConnected == false)
            {
                LogError("Not connected to server, ignoring RPC for \"" + method + "\"", "Player");
                return;
            }

            if (pPhotonView != null)
            {
                pPhotonView.RPC(method, target, parameters);
            }
            else
            {
                LogError("PhotonView null", LogPrefix);
            }
        }

        #endregion RPC CALLS and FireCALLs

        #region Private

        private string GetFormattedKey(string key)
        {
            // Example: ID 12 and key "BCD" give "PDATA0012BCD", which keeps each player's values
            // separate within the shared room properties.
            return PROPPREFIX_PlayerData + ID.ToString("0000") + key;
        }
        #endregion Private

        protected override void UniversalLog(string message, CGDebug.Mask mask = CGDebug.Mask.Gameplay, string prefix = "CGPhotonPlayer")
        {
            CGMultiplayerManager.UniversalLog(message, mask, prefix);
        }
        protected override void MasterSimulationLog(string message, string prefix = "CGPhotonPlayer")
        {
            CGMultiplayerManager.MasterLog("[Simulation] " + message, prefix);
        }
        public override string ToString()
        {
            return "PHTN_ID: " + GetPhotonID() + " " + base.ToString();
        }
    }
}
