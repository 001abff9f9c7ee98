using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using SelneRa.Gameplay;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace SelneRa.Networking
{
    /// <summary>
    /// The game's one door to the multiplayer backend (Photon PUN): connection and lobby state,
    /// matchmaking rooms and private rooms, shared room properties and their listeners, the
    /// players in the room and the room clock. PUN's callbacks are turned into
    /// CGNetworkEventCode events on OnNetworkEventCall.
    /// Player properties live in the room properties under "PDATA" + the player's ID (four
    /// digits) + key (see CGPhotonPlayer); changes of those keys are handed to that player.
    /// </summary>
    public static class CGMultiplayerManager
    {
        public enum NetworkQuality
        {
            Good,
            Poor,
            Bad,
            VeryBad
        }

        /// <summary>
        /// Milliseconds a player who left a matchmaking room stays in it as inactive.
        /// </summary>
        public const int DefaultPlayerTtl = 60000;

        const string LogPrefix = "CGMultiplayerManager";
        const string PlayerDataPrefix = "PDATA";
        const int PlayerIdDigits = 4;

        /// <summary>
        /// Raised with every network event (connection, lobby, room, players).
        /// </summary>
        public static event NetworkEventCallback OnNetworkEventCall;

        static readonly List<OnRoomPropertiesUpdated> mRoomPropertiesListeners = new List<OnRoomPropertiesUpdated>();
        static readonly DateTime mRoomTimeOrigin = DateTime.UtcNow;
        static PhotonCallbacks mCallbacks;
        static bool mAllowRetryConnectionPopUp = true;
        static bool mDisconnecting;
        static bool mConnectionReported;

        #region State

        public static bool pIsConnected
        {
            get { return PhotonNetwork.connected; }
        }

        public static bool mIsInLobby
        {
            get { return PhotonNetwork.insideLobby; }
        }

        public static bool pIsInRoom
        {
            get { return PhotonNetwork.inRoom; }
        }

        public static bool pIsMaster
        {
            get { return PhotonNetwork.isMasterClient; }
        }

        /// <summary>
        /// Actor number of the master client; -1 outside a room.
        /// </summary>
        public static int pMasterID
        {
            get { return PhotonNetwork.masterClient != null ? PhotonNetwork.masterClient.ID : -1; }
        }

        public static bool pIsRoomFull
        {
            get
            {
                Room room = PhotonNetwork.room;
                return room != null && room.MaxPlayers > 0 && PhotonNetwork.playerList.Length >= room.MaxPlayers;
            }
        }

        /// <summary>
        /// Milliseconds a player who left the current room may come back; 0 outside a room.
        /// </summary>
        public static int pPlayerTTL
        {
            get { return PhotonNetwork.room != null ? PhotonNetwork.room.PlayerTtl : 0; }
        }

        /// <summary>
        /// The room clock: the server's millisecond timestamp on a UTC date, the same for every
        /// client in the room.
        /// </summary>
        public static DateTime pRoomTime
        {
            get { return mRoomTimeOrigin.AddMilliseconds((uint)PhotonNetwork.ServerTimestamp); }
        }

        public static CGNetworkPlayer LocalPlayer
        {
            get { return new CGPhotonNetworkPlayer(PhotonNetwork.player); }
        }

        /// <summary>
        /// The players in the room, the local one included.
        /// </summary>
        public static List<CGNetworkPlayer> NetworkPlayers
        {
            get
            {
                List<CGNetworkPlayer> players = new List<CGNetworkPlayer>();
                foreach (PhotonPlayer player in PhotonNetwork.playerList)
                {
                    players.Add(new CGPhotonNetworkPlayer(player));
                }
                return players;
            }
        }

        #endregion

        #region Connection

        /// <summary>
        /// Adds the callback to OnNetworkEventCall and starts listening to PUN; connects at once
        /// when asked (the lobby is joined on connecting).
        /// </summary>
        public static void Init(bool connectToServerOnInit, NetworkEventCallback callback)
        {
            if (callback != null)
            {
                OnNetworkEventCall -= callback;
                OnNetworkEventCall += callback;
            }
            EnsureCallbacks();
            RaiseEvent(CGNetworkEventCode.InitComplete);

            if (connectToServerOnInit)
            {
                ConnectToServer();
            }
        }

        /// <summary>
        /// Connects again, e.g. after the player's identity changed (Facebook login), so that the
        /// server sees the new name.
        /// </summary>
        public static void ReInit()
        {
            EnsureCallbacks();
            if (PhotonNetwork.connected)
            {
                mDisconnecting = true;
                PhotonNetwork.Disconnect();
                mDisconnecting = false;
            }
            ConnectToServer();
        }

        public static void ConnectToServer()
        {
            EnsureCallbacks();
            if (PhotonNetwork.connected)
            {
                return;
            }
            if (UserData.pPlayer != null)
            {
                PhotonNetwork.playerName = UserData.GetName();
            }
            PhotonNetwork.autoJoinLobby = true;
            PhotonNetwork.ConnectUsingSettings(Application.version);
        }

        /// <summary>
        /// Whether an unexpected loss of the connection shows the popup that offers to connect
        /// again.
        /// </summary>
        public static void AllowRetryConnectionPopUp(bool allow)
        {
            mAllowRetryConnectionPopUp = allow;
        }

        /// <summary>
        /// Asks the server which of these friends are online; PUN answers with OnUpdatedFriendList
        /// (PhotonNetwork.Friends). Only outside a room.
        /// </summary>
        public static void FetchFriendsStatus(string[] friendsId)
        {
            if (friendsId == null || friendsId.Length == 0 || !PhotonNetwork.connected || PhotonNetwork.inRoom)
            {
                return;
            }
            PhotonNetwork.FindFriends(friendsId);
        }

        #endregion

        #region Rooms

        /// <summary>
        /// Matchmaking: joins an open room of the lobby that has these properties and a free place,
        /// or creates one (the properties are listed in the lobby so others can find it).
        /// </summary>
        public static void JoinOrCreateRoom(Dictionary<string, object> inCustomProperties, int inMaxPlayers = 2, bool isOpen = true, bool isVisible = true)
        {
            EnsureCallbacks();
            Hashtable properties = CGPhotonNetworkPlayer.GetPhotonHash(inCustomProperties);

            RoomInfo found = Array.Find(PhotonNetwork.GetRoomList(), room => room.IsOpen
                && HasProperties(room.CustomProperties, properties)
                && (room.MaxPlayers == 0 || room.PlayerCount < room.MaxPlayers));
            if (found != null)
            {
                PhotonNetwork.JoinRoom(found.Name);
                return;
            }

            RoomOptions options = new RoomOptions();
            options.MaxPlayers = (byte)Mathf.Clamp(inMaxPlayers, 0, byte.MaxValue);
            options.IsOpen = isOpen;
            options.IsVisible = isVisible;
            options.PlayerTtl = DefaultPlayerTtl;
            options.PublishUserId = true;
            options.CustomRoomProperties = properties;
            options.CustomRoomPropertiesForLobby = GetKeys(inCustomProperties);
            PhotonNetwork.CreateRoom(null, options, TypedLobby.Default);
        }

        /// <summary>
        /// A named room for the invited players; it stays listed in the lobby so they can find it.
        /// Ttl is how long (ms) a player who left may come back, -1 for ever. With no list of the
        /// invited players (a friend's match) the room takes any number (0).
        /// </summary>
        public static void CreatePrivateRoom(string roomName, Dictionary<string, object> inCustomProperties, string[] expectedUserIds, int Ttl)
        {
            EnsureCallbacks();
            RoomOptions options = new RoomOptions();
            options.MaxPlayers = (byte)(expectedUserIds != null ? Mathf.Clamp(expectedUserIds.Length + 1, 0, byte.MaxValue) : 0);
            options.IsOpen = true;
            options.IsVisible = true;
            options.PlayerTtl = Ttl;
            options.PublishUserId = true;
            options.CustomRoomProperties = CGPhotonNetworkPlayer.GetPhotonHash(inCustomProperties);
            options.CustomRoomPropertiesForLobby = GetKeys(inCustomProperties);
            PhotonNetwork.JoinOrCreateRoom(roomName, options, TypedLobby.Default, expectedUserIds);
        }

        public static void JoinPrivateRoom(string roomname)
        {
            EnsureCallbacks();
            PhotonNetwork.JoinRoom(roomname);
        }

        public static void LeaveRoom()
        {
            if (PhotonNetwork.inRoom)
            {
                PhotonNetwork.LeaveRoom();
            }
        }

        /// <summary>
        /// Closes the room to newcomers, takes it off the lobby list and leaves it.
        /// </summary>
        public static void CloseRoom()
        {
            if (PhotonNetwork.inRoom)
            {
                PhotonNetwork.room.IsOpen = false;
                PhotonNetwork.room.IsVisible = false;
                PhotonNetwork.LeaveRoom();
            }
        }

        #endregion

        #region Room properties

        public static bool ContainsKey(string key)
        {
            return PhotonNetwork.inRoom && PhotonNetwork.room.CustomProperties.ContainsKey(key);
        }

        /// <summary>
        /// The room property as T (numbers and enums are converted), or defaultvalue when it is
        /// not set or cannot be read as T.
        /// </summary>
        public static T GetRoomProperty<T>(string key, T defaultvalue)
        {
            if (!PhotonNetwork.inRoom || key == null)
            {
                return defaultvalue;
            }
            object value = PhotonNetwork.room.CustomProperties[key];
            if (value == null)
            {
                return defaultvalue;
            }
            if (value is T)
            {
                return (T)value;
            }
            try
            {
                Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                if (type.IsEnum)
                {
                    return (T)Enum.ToObject(type, value);
                }
                return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultvalue;
            }
        }

        /// <summary>
        /// Sets one room property for everyone in the room (null deletes it); ignored outside a
        /// room.
        /// </summary>
        public static void SetRoomProperty(string key, object values)
        {
            if (key == null)
            {
                return;
            }
            Hashtable properties = new Hashtable();
            properties[key] = values;
            SetRoomProperties(properties);
        }

        public static void SetRoomProperty(Dictionary<string, object> properties)
        {
            SetRoomProperties(CGPhotonNetworkPlayer.GetPhotonHash(properties));
        }

        public static void AddCustomRoomPropertiesUpdatedListener(OnRoomPropertiesUpdated listener)
        {
            EnsureCallbacks();
            if (listener != null && !mRoomPropertiesListeners.Contains(listener))
            {
                mRoomPropertiesListeners.Add(listener);
            }
        }

        public static void RemoveCustomRoomPropertiesUpdatedListener(OnRoomPropertiesUpdated listener)
        {
            mRoomPropertiesListeners.Remove(listener);
        }

        #endregion

        #region Logging

        public static void UniversalLog(string message, CGDebug.Mask mask, string prefix = "")
        {
            if (CGDebug.CanLog(mask))
            {
                Debug.Log(LogFormatter(message, prefix));
            }
        }

        public static void UniversalVitalLog(string message, string prefix = "")
        {
            Debug.Log(LogFormatter(message, prefix));
        }

        /// <summary>
        /// Logged by the master client only (it runs the simulation for everyone).
        /// </summary>
        public static void MasterLog(string message, string prefix = "")
        {
            if (pIsMaster)
            {
                Debug.Log(LogFormatter(message, prefix));
            }
        }

        static string LogFormatter(string message, string prefix)
        {
            return "UTC: " + pRoomTime.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + ", " + (string.IsNullOrEmpty(prefix) ? LogPrefix : prefix) + ": " + message;
        }

        #endregion

        #region Private

        static void SetRoomProperties(Hashtable properties)
        {
            if (!PhotonNetwork.inRoom)
            {
                UniversalLog("Not in a room, room properties not set", CGDebug.Mask.Gameplay, LogPrefix);
                return;
            }
            PhotonNetwork.room.SetCustomProperties(properties);
        }

        /// <summary>
        /// Whether the room's properties hold every one of the wanted values.
        /// </summary>
        static bool HasProperties(Hashtable roomProperties, Hashtable wanted)
        {
            foreach (KeyValuePair<object, object> entry in wanted)
            {
                if (!roomProperties.ContainsKey(entry.Key) || !Equals(roomProperties[entry.Key], entry.Value))
                {
                    return false;
                }
            }
            return true;
        }

        static string[] GetKeys(Dictionary<string, object> properties)
        {
            return properties != null ? new List<string>(properties.Keys).ToArray() : new string[0];
        }

        static void EnsureCallbacks()
        {
            if (mCallbacks == null)
            {
                GameObject go = new GameObject(LogPrefix);
                UnityEngine.Object.DontDestroyOnLoad(go);
                mCallbacks = go.AddComponent<PhotonCallbacks>();
            }
        }

        static void RaiseEvent(CGNetworkEventCode code, params object[] eventObjects)
        {
            if (OnNetworkEventCall != null)
            {
                OnNetworkEventCall(code, eventObjects);
            }
        }

        /// <summary>
        /// Hands changed room properties to the listeners, and the changed player properties
        /// ("PDATA" + ID + key) to their players with the keys unprefixed.
        /// </summary>
        static void OnRoomPropertiesChanged(Hashtable propertiesThatChanged)
        {
            Dictionary<string, object> changed = new Dictionary<string, object>();
            Dictionary<int, Dictionary<string, object>> playersChanged = new Dictionary<int, Dictionary<string, object>>();
            foreach (KeyValuePair<object, object> entry in propertiesThatChanged)
            {
                string key = entry.Key as string;
                if (key == null)
                {
                    continue;
                }
                changed[key] = entry.Value;

                int id;
                if (key.StartsWith(PlayerDataPrefix, StringComparison.Ordinal) && key.Length > PlayerDataPrefix.Length + PlayerIdDigits
                    && int.TryParse(key.Substring(PlayerDataPrefix.Length, PlayerIdDigits), NumberStyles.None, CultureInfo.InvariantCulture, out id))
                {
                    Dictionary<string, object> playerProperties;
                    if (!playersChanged.TryGetValue(id, out playerProperties))
                    {
                        playerProperties = new Dictionary<string, object>();
                        playersChanged[id] = playerProperties;
                    }
                    playerProperties[key.Substring(PlayerDataPrefix.Length + PlayerIdDigits)] = entry.Value;
                }
            }

            foreach (KeyValuePair<int, Dictionary<string, object>> entry in playersChanged)
            {
                Player player = PlayerManager.Players.Find(p => p != null && p.ID == entry.Key);
                if (player != null)
                {
                    player.FCALLPropertyUpdated(entry.Value);
                }
            }

            foreach (OnRoomPropertiesUpdated listener in mRoomPropertiesListeners.ToArray())
            {
                listener(changed);
            }
        }

        /// <summary>
        /// Receives PUN's callbacks (PhotonNetwork calls them on every behaviour) and turns them
        /// into network events.
        /// </summary>
        class PhotonCallbacks : Photon.PunBehaviour
        {
            /// <summary>
            /// Connected: reported once per connection (PUN calls OnConnectedToPhoton, then
            /// OnConnectedToMaster unless it goes on into the lobby).
            /// </summary>
            public override void OnConnectedToPhoton()
            {
                ReportConnected();
            }

            public override void OnConnectedToMaster()
            {
                ReportConnected();
            }

            void ReportConnected()
            {
                if (!mConnectionReported)
                {
                    mConnectionReported = true;
                    RaiseEvent(CGNetworkEventCode.ConnectedToServer);
                }
            }

            public override void OnJoinedLobby()
            {
                RaiseEvent(CGNetworkEventCode.JoinedLobby);
            }

            public override void OnLeftLobby()
            {
                RaiseEvent(CGNetworkEventCode.LeftLobby);
            }

            public override void OnCreatedRoom()
            {
                RaiseEvent(CGNetworkEventCode.CreatedRoom);
            }

            public override void OnJoinedRoom()
            {
                RaiseEvent(CGNetworkEventCode.JoinedRoom);
            }

            public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
            {
                RaiseEvent(CGNetworkEventCode.JoinRoomFailed, codeAndMsg);
            }

            public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
            {
                RaiseEvent(CGNetworkEventCode.JoinRoomFailed, codeAndMsg);
            }

            public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
            {
                RaiseEvent(CGNetworkEventCode.JoinRoomFailed, codeAndMsg);
            }

            /// <summary>
            /// Back on the master server the client enters the lobby again, as PUN does with
            /// autoJoinLobby, so that the next matchmaking can start.
            /// </summary>
            public override void OnLeftRoom()
            {
                RaiseEvent(CGNetworkEventCode.LeftRoom);
                if (PhotonNetwork.connected && !PhotonNetwork.insideLobby && !PhotonNetwork.inRoom && PhotonNetwork.autoJoinLobby)
                {
                    PhotonNetwork.JoinLobby();
                }
            }

            public override void OnDisconnectedFromPhoton()
            {
                mConnectionReported = false;
                RaiseEvent(CGNetworkEventCode.ConnectionLost);
                if (!mDisconnecting && mAllowRetryConnectionPopUp && Singleton<GuiManager>.HasInstance() && Singleton<GuiManager>.Instance.popupPanel != null)
                {
                    PopupData popupData = new PopupData();
                    popupData.title = Localization.Get("error_photon_connectivity_lost_title");
                    popupData.message = Localization.Get("error_photon_connectivity_lost_message");
                    popupData.showOk = true;
                    popupData.onOkayClicked = ConnectToServer;
                    Singleton<GuiManager>.Instance.popupPanel.ShowPanel(popupData, false);
                }
            }

            public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
            {
                RaiseEvent(CGNetworkEventCode.OtherPlayerConnected, newPlayer);
            }

            public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
            {
                RaiseEvent(CGNetworkEventCode.OtherPlayerDisconnected, otherPlayer);
            }

            public override void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
            {
                OnRoomPropertiesChanged(propertiesThatChanged);
            }

            void OnDestroy()
            {
                if (mCallbacks == this)
                {
                    mCallbacks = null;
                }
            }
        }

        #endregion
    }
}
