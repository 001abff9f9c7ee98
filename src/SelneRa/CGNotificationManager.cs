/*
 * Polls friend requests, offline challenges, online-friend status and version updates while the
 * user is logged in, turns the results into Notification entries, and shows them one at a time as
 * panels. Refresh starts the fetches and counts pending replies in mLoadingCount, and each
 * callback decrements it. Update shows the next entry only once that count is zero or below, the
 * queue is non-empty and no panel is open. Entries are merged by type and kept sorted by
 * descending _Priority, so index 0 is shown next. Show registers each open panel, and
 * OnNotificationDone removes it, drops its queue entry and shows the next.
 */
using System;
using System.Collections.Generic;
using SelneRa.Gameplay.Achievements;
using SelneRa.Networking;
using BRADADEX.WebService;
using UnityEngine;

namespace SelneRa
{
	public class CGNotificationManager : Singleton<CGNotificationManager>
	{
		/// <summary>
		/// Raised with the count of idle, unexpired challenges after each successful challenge
		/// fetch.
		/// </summary>
		public event Action<int> OnUpdateChallengesCount;
		/// <summary>
		/// Raised with the number of pending friend requests held in the shared request list.
		/// </summary>
		public event Action<int> OnUpdateBuddyRequestCount;

		/// <summary>
		/// Seconds between automatic Refresh calls; OnConfigUpdated replaces it from the config key
		/// FriendListUpdateFrequency.
		/// </summary>
		public float _UpdateFrequency = 10f;

		private float mElapsedTime;
		/// <summary>
		/// Number of fetches started by Refresh whose replies have not arrived yet; Update holds
		/// back the queue while it is above zero.
		/// </summary>
		private int mLoadingCount;
		/// <summary>
		/// Pending entries, sorted so the highest _Priority is first. There is at most one entry
		/// per type, except FRIEND_REQUEST, which can be added again.
		/// </summary>
		private List<Notification> mNotificationQueue = new List<Notification>();
		/// <summary>
		/// Panels currently on screen; while this holds any panel, no further entry is shown.
		/// </summary>
		private List<NotificationsBase> mNotifications = new List<NotificationsBase>();
		/// <summary>
		/// IDs of idle challenges already announced, so later polls do not announce them again; the
		/// list below does the same for completed challenges.
		/// </summary>
		private List<string> mNotificationChallenges = new List<string>();
		private List<string> mNotificationChallengesCompleted = new List<string>();
		private List<CGPlayerInfo> mFriendRequests = new List<CGPlayerInfo>();
		/// <summary>
		/// Shared with queued FRIEND_REQUEST notifications, which reference this list rather than a
		/// copy.
		/// </summary>
		private List<BRADADEX.RemotePlayerData> mFriendRequestsCG = new List<BRADADEX.RemotePlayerData>();

		private VersionUpdateInfo mUpdateInfo = null;

		public int pLoadingCount { get { return mLoadingCount; } set { mLoadingCount = value; } }

		private void Awake()
		{
			RegisterSingleton(this);
		}

		private void Start()
		{
			// Applies the current config once, then follows later config updates.
			OnConfigUpdated();
			GameDataConfig.OnConfigVariablesUpdated += OnConfigUpdated;
			FriendManager.OnlineFriendsEvent += HandleOnOnlineFriendsUpdated;
			// Closing the reward-bag panel triggers an immediate Refresh.
			SelneRa.SoccerHeroes.UI.Bag.UiRewardsBagScreen.OnOpenBagPanelClosed += (inBag) => { Refresh(); };
		}

		void OnConfigUpdated()
		{
			_UpdateFrequency = GameDataConfig.GetFloat("FriendListUpdateFrequency", 10f);
		}

		private void Update()
		{
			if (!UserData.pLoggedIn)
				return;

			// mElapsedTime is reset inside Refresh, so with the default 10 s frequency a refresh
			// runs about every ten seconds of logged-in time.
			mElapsedTime += Time.deltaTime;
			if (mElapsedTime >= _UpdateFrequency)
			{
				Refresh();
            }

            // Waits for all fetches from the last Refresh, and for any open panel to close, before
            // showing the next entry.
            if (mLoadingCount <= 0 && mNotificationQueue.Count > 0 && mNotifications.Count == 0 )
            {
                ShowNextNotificationGS();
			}
		}

		private void ShowNextNotification()
		{
			// Only the head of the queue is considered, and only when no panel is open.
			if(mNotifications.Count == 0 && mNotificationQueue.Count > 0)
			{
				// Shown when the friend manager allows notifications, or when the entry is flagged
				// to ignore the no-show zone and no match is running.
				if (FriendManager.pCanShowNotification || (mNotificationQueue[0]._IgnoreNoShowZone && !MatchLogic.pIsMatchOngoing))
				{
					if (mNotificationQueue[0]._Type == NotificationType.ONLINE_CHALLENGE)
					{
						UiFriendChallengeNotification friendChallenge = (UiFriendChallengeNotification)Show("Panel - Notification-ChallengeRecived");
						if(friendChallenge != null)
						{
							friendChallenge.UpdateNotifyData(mNotificationQueue[0]);
						}
					}
					else if (mNotificationQueue[0]._Type == NotificationType.ONLINE_FRIENDS)
					{
						UiFriendOnlineNotification onlineFriend = (UiFriendOnlineNotification)Show("Panel - FriendOnlineNotification");
						if(onlineFriend != null)
						{
							// Single-friend entries show the profile picture, and multi-friend
							// entries the group sprite.
							onlineFriend._ProfilePic.gameObject.SetActive(mNotificationQueue[0]._Players.Count == 1);
							onlineFriend._MultipleFriendsSprite.SetActive(mNotificationQueue[0]._Players.Count > 1);
							onlineFriend.Init(mNotificationQueue[0]);
						}
					}
					else if (mNotificationQueue[0]._Type == NotificationType.OFFLINE_CHALLENGES)
					{
						UiOfflineChallengeNotification challengeInfo = (UiOfflineChallengeNotification)Show("Panel - OfflineChallengeNotification");
						if(challengeInfo != null)
						{
							challengeInfo.Init(mNotificationQueue[0]);
						}
					}
					else if (mNotificationQueue[0]._Type == NotificationType.FRIEND_REQUEST)
					{
						UiFriendRequestNotification friendRequestNotification = (UiFriendRequestNotification)Show("Panel - Notification-FriendRequest");
						if(friendRequestNotification != null)
						{
							// Lets the panel report a handled request so it is dropped from
							// mFriendRequests.
							friendRequestNotification.OnUpdateFriendRequest += HandleOnUpdateFriendRequests;
							friendRequestNotification.Init(mNotificationQueue[0]);
						}
					}
					else if (mNotificationQueue[0]._Type == NotificationType.VERSION_UPDATE)
					{
						UiInboxNotification inbox = (UiInboxNotification)Show("Panel - NotificationInbox");
						if(inbox != null)
						{
							inbox.Init(mNotificationQueue[0]);
						}
					}
				}
			}
		}

		/// <summary>
		/// Loads the panel prefab by resource name, creates it under the GUI root, registers it as
		/// open and starts its show animation with a sound. If the prefab is not found it returns
		/// null and changes nothing, which the callers' null checks handle.
		/// </summary>
		public static NotificationsBase Show(string prefabName)
		{
			GameObject prefab = ResourceManager.LoadFromResources<GameObject>(prefabName);
			NotificationsBase panel = null;
			if(prefab != null)
			{
				panel = Utilities.Instantiate<NotificationsBase>(prefab, prefabName, GuiManager.Instance._Root.transform);
				Singleton<CGNotificationManager>.Instance.mNotifications.Add(panel);
				panel.OpenNotification();
				AudioController.PlaySFX("Whoosh_Small");
			}
			return panel;
		}

		public static void OnNotificationDone(NotificationsBase notification)
		{
			// Drops the closed panel and the queue entry it was showing, then tries the next entry
			// right away instead of waiting for Update.
			Singleton<CGNotificationManager>.Instance.mNotifications.Remove(notification);
			if(Singleton<CGNotificationManager>.Instance.mNotificationQueue.Count > 0)
			{
				Singleton<CGNotificationManager>.Instance.mNotificationQueue.Remove(notification._Notification);
			}
            Singleton<CGNotificationManager>.Instance.ShowNextNotificationGS();
		}

		public static void HideAll()
		{
			// Each open panel plays its close animation; its own close handling removes it from
			// mNotifications once done.
			for(int i = 0; i < Singleton<CGNotificationManager>.Instance.mNotifications.Count; ++i)
			{
				Singleton<CGNotificationManager>.Instance.mNotifications[i].CloseNotification();
			}
		}

		public void Refresh()
		{
			mElapsedTime = 0f;
			// The counter restarts at zero and is raised once per fetch that will reply: two
			// always, three when PWFModeManager is present. UpdateFriendList and
			// CheckForVersionUpdate add nothing to it.
			mLoadingCount = 0;
			mLoadingCount++;
			GSBuddySystem.GetBuddies(OnGetBuddyRequestsGS);
			mLoadingCount++;
			WSChallengeSystem.GetChallenges(OnGetChallenges);
			if(PWFModeManager.pInstance != null)
			{
				mLoadingCount++;
				PWFModeManager.pInstance.CheckForOnlineChallenge();
			}
			UpdateFriendList();
			CheckForVersionUpdate();
		}

		private void CheckForVersionUpdate()
		{
			// mUpdateInfo is filled by the ref call; once it is set this check is skipped, so the
			// update entry is queued at most once per manager.
			if (mUpdateInfo == null && ProductVersionController.IsNewVersionAvailable(ref mUpdateInfo))
			{
				Notification notification = new Notification();
				notification._Type = NotificationType.VERSION_UPDATE;
				notification._ChallengeText = string.Format(Localization.Get("new_update_available"), mUpdateInfo.Version.ToString());
				notification._Priority = 50;
				AddToNotificationQueue(notification);
			}
		}

		public void UpdateFriendList()
		{
			if(Application.isEditor || CGMultiplayerManager.pIsConnected)
			{
				if (CGMultiplayerManager.pIsInRoom)
					return;

				if (FriendManager.pInstance != null && FriendManager.pInstance.pFriends != null && FriendManager.pInstance.pFriends.Count > 0)
				{
					CGMultiplayerManager.FetchFriendsStatus(FriendManager.pInstance.GetFriendBuddyIds().ToArray());
				}
			}
		}

		private void OnGetBuddyRequests(WebServiceEvent inEvent, string inData, object inUserData)
		{
			if (inEvent == WebServiceEvent.COMPLETE)
			{
				int count = 0;
				// Plain true or false replies carry no request list and leave count at 0; only
				// other replies are parsed.
				if (!Utilities.Equals(inData, "false") && !Utilities.Equals(inData, "true"))
				{
					try
					{

						CGPlayerInfo[] requests = ExtensionMethods.FromJson<CGPlayerInfo[]>(inData);
						Notification notification = new Notification();
						notification._Type = NotificationType.FRIEND_REQUEST;
						// Requests are merged into mFriendRequests by _BuddyCode, so a repeat poll
						// does not add the same request twice.
						foreach(var info in requests)
						{
							if (mFriendRequests.Find(e => e._BuddyCode == info._BuddyCode) != null)
								continue;
							mFriendRequests.Add(info);
						}
						notification._Players = mFriendRequests;
						notification._Priority = 60;
						AddToNotificationQueue(notification);
						count = mFriendRequests.Count;

					}
					catch (Exception exc)
					{
						CGDebug.LogException(exc);
					}
				}

				if(OnUpdateBuddyRequestCount != null)
					OnUpdateBuddyRequestCount(count);
				
			}
			// Both success and error count as the reply having arrived.
			if (inEvent == WebServiceEvent.COMPLETE || inEvent == WebServiceEvent.ERROR)
			{
				mLoadingCount--;
			}
		}

		private void HandleOnUpdateFriendRequests(CGPlayerInfo inPlayer)
		{
			if(inPlayer != null)
			{
				mFriendRequests.Remove(inPlayer);
			}
		}

		private void OnGetChallenges(WebServiceEvent inEvent, string inData, object inUserData)
		{
			if (inEvent == WebServiceEvent.COMPLETE)
			{
				int count = 0;
				int countUnseen = 0;
				int countCompleted = 0;
				string firstName = string.Empty;
				string firstId = string.Empty;
				string firstCompletedName = string.Empty;
				string firstCompletedId = string.Empty;


				CGChallengeData[] challenges = ExtensionMethods.FromJson<CGChallengeData[]>(inData);
				if(challenges != null)
				{
					foreach(CGChallengeData challenge in challenges)
					{
						// Challenges from blocked players and expired challenges are skipped
						// entirely and add to no count.
						if(FriendManager.IsBlocked(challenge.Challenger))
						{
							continue;
						}
						if (challenge.HasExpired())
							continue;
						if (challenge.State == CGChallengeData.ChallengeState.Idle)
						{
							// Idle challenges count toward the total even when already announced;
							// only new, incomplete ones count as unseen and are recorded.
							if(!mNotificationChallenges.Contains(challenge.ChallengeID) && !challenge.IsComplete())
							{
								countUnseen++;
								// Overwritten on each unseen match, so these keep the last one;
								// they are only used when exactly one challenge is unseen.
								firstName = challenge.ChallengerName;
								firstId = challenge.ChallengeOwnerUUID;
								mNotificationChallenges.Add(challenge.ChallengeID);
							}
							count++;
						}
						else if(challenge.State == CGChallengeData.ChallengeState.Completed)
						{
							if (!mNotificationChallengesCompleted.Contains(challenge.ChallengeID))
							{
								countCompleted++;
								firstCompletedName = challenge.OpponentName;
								firstCompletedId = challenge.Challenger;
								mNotificationChallengesCompleted.Add(challenge.ChallengeID);
							}
						}

					}
				}
				// An idle, unexpired host challenge adds one to the total but is never announced
				// here.
				CGChallengeData hostChallenge = HostChallengeSystem.GetHostChallenge();
				if (hostChallenge != null && hostChallenge.State == CGChallengeData.ChallengeState.Idle)
				{
					if (!hostChallenge.HasExpired())
						count++;
				}

				if(countUnseen > 0)
				{
					string banner = string.Empty;
					// Example: one unseen challenge gives the single-name banner with its ID.
					// Three give the count banner with the ID cleared, so the panel refers to no
					// single challenge.
					if(countUnseen == 1)
					{
						banner = string.Format(Localization.Get("challenge_notification_one"), firstName);
					}
					else if( countUnseen > 1)
					{
						firstId = string.Empty;
						banner = string.Format(Localization.Get("challenge_notification_more"), countUnseen);
					}
					Notification notification = new Notification();
					notification._Type = NotificationType.OFFLINE_CHALLENGES;
					notification._ChallengeID = firstId;
					notification._ChallengeText = banner;
					notification._Priority = 70;
					AddToNotificationQueue(notification);
				}

				if(countCompleted > 0)
				{
					string completedBanner = string.Empty;
					if(countCompleted == 1)
					{
						completedBanner = string.Format(Localization.Get("competed_challenge_notification_one"), firstCompletedName);
					}
					else if(countCompleted > 1)
					{
						firstCompletedId = string.Empty;
						completedBanner = string.Format(Localization.Get("completed_challenge_notification_more"), countCompleted);
					}
					// This has the same type as the unseen-challenge entry. If both are queued in
					// one call, AddToNotificationQueue copies this ID and text onto the existing
					// entry, whose priority stays 70.
					Notification notification = new Notification();
					notification._Type = NotificationType.OFFLINE_CHALLENGES;
					notification._ChallengeID = firstCompletedId;
					notification._ChallengeText = completedBanner;
					notification._Priority = 65;
					AddToNotificationQueue(notification);
				}
				if(OnUpdateChallengesCount != null)
					OnUpdateChallengesCount(count);
			}
			if (inEvent == WebServiceEvent.COMPLETE || inEvent == WebServiceEvent.ERROR)
			{
				mLoadingCount--;
			}
		}

		private void HandleOnAchievementCompleted(CGAchievementData data)
		{
			Debug.LogError("achievement Data : "+ data.id);
			if(data == null)
				return;
			CGAchievementConfig[] configs =	CGAchievementManager.pAchievements;
			if(configs == null)
				return;

			Notification notification = new Notification();
			for (int i = 0; i < configs.Length; i++)
			{
				if (data.id == configs[i].id)
				{
					CGAchievementConfig config = CGAchievementManager.GetAchievementConfig(data.id);
					if (data.banner_text != null)
					{
						// data.index is treated as one-based: index 1 reads config.count[0].
						notification._ChallengeText = data.banner_text.Replace("{X}",config.count[data.index-1].ToString());
					}
					// Both sides of the text use the same value, giving a form such as 5/5.
					notification._ChallengeID = config.count[data.index - 1] + "/" + config.count[data.index - 1];
					notification._TexturePath = configs[i].icon;
					break;
				}
			}
			notification._Type = NotificationType.ACHIEVEMENT_COMPLETE_IN_UI;
			notification._Priority = 90;
			notification._IgnoreNoShowZone = true;
			AddToNotificationQueue(notification);
		}

		private void HandleOnOnlineFriendsUpdated(List<CGPlayerInfo> statusUpdated)
		{

			// A single update queues the friend only if online, unblocked and not busy; an offline
			// friend is instead removed from the queued online entry.
			if(statusUpdated.Count == 1)
			{
				if (statusUpdated[0]._IsOnline && !statusUpdated[0].pIsBlocked && !statusUpdated[0]._IsBusy)
				{
					Notification notifcation = new Notification();
					notifcation._Players = statusUpdated;
					notifcation._Type = NotificationType.ONLINE_FRIENDS;
					notifcation._Priority = 80;
					AddToNotificationQueue(notifcation);
				}
				else if (!statusUpdated[0]._IsOnline)
				{
					Notification notification = new Notification();
					notification._Players = statusUpdated;
					notification._Type = NotificationType.ONLINE_FRIENDS;
					RemoveNotificationFromQueue(notification);
				}
			}
			else if ( statusUpdated.Count > 1)
			{
				// For several updates the busy flag is not checked. Online unblocked players are
				// queued, and offline unblocked players are removed.
				int onlineCount = statusUpdated.FindAll(e => e._IsOnline && !e.pIsBlocked).Count;
				if (onlineCount > 0)
				{
					Notification notifcation = new Notification();
					notifcation._Players = statusUpdated.FindAll(e => e._IsOnline && !e.pIsBlocked);
					notifcation._Type = NotificationType.ONLINE_FRIENDS;
					notifcation._Priority = 80;
					AddToNotificationQueue(notifcation);
				}
				onlineCount = 0;
				onlineCount = statusUpdated.FindAll(e => !e._IsOnline && !e.pIsBlocked).Count;
				if( onlineCount > 0)
				{
					Notification notification = new Notification();
					notification._Players = statusUpdated.FindAll(e=> !e._IsOnline  && !e.pIsBlocked);
					notification._Type = NotificationType.ONLINE_FRIENDS;
					RemoveNotificationFromQueue(notification);
				}
			}
			// Refresh resets mLoadingCount and counts its own fetches; this handler then lowers
			// that count by one.
			Refresh();
			mLoadingCount--;

		}

		public void RemoveNotificationFromQueue(Notification inNotification)
		{
			if ( mNotificationQueue != null && mNotificationQueue.Count > 0)
			{
				// Matches by type only; the argument serves as a template whose _Players are
				// removed by _UUID.
				Notification foundNotification = mNotificationQueue.Find(p => p._Type == inNotification._Type);
				if (foundNotification != null)
				{
					// Only ONLINE_FRIENDS entries are trimmed, and an entry left with no players
					// is removed. Example: with A and B queued, a template holding B leaves A; a
					// second template holding A removes the entry.
					if (foundNotification._Type == NotificationType.ONLINE_FRIENDS && foundNotification._Players != null)
					{
						for (int i = 0; i < inNotification._Players.Count; ++i)
						{
							CGPlayerInfo foundPlayer = foundNotification._Players.Find(p => p._UUID == inNotification._Players[i]._UUID);
							if (foundPlayer != null)
							{
								foundNotification._Players.Remove(foundPlayer);
							}
						}
                        if(foundNotification._Players.Count == 0)
                        {
							mNotificationQueue.Remove(foundNotification);
                        }
					}
				}
			}
		}

		public void AddToNotificationQueue(Notification inNotification)
		{
			// Null entries and entries of type NONE are ignored.
			if(inNotification != null && inNotification._Type != NotificationType.NONE)
			{
				Notification foundNotification = mNotificationQueue.Find(p => p._Type == inNotification._Type);
				if(foundNotification != null)
				{
					// Online friends append their players, offline challenges take the new ID and
					// text, online challenges take the new arena, room and players, and friend
					// requests are queued as a separate entry. For any other type already queued,
					// the new entry is dropped and the queued one kept.
					if(foundNotification._Type == NotificationType.ONLINE_FRIENDS)
					{
						foundNotification._Players.AddRange(inNotification._Players);
					}
					else if(foundNotification._Type == NotificationType.OFFLINE_CHALLENGES)
					{
						foundNotification._ChallengeID = inNotification._ChallengeID;
						foundNotification._ChallengeText = inNotification._ChallengeText;
					}
					else if(foundNotification._Type == NotificationType.ONLINE_CHALLENGE)
					{
						foundNotification._Arena = inNotification._Arena;
						foundNotification._RoomToJoin = inNotification._RoomToJoin;
						foundNotification._Players = inNotification._Players;
					}
					else if(foundNotification._Type == NotificationType.FRIEND_REQUEST)
					{
						mNotificationQueue.Add(inNotification);
					}
				}
				else
				{
					mNotificationQueue.Add(inNotification);
				}
				// Sorted descending by _Priority so index 0 is shown first. List.Sort is not
				// stable, so entries of equal priority may change order.
				mNotificationQueue.Sort((x,y) => y._Priority.CompareTo(x._Priority));
			}
		}

		#region GS_Related
		private void OnGetBuddyRequestsGS(List<BRADADEX.RemotePlayerData> players)
		{
			if (players == null)
				return;
			int count = 0;
			// Only players whose buddyStatus is Pending count as requests; with none, the reply is
			// counted and nothing is queued.
			BRADADEX.RemotePlayerData[] friendRequests = players.FindAll
			(
				e => e.buddyStatus == "Pending"
			).ToArray();
			if (friendRequests.Length <= 0)
			{
				mLoadingCount--;
				return;
			}
			Notification notification = new Notification();
			notification._Type = NotificationType.FRIEND_REQUEST;
			foreach (var info in friendRequests)
			{
				// The notification shares this same list; a request already listed by an earlier poll is not
				// added again.
				if (!mFriendRequestsCG.Exists(e => e.playerId == info.playerId))
					mFriendRequestsCG.Add(info);
			}
			// Because _PlayersGS points at mFriendRequestsCG, later additions to and removals from
			// that list show up in every queued request entry.
			notification._PlayersGS = mFriendRequestsCG;
			notification._Priority = 60;
			AddToNotificationQueueGS(notification);
			count = mFriendRequestsCG.Count;
			if (OnUpdateBuddyRequestCount != null)
				OnUpdateBuddyRequestCount(count);
			mLoadingCount--;

		}

		private void HandleOnUpdateFriendRequestsGS(BRADADEX.RemotePlayerData inPlayer)
		{
			// Removing a player from mFriendRequestsCG also removes them from queued request
			// entries, since those share the list.
			if (inPlayer.displayName != null)
			{
				mFriendRequestsCG.Remove(inPlayer);
			}
		}

		/// <summary>
		/// Follows the same head-of-queue rule as ShowNextNotification, but uses the GS
		/// initialisers and also handles pending-achievement entries.
		/// </summary>
		private void ShowNextNotificationGS()
		{
			if (mNotifications.Count == 0 && mNotificationQueue.Count > 0)
			{
				if (FriendManager.pCanShowNotification || (mNotificationQueue[0]._IgnoreNoShowZone && !MatchLogic.pIsMatchOngoing))
				{
					if (mNotificationQueue[0]._Type == NotificationType.ONLINE_CHALLENGE)
					{
						UiFriendChallengeNotification friendChallenge = (UiFriendChallengeNotification)Show("Panel - Notification-ChallengeRecived");
						if (friendChallenge != null)
						{
							friendChallenge.UpdateNotifyDataGS(mNotificationQueue[0]);
						}
					}
					else if (mNotificationQueue[0]._Type == NotificationType.ONLINE_FRIENDS)
					{
						UiFriendOnlineNotification onlineFriend = (UiFriendOnlineNotification)Show("Panel - FriendOnlineNotification");
						if (onlineFriend != null)
						{
							onlineFriend._ProfilePic.gameObject.SetActive(mNotificationQueue[0]._Players.Count == 1);
							onlineFriend._MultipleFriendsSprite.SetActive(mNotificationQueue[0]._Players.Count > 1);
							onlineFriend.InitGS(mNotificationQueue[0]);
						}
					}
					else if (mNotificationQueue[0]._Type == NotificationType.OFFLINE_CHALLENGES)
					{
						UiOfflineChallengeNotification challengeInfo = (UiOfflineChallengeNotification)Show("Panel - OfflineChallengeNotification");
						if (challengeInfo != null)
						{
							challengeInfo.Init(mNotificationQueue[0]);
						}
					}
					else if (mNotificationQueue[0]._Type == NotificationType.FRIEND_REQUEST)
					{
						UiFriendRequestNotification friendRequestNotification = (UiFriendRequestNotification)Show("Panel - Notification-FriendRequest");
						if (friendRequestNotification != null)
						{
							friendRequestNotification.OnUpdateFriendRequestGS += HandleOnUpdateFriendRequestsGS;
							friendRequestNotification.InitGS(mNotificationQueue[0]);
						}
					}
					else if (mNotificationQueue[0]._Type == NotificationType.VERSION_UPDATE)
					{
						UiInboxNotification inbox = (UiInboxNotification)Show("Panel - NotificationInbox");
						if (inbox != null)
						{
							inbox.Init(mNotificationQueue[0]);
						}
					}
					else if (mNotificationQueue[0]._Type == NotificationType.PENDING_ACHIVEMENTS_NOTIFICATION)
					{
						UiAchievementsPendingNotification pendingAchievements = (UiAchievementsPendingNotification)Show("Panel - Notification-AchievementsPending");
						if (pendingAchievements != null)
						{
							pendingAchievements.Init(mNotificationQueue[0]);
						}
					}
				}
			}

		}

		/// <summary>
		/// Merges the same way as AddToNotificationQueue, but online-friend and online-challenge
		/// merges use _PlayersGS.
		/// </summary>
		public void AddToNotificationQueueGS(Notification inNotification)
		{
			if (inNotification != null && inNotification._Type != NotificationType.NONE)
			{
				Notification foundNotification = mNotificationQueue.Find(p => p._Type == inNotification._Type);
				if (foundNotification != null)
				{
					if (foundNotification._Type == NotificationType.ONLINE_FRIENDS)
					{
						foundNotification._PlayersGS.AddRange(inNotification._PlayersGS);
					}
					else if (foundNotification._Type == NotificationType.OFFLINE_CHALLENGES)
					{
						foundNotification._ChallengeID = inNotification._ChallengeID;
						foundNotification._ChallengeText = inNotification._ChallengeText;
					}
					else if (foundNotification._Type == NotificationType.ONLINE_CHALLENGE)
					{
						foundNotification._Arena = inNotification._Arena;
						foundNotification._RoomToJoin = inNotification._RoomToJoin;
						foundNotification._PlayersGS = inNotification._PlayersGS;
					}
					else if (foundNotification._Type == NotificationType.FRIEND_REQUEST)
					{
						mNotificationQueue.Add(inNotification);
					}
				}
				else
				{
					mNotificationQueue.Add(inNotification);
				}
				mNotificationQueue.Sort((x, y) => y._Priority.CompareTo(x._Priority));
			}
		}
		#endregion
	}

}
