// Stand-in for Photon.MonoBehaviour and Photon.PunBehaviour (Photon PUN classic): the MonoBehaviour with a
// cached photonView, and the one with an overridable method for each PUN callback. The callbacks are raised
// by PhotonNetwork (offline mode) on every behaviour that has a method of that name.
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        private PhotonView pvCache;

        /// <summary>The PhotonView on this GameObject (looked up once, again while there is none).</summary>
        public PhotonView photonView
        {
            get
            {
                if (pvCache == null)
                {
                    pvCache = GetComponent<PhotonView>();
                }
                return pvCache;
            }
        }
    }

    public class PunBehaviour : Photon.MonoBehaviour
    {
        public virtual void OnConnectedToPhoton()
        {
        }

        public virtual void OnConnectedToMaster()
        {
        }

        public virtual void OnDisconnectedFromPhoton()
        {
        }

        public virtual void OnJoinedLobby()
        {
        }

        public virtual void OnLeftLobby()
        {
        }

        public virtual void OnReceivedRoomListUpdate()
        {
        }

        public virtual void OnCreatedRoom()
        {
        }

        public virtual void OnJoinedRoom()
        {
        }

        public virtual void OnLeftRoom()
        {
        }

        /// <summary>codeAndMsg: [short error code, string message].</summary>
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg)
        {
        }

        /// <summary>codeAndMsg: [short error code, string message].</summary>
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg)
        {
        }

        /// <summary>codeAndMsg: [short error code, string message].</summary>
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg)
        {
        }

        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
        }

        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
        }

        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient)
        {
        }

        public virtual void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
        {
        }

        /// <summary>playerAndUpdatedProps: [PhotonPlayer, Hashtable of the changed properties].</summary>
        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
        {
        }

        public virtual void OnUpdatedFriendList()
        {
        }

        /// <summary>viewAndPlayer: [PhotonView, requesting PhotonPlayer].</summary>
        public virtual void OnOwnershipRequest(object[] viewAndPlayer)
        {
        }

        public virtual void OnPhotonInstantiate(PhotonMessageInfo info)
        {
        }
    }
}
