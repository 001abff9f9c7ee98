/*
 * Keeps the local player's friend list, tracks friends' online and in-room status through Photon,
 * and loads and caches their avatar pictures. CGPlayerInfo records come from a JSON buddy response
 * or AddFriend and live in mFriends. Each Photon friend-list update is diffed against the previous
 * snapshot to set online and busy flags, re-sort the list and raise the static change events.
 * Approved buddies fetched through GSBuddySystem at Start are held in a separate list. Picture
 * requests queue callbacks per UUID, fetch player data, load the equipped avatar and pass the
 * texture to the queued listeners, while sent buddy requests persist in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Facebook.Unity;
using SelneRa.Facebook;
using BRADADEX.WebService;
using JsonFx.Json;
using SelneRa;

namespace SelneRa
{
    /// <summary>
    /// Pairs a player UUID with the callback chain to run once that player's avatar loads; it
    /// travels as user data through the resource load.
    /// </summary>
    public class GetImageRequest
    {
        public string _UUID;
        public Action<string, Texture> _Event;

        public GetImageRequest(string uuid, Action<string, Texture> inEvent)
        {
            _UUID = uuid;
            _Event = inEvent;
        }
    }

    /// <summary>
    /// Serializable friend record read from JSON; members marked JsonIgnore are runtime state kept
    /// out of serialization.
    /// </summary>
    [System.Serializable]
    public class CGPlayerInfo : IComparable
    {
        /// <summary>
        /// Guests show as "Guest-" plus their buddy code, so a guest with code AB12 shows as
        /// "Guest-AB12"; others use _Name.
        /// </summary>
        [JsonFx.Json.JsonIgnore]
        public string Name { get { if (_IsGuest) return "Guest-" + _BuddyCode; return _Name; } }
        public string _Name;
        [JsonFx.Json.JsonIgnore]
        public bool _IsOnline;
        [JsonFx.Json.JsonIgnore]
        public bool _IsBusy;
        /// <summary>
        /// Read from UserData on every access rather than stored in the record.
        /// </summary>
        [JsonFx.Json.JsonIgnore]
        public bool pIsBlocked { get { return UserData.IsBlocked(_UUID); } }
        [JsonFx.Json.JsonIgnore]
        public bool _IsChecked;
        public bool _UseAvatarPic;
        public string _UUID;
        public string _BuddyCode;
        public string _OneSignalID;
        /// <summary>
        /// Records start as guests until deserialized data or code clears this.
        /// </summary>
        public bool _IsGuest = true;
        public int _TotalTournamentsWon;
        public int _TotalTournamentsPlayed;
        public string _Country = "NoCountry";
        public int _CurrentMedals;
        public DateTime _LastCheckinTime;

        public override string ToString()
        {
            return string.Format("{0}\t {1} \t {2}\t {3} \t {4}", Name, _IsOnline ? "Online" : "offline", _IsBusy ? "Busy" : "Available",
                _IsGuest ? "Guest" : "FB", pIsBlocked ? "Blocked" : "Active");

        }

        /// <summary>
        /// Sort key for CompareTo: offline records start at 0, or -1 if blocked; being online
        /// replaces that with 10000, plus 1 for non-guests; unblocked players then add their saved
        /// game total. An online non-guest with 3 wins, 2 losses and 1 draw scores 10001 + 6 =
        /// 10007.
        /// </summary>
        private int pWeight
        {
            get
            {
                int weight = 0;
                if (pIsBlocked)
                {
                    weight = -1; // force blocked players to go down in the list.
                }

                // players that are in the lobby.
                if (_IsOnline)
                {
                    // Assignment, not addition, so an online blocked player also starts at 10000.
                    weight = 10000;
                    if (!_IsGuest)
                    {
                        weight = weight + 1;
                    }
                }

                // not to be considered blocked
                if (!pIsBlocked)
                {
                    // Loaded on every weight read, and a sort reads weights repeatedly through
                    // CompareTo.
                    PWFStats pStats = PWFStats.Load(_UUID);
                    if (pStats != null)
                    {
                        weight = weight + pStats.Wins + pStats.Losses + pStats.Draws;
                    }
                }
                return weight;
            }
        }

        /// <summary>
        /// Compares other against this, reversing the usual order so List.Sort puts higher weights
        /// first; the cast fails if other is not a CGPlayerInfo.
        /// </summary>
        public int CompareTo(object other)
        {
            CGPlayerInfo otherInfo = (CGPlayerInfo)other;
            return otherInfo.pWeight.CompareTo(pWeight);
        }
    }

    public class FriendManager : Photon.PunBehaviour
    {
        /// <summary>
        /// Static, so subscribers outlive the instance; the first event carries no data and the
        /// second gets the friends whose online flag just changed.
        /// </summary>
        public static Action OnFriendStatusChangedEvent;
        public static Action<List<CGPlayerInfo>> OnlineFriendsEvent;

        public Action<bool> OnCanShowNotificationStatusChanged;

        /// <summary>
        /// Makes the first Photon update refresh every record's flags even though no earlier
        /// snapshot exists to diff against.
        /// </summary>
        private bool mIsFirstCallback = true;
        /// <summary>
        /// Set in Awake; until then most static helpers return null or false, or do nothing.
        /// </summary>
        private static FriendManager mInstance;
        private static bool mCanShowNotification = false;
        private static string mBaseURL;
        /// <summary>
        /// PlayerPrefs key holding sent buddy requests as codes each followed by a colon, such as
        /// "A1:B2:".
        /// </summary>
        private const string REQUEST_SENT = "SentRequests";

        /// <summary>
        /// Last Photon friend list seen, diffed against each new one to find status changes.
        /// </summary>
        List<FriendInfo> mPreviousState = new List<FriendInfo>();
        List<CGPlayerInfo> mFriends = new List<CGPlayerInfo>();
        /// <summary>
        /// Avatar textures, their resource URLs and pending load callbacks, all keyed by player
        /// UUID; a UUID leaves the pending map once its image completes.
        /// </summary>
        Dictionary<string, Texture> mFriendPics = new Dictionary<string, Texture>();
        Dictionary<string, string> mFriendPicURLs = new Dictionary<string, string>();
        Dictionary<string, Action<string, Texture>> mPicLoadedCallback = new Dictionary<string, Action<string, Texture>>();


        /// <summary>
        /// Approved buddies from GSBuddySystem, kept apart from mFriends.
        /// </summary>
        List<BRADADEX.RemotePlayerData> mFriendsGS = new List<BRADADEX.RemotePlayerData>();

        #region Properties

        public List<CGPlayerInfo> pFriends { get { return mFriends; } }
        public static FriendManager pInstance { get { return mInstance; } }
        /// <summary>
        /// Counts online, unblocked friends by scanning the list on each read.
        /// </summary>
        public int pOnlineFriends
        {
            get
            {
                return mFriends.FindAll(e => e._IsOnline && !e.pIsBlocked).Count;
            }
        }

        public static bool pCanShowNotification
        {
            get
            {
                bool status = mCanShowNotification;
                // A stored 0 reports false even when the flag is set; a missing key counts as 1.
                if (PlayerPrefs.GetInt("ShowFriendNotification", 1) == 0)
                    status = false;

                return status;
            }
            // Listeners receive the raw flag, not the PlayerPrefs-adjusted value the getter
            // returns, and turning it off calls CGNotificationManager.HideAll.
            set
            {
                mCanShowNotification = value;
                if (pInstance != null && pInstance.OnCanShowNotificationStatusChanged != null)
                {
                    pInstance.OnCanShowNotificationStatusChanged(mCanShowNotification);
                }

                if (!mCanShowNotification)
                {
                    CGNotificationManager.HideAll();
                }
            }
        }

        public List<BRADADEX.RemotePlayerData> pFriendsGS { get { return mFriendsGS; } }

        #endregion

        #region MonoBehaviour
        void Awake()
        {
            mInstance = this;
        }
        
        void Start()
        {
            LoadGuestFriends();
            // Stays disabled until OnJoinedLobby enables it.
            enabled = false;
            // Every buddy request the web service sends is then recorded in PlayerPrefs through
            // OnFriendRequestSent.
            WSBuddySystem.OnBuddyRequestSent = OnFriendRequestSent;
        }
        #endregion

        /// <summary>
        /// Merges a JSON array into mFriends: unknown UUIDs are added whole, while known ones only
        /// take medals, check-in time and avatar flag, so name, guest flag and online state stay as
        /// cached. Bare "true" or "false" replies carry no list and are skipped; parse failures are
        /// caught and logged.
        /// </summary>
        void OnGetAllBuddies(WebServiceEvent inEvent, string inData, object inUserData)
        {
            if (inEvent == WebServiceEvent.COMPLETE)
            {
                if (!inData.Equals("false") && !inData.Equals("true"))
                {
                    try
                    {
                        CGPlayerInfo[] players = inData.FromJson<CGPlayerInfo[]>();
                        for (int i = 0; i < players.Length; i++)
                        {
                            CGPlayerInfo cachedInfo = GetFriendByUUID(players[i]._UUID);
                            if (cachedInfo == null)
                            {
                                mFriends.Add(players[i]);
                            }
                            else
                            {
                                // Update only some fields we want.
                                cachedInfo._CurrentMedals = players[i]._CurrentMedals;
                                cachedInfo._LastCheckinTime = players[i]._LastCheckinTime;
                                cachedInfo._UseAvatarPic = players[i]._UseAvatarPic;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        CGDebug.LogException(e, CGDebug.Priority.High);
                    }
                }
            }
        }

        public override void OnJoinedLobby()
        {
            base.OnJoinedLobby();
            enabled = true;
            // Asks the notification manager, if one exists, to rebuild its friend list.
            Refresh();
        }

        public void Refresh()
        {
			if (Singleton<CGNotificationManager>.HasInstance ()) {
				Singleton<CGNotificationManager>.Instance.UpdateFriendList ();
			}
        }

        /// <summary>
        /// Codes come out in the current sort order; a record without a buddy code adds null.
        /// </summary>
        public List<string> GetFriendBuddyIds()
        {
            List<string> friendIDs = new List<string>();
            for (int i = 0; i < mFriends.Count; i++)
            {
                friendIDs.Add(mFriends[i]._BuddyCode);
            }
            return friendIDs;
        }

        /// <summary>
        /// Blocked friends are skipped unless requested; when logged in, Facebook game friend IDs
        /// are appended without checking for duplicates.
        /// </summary>
        List<string> GetFriendUUIDs(bool includeBlockedFriends)
        {
            List<string> friendIDs = new List<string>();
            for (int i = 0; i < mFriends.Count; i++)
            {
                if (mFriends[i].pIsBlocked && !includeBlockedFriends)
                {
                    continue;
                }
                friendIDs.Add(mFriends[i]._UUID);
            }

            if (FacebookManager.pIsLoggedIn)
            {
                friendIDs.AddRange(FacebookManager.Instance.GetGameFriendIDs());
            }

            return friendIDs;
        }

        /// <summary>
        /// Photon callback after a friend-list refresh; entries with no match in the previous
        /// snapshot are not counted as changes.
        /// </summary>
        public override void OnUpdatedFriendList()
        {
            base.OnUpdatedFriendList();

            List<FriendInfo> friendList = PhotonNetwork.Friends;
            if (friendList == null)
            {
                return;
            }

            List<CGPlayerInfo> statusUpdated = new List<CGPlayerInfo>();
            List<CGPlayerInfo> onlinefriends = new List<CGPlayerInfo>();
            // check and report only changes made to online and Ingame status
            friendList.ForEach(info =>
            {
                if (CGDebug.CanLog(CGDebug.Mask.Friends))
                {
                }

                FriendInfo oldInfo = mPreviousState.Find(e => e.Name == info.Name);

                if (oldInfo != null)
                {
                    // A change in either online or in-room state marks the friend updated; the
                    // UUID check keeps each record once even if two Photon names resolve to it.
                    if (oldInfo.IsOnline != info.IsOnline || oldInfo.IsInRoom != info.IsInRoom)
                    {
                        CGPlayerInfo friend = GetFriendByBuddyCode(info.Name);
                        if (friend != null && statusUpdated.Find(e => e._UUID == friend._UUID) == null)
                        {
                            statusUpdated.Add(friend);
                        }
                    }
                }

                // Only online changes go here, so a friend who just entered a room appears in
                // statusUpdated alone.
                if (oldInfo != null && oldInfo.IsOnline != info.IsOnline)
                {
                    CGPlayerInfo friend = GetFriendByBuddyCode(info.Name);
                    if (friend != null && onlinefriends.Find(e => e._UUID == friend._UUID) == null)
                    {
                        onlinefriends.Add(friend);
                    }
                }
            });

            // Stored before any events fire, so the next update diffs against this list.
            mPreviousState = new List<FriendInfo>(friendList);

            // On the first callback every matching record is refreshed even with no detected
            // change.
            if (statusUpdated.Count > 0 || mIsFirstCallback)
            {
                mIsFirstCallback = false;
                for (int i = 0; i < friendList.Count; i++)
                {
                    // Falls back to a UUID match when no buddy code matches the Photon name.
                    CGPlayerInfo obj = mFriends.Find(e => e._BuddyCode == friendList[i].Name);
                    if (obj == null)
                        obj = mFriends.Find(e => e._UUID == friendList[i].Name);

                    if (obj != null)
                    {
                        obj._IsOnline = friendList[i].IsOnline;
                        obj._IsBusy = friendList[i].IsInRoom;
                    }
                }

                // Re-sorts by pWeight so newly online players move up.
                mFriends.Sort();
                // mIsFirstCallback was cleared above, so this fires only when at least one
                // friend's online state changed.
                if (mIsFirstCallback || onlinefriends.Count > 0)
                {
                    if (OnlineFriendsEvent != null)
                    {
                        OnlineFriendsEvent(onlinefriends);
                    }
                }

                OnFriendStatusUpdated(statusUpdated);
            }
        }

        /// <summary>
        /// Raises the parameterless change event; the list argument is not forwarded.
        /// </summary>
        void OnFriendStatusUpdated(List<CGPlayerInfo> statusUpdated)
        {
            if (OnFriendStatusChangedEvent != null)
            {
                OnFriendStatusChangedEvent();
            }
        }

        #region Friend picture and Friend Caching
        /// <summary>
        /// The reply lands in OnGetAllBuddiesGS; nothing is requested before Awake sets the
        /// instance.
        /// </summary>
        public static void LoadGuestFriends()
        {
            if (mInstance != null)
            {
                GSBuddySystem.GetBuddies(mInstance.OnGetAllBuddiesGS);
            }
        }

        /// <summary>
        /// Because _IsGuest defaults to true, the new friend displays as "Guest-" plus its buddy
        /// code.
        /// </summary>
        public static void AddFriend(string UUID, string buddyCode, string playerName)
        {
            if (IsFriendByBuddyCode(buddyCode))
            {
                Debug.LogError("Already a friend");
                return;
            }

            CGPlayerInfo friend = new CGPlayerInfo();
            friend._UUID = UUID;
            friend._BuddyCode = buddyCode;
            friend._Name = playerName;
            AddFriend(friend);
        }

        /// <summary>
        /// Duplicates are judged by GetFriendByBuddyCode, which also compares UUIDs; the record is
        /// appended unsorted.
        /// </summary>
        public static void AddFriend(CGPlayerInfo friendInfo)
        {
            if (IsFriendByBuddyCode(friendInfo._BuddyCode))
            {
                Debug.LogError("Already a friend");
                return;
            }

            if (mInstance)
            {
                mInstance.mFriends.Add(friendInfo);
            }
        }

        public static bool IsFriendByBuddyCode(string buddyCode)
        {
            return GetFriendByBuddyCode(buddyCode) != null;
        }

        public static bool IsFriendByUUID(string uuid)
        {
            return GetFriendByUUID(uuid) != null;
        }

        /// <summary>
        /// Matches either field, so passing a UUID here also finds the friend.
        /// </summary>
        public static CGPlayerInfo GetFriendByBuddyCode(string buddyCode)
        {
            if (mInstance == null)
                return null;

            return mInstance.mFriends.Find(e => e._BuddyCode == buddyCode || e._UUID == buddyCode);
        }

        public static CGPlayerInfo GetFriendByUUID(string uuid)
        {
            if (mInstance == null)
                return null;

            return mInstance.mFriends.Find(e => e._UUID == uuid);
        }

        public static bool IsBlocked(string uuid)
        {
            return UserData.IsBlocked(uuid);
        }

        public static void Dump()
        {
            if (mInstance)
            {
                foreach (CGPlayerInfo info in mInstance.mFriends)
                {
                    Debug.LogError(info.ToString());
                }
            }
        }

        #region Older version of getting friend pictures
        /// <summary>
        /// Serves a cached texture at once; otherwise adds the callback to that UUID's pending
        /// chain and requests player data, whose handler loads the equipped avatar. Each uncached
        /// call sends a new request, and a null or empty UUID is ignored.
        /// </summary>
        public static void LoadFriendPic(string uuid, Action<string, Texture> OnPicLoaded)
        {
            if (string.IsNullOrEmpty(uuid))
                return;

            if (mInstance != null && mInstance.mFriendPics.ContainsKey(uuid))
            {
                if (OnPicLoaded != null)
                    OnPicLoaded(uuid, mInstance.mFriendPics[uuid]);

                return;
            }

            if (mInstance != null)
            {
                if (!mInstance.mPicLoadedCallback.ContainsKey(uuid))
                {
                    mInstance.mPicLoadedCallback.Add(uuid, OnPicLoaded);
                }
                else
                {
                    // Combining delegates lets several callers wait on one picture; all run when
                    // it loads.
                    mInstance.mPicLoadedCallback[uuid] += OnPicLoaded;
                }

                GSUserData.GetPlayerData(uuid, OnPlayerDataLoaded);
            }
        }

        /// <summary>
        /// Releases the loaded avatar resource and drops both cache entries, so the next
        /// LoadFriendPic fetches it again.
        /// </summary>
        public static void UnloadFriendPic(string uuid)
        {
            if (mInstance != null && mInstance.mFriendPics.ContainsKey(uuid))
            {
                mInstance.mFriendPics[uuid] = null;
                // Unloads the avatar URL that was loaded for this UUID.
                ResourceManager.Unload(mInstance.mFriendPicURLs[uuid], false, true);
                mInstance.mFriendPicURLs.Remove(uuid);
                mInstance.mFriendPics.Remove(uuid);
            }
        }

        /// <summary>
        /// Appends the code with a trailing colon and saves at once; sending to the same code twice
        /// stores it twice.
        /// </summary>
        public static void OnFriendRequestSent(string buddyCode)
        {

            if (PlayerPrefs.HasKey(REQUEST_SENT))
            {
                // Has a list of requests already sent to buddies, keep this buddy as well
                PlayerPrefs.SetString(REQUEST_SENT, PlayerPrefs.GetString(REQUEST_SENT) + buddyCode + ":");
            }
            else
            {
                // no previous list, start one.
                PlayerPrefs.SetString(REQUEST_SENT, buddyCode + ":");
            }
            PlayerPrefs.Save();
        }


        /// <summary>
        /// Removes every occurrence of the code plus colon: with "A1:B2:" and B2 the stored value
        /// becomes "A1:". A missing key is created holding an empty string.
        /// </summary>
        public static void RemoveFromSentRequests(string buddyCode)
        {
            string value = PlayerPrefs.GetString(REQUEST_SENT);
            value = value.Replace(buddyCode + ":", string.Empty);
            PlayerPrefs.SetString(REQUEST_SENT, value);
            PlayerPrefs.Save();
        }


        /// <summary>
        /// Null when nothing was stored; otherwise the trailing colon leaves an empty last element,
        /// so "A1:B2:" splits into A1, B2 and an empty string.
        /// </summary>
        public static string[] GetBuddyRequestsSent()
        {
            if (PlayerPrefs.HasKey(REQUEST_SENT))
            {
                string[] buddys = PlayerPrefs.GetString(REQUEST_SENT).Split(':');
                return buddys;
            }
            return null;
        }



        /// <summary>
        /// Loads the avatar named by the player's equipped avatar item, passing the pending
        /// callback chain as it stands now; callbacks added later are not part of this request.
        /// </summary>
        private static void OnPlayerDataLoaded(BRADADEX.PlayerData data)
        {
            if (data == null || mInstance == null)
                return;

            ResourceManager.Load("avatars/" + data.equippedItems[GameItem.ItemType.Avatar], OnGetUserImage, ResourceManager.ResourceType.Object,
              new GetImageRequest(data.playerId, mInstance.mPicLoadedCallback[data.playerId]), true, false);
        }

        private static void OnGetUserImage(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
        {
            // Progress reports are ignored; only completion or error reaches the listeners.
            if (inEvent == ResourceEvent.PROGRESS)
            {
                return;
            }
            GetImageRequest req = (GetImageRequest)inUserData;
            if (inEvent == ResourceEvent.COMPLETE)
            {


                try
                {
                    // Only the first completed URL is kept.
                    if (string.IsNullOrEmpty(mBaseURL))
                    {
                        mBaseURL = inURL;
                    }

                    Texture2D pic = null;
                    // When a texture is already cached for this UUID, pic stays null and listeners
                    // receive null.
                    if (!mInstance.mFriendPics.ContainsKey(req._UUID))
                    {
                        pic = inObject as Texture2D;
                        if (pic != null)
                        {
                            pic.name = "Avatar-" + req._UUID + ".png";
                            mInstance.mFriendPics.Add(req._UUID, pic);
                            mInstance.mFriendPicURLs[req._UUID] = inURL;
                        }
                    }
                    SendEvent(req, pic);
                    // Removed after listeners run; the texture was cached before SendEvent, so a
                    // listener calling LoadFriendPic again for this UUID gets it from the cache.
                    mInstance.mPicLoadedCallback.Remove(req._UUID);

                }
                catch (Exception e)
                {
                    CGDebug.LogException(e, CGDebug.Priority.High);
                }

                return;
            }

            // On error, listeners get a null texture.
            if (inEvent == ResourceEvent.ERROR)
            {
                SendEvent(req, null);
                return;
            }

        }

        /// <summary>
        /// Invokes each listener on its own, skipping any whose target's string form is "null".
        /// </summary>
        private static void SendEvent(GetImageRequest req, Texture texture)
        {
            if (req != null && req._Event != null)
            {
                Delegate[] listeners = req._Event.GetInvocationList();
                for (int i = 0; i < listeners.Length; i++)
                {
                    //null check
                    if (listeners[i].Target.ToString() != "null")
                    {
                        Action<string, Texture> listView = listeners[i] as Action<string, Texture>;
                        listView(req._UUID, texture);
                    }
                }
            }
        }
        #endregion
        #endregion


        void ReportOnline()
        {
        }

        void OnReportOnline(WebServiceEvent inEvent, string inData, object inUserData)
        {
            // do nothing.
        }

        /// <summary>
        /// Returns all friend UUIDs, blocked ones included, optionally followed by the local
        /// player's ID.
        /// </summary>
        public List<string> GetGameFriendIDs(bool addSelf = false)
        {
            List<string> friendsIDs = new List<string>();

            foreach (CGPlayerInfo info in mFriends)
            {
                friendsIDs.Add(info._UUID);
            }

            if (addSelf)
            {
                friendsIDs.Add(UserData.GetPlayerID());
            }

            return friendsIDs;
        }

        #region GS Friend support
        /// <summary>
        /// Without an instance this returns a newly built RemotePlayerData instead of null.
        /// </summary>
        public static BRADADEX.RemotePlayerData GetFriendByBuddyCodeGS(string buddyCode)
        {
            if (mInstance == null)
                return new BRADADEX.RemotePlayerData();

            return mInstance.mFriendsGS.Find(e => e.buddyCode == buddyCode);
        }

        public static bool IsFriendByBuddyCodeGS(string buddyCode)
        {
            return GetFriendByBuddyCodeGS(buddyCode) != null;
        }

        void OnGetAllBuddiesGS(List<BRADADEX.RemotePlayerData> playerData)
        {
            if (playerData == null)
            {
                return;
            }

            // Only entries whose status is exactly "Approved" are kept; all other statuses are
            // dropped.
            List<BRADADEX.RemotePlayerData> actualBuddies = playerData.FindAll(e => e.buddyStatus == "Approved");

            for (int i = 0; i < actualBuddies.Count; i++)
            {
                BRADADEX.RemotePlayerData cachedInfo = GetFriendByUUID_GS(actualBuddies[i].playerId);
                // A cached entry with no display name does not stop the new one being added, so
                // that UUID then has two entries; cached entries are never updated.
                if (cachedInfo == null || cachedInfo.displayName == null)
                {
                    mFriendsGS.Add(actualBuddies[i]);
                }
                else
                {
                }
            }
        }

        /// <summary>
        /// Same fallback as GetFriendByBuddyCodeGS when no instance exists.
        /// </summary>
        public static BRADADEX.RemotePlayerData GetFriendByUUID_GS(string uuid)
        {
            if (mInstance == null)
                return new BRADADEX.RemotePlayerData();

            return mInstance.mFriendsGS.Find(e => e.playerId == uuid);
        }
        #endregion
    }
}
