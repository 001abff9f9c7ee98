/*
 * Contract for the multiplayer network layer. Init, ReInit and DeInit cover its lifetime,
 * ConnectToServer and DisconnectFromServer the server link, and the lobby and room calls move the
 * local player into a private or matched room and out again. Inside a room it reads and writes
 * room properties, notifies registered listeners of property updates and sends data to the other
 * players; it also exposes players, friends, connection state and logging.
 */
using System;
using System.Collections.Generic;

namespace SelneRa.Networking
{
    public interface INetworkManager
    {
        bool pIsRunning { get; }
        bool pIsConnected { get; }
        bool pIsInLobby { get; }
        bool pIsInRoom { get; }
        bool pWasRejoined { get; }
        bool pIsMaster { get; }
        int pMasterID { get; }
        int pPlayerTtl { get; }
        int pRoomTtl { get; }
        int pPlayersInRoom { get; }
        int pMaxPlayersInCurrentRoom { get; }
        double pServerTicks { get; }
        string pConnectionState { get; }
        DateTime pRoomTime { get; }
        FriendInfo[] pFriends { get; }

        void Init(bool connectToServerOnInit);
        void DeInit();
        void ReInit();
        void ConnectToServer();
        void DisconnectFromServer();
        void JoinLobby(string name = null);
        void LeaveLobby();
        void CreatePrivateRoom(string roomName, Dictionary<string, object> inCustomProperties, string[] expectedUserIds, int Ttl);
        void JoinPrivateRoom(string roomname);
        /// <summary>
        /// Given only properties, a matched room holds 2 players and is both open and visible.
        /// </summary>
        void JoinOrCreateRoom(Dictionary<string, object> inCustomProperties, int inMaxPlayers = 2, bool isOpen = true, bool isVisible = true);
        void LeaveRoom();
        void CloseRoom();
        void SendDataToOthers(string key, object values);
        bool HasRoomProperty(string key);
        /// <summary>
        /// Typed on T, with the caller supplying defaultvalue, so the result needs no cast at the
        /// call site.
        /// </summary>
        T GetRoomProperty<T>(string key, T defaultvalue);
        void SetRoomProperty(string key, object values);
        void SetRoomProperty(Dictionary<string, object> properties);
        /// <summary>
        /// Add and Remove take the same delegate type, so a listener is removed by passing the
        /// instance that was added.
        /// </summary>
        void AddPropertiesUpdatedListener(OnRoomPropertiesUpdated listener);
        void RemovePropertiesUpdatedListener(OnRoomPropertiesUpdated listener);
        CGMultiplayerManager.NetworkQuality GetNetworkQuality();
        void SetPlayerName(string name);
        void FetchFriendsStatus(string[] friendsId);
        CGNetworkPlayer LocalPlayer { get; }
        List<CGNetworkPlayer> GetNetworkPlayers();
        void UniversalLog(string message, CGDebug.Mask mask, string prefix = "");
        void UniversalVitalLog(string message, string prefix = "");
        void MasterLog(string message, string prefix = "");
    }
}
