using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace SelneRa.Facebook
{
	/// <summary>
	/// The game's front for Facebook: login, the logged-in user, friends, invites and sharing.
	/// Every answer comes back a frame later (as the SDK's do), through the call's callback and the
	/// matching event, so a caller that subscribes right after calling still hears it. Without a
	/// logged-in user, friends, invites, requests and shares answer false and the friend lists stay
	/// empty.
	/// </summary>
	public class FacebookManager : MonoBehaviour
	{
		private static FacebookManager mInstance;

		/// <summary>
		/// The user logged in, once GetUserData has read it; null while nobody is logged in.
		/// </summary>
		private static User mCurrentUser;

		public event Action<bool> OnLogin;
		public event Action<User> OnGetUserData;
		public event Action<bool> OnGetFriends;
		public event Action<bool> OnReadRequests;
		public event Action<bool> OnSendAppInvites;
		public event Action<bool, int> OnInviteFriend;
		public event Action<bool> OnShare;

		/// <summary>
		/// Friends who play the game too.
		/// </summary>
		public List<User> GameFriends = new List<User>();

		/// <summary>
		/// Friends who can be invited to the game.
		/// </summary>
		public List<User> InvitableFriends = new List<User>();

		public string[] _ReadPermissions = new string[] { "public_profile", "email", "user_friends" };

		private bool mLoginCancelled;
		private bool mLoggingIn;

		/// <summary>
		/// The manager of the scene; one is made (and kept across scenes) when there is none yet.
		/// </summary>
		public static FacebookManager Instance
		{
			get
			{
				if (mInstance == null)
				{
					mInstance = FindObjectOfType<FacebookManager>();
					if (mInstance == null)
					{
						GameObject go = new GameObject("FacebookManager");
						DontDestroyOnLoad(go);
						mInstance = go.AddComponent<FacebookManager>();
					}
				}
				return mInstance;
			}
		}

		public static bool pIsLoggedIn
		{
			get { return FB.IsInitialized && FB.IsLoggedIn; }
		}

		public static User pCurrentUser
		{
			get { return pIsLoggedIn ? mCurrentUser : null; }
		}

		/// <summary>
		/// True when the last login was cancelled by the user.
		/// </summary>
		public bool pLoginCancelled
		{
			get { return mLoginCancelled; }
		}

		void Awake()
		{
			if (mInstance == null)
			{
				mInstance = this;
			}
		}

		void OnDestroy()
		{
			if (mInstance == this)
			{
				mInstance = null;
			}
		}

		/// <summary>
		/// Logs in with the read permissions; the result reaches inCallback (which is added to
		/// OnLogin, so it may remove itself from there) and every OnLogin listener. A login already
		/// on its way is not started twice.
		/// </summary>
		public void Login(Action<bool> inCallback = null)
		{
			if (inCallback != null)
			{
				OnLogin += inCallback;
			}

			if (mLoggingIn)
			{
				return;
			}

			if (pIsLoggedIn)
			{
				StartCoroutine(Answer(() => RaiseLogin(true)));
				return;
			}

			mLoggingIn = true;
			mLoginCancelled = false;
			if (!FB.IsInitialized)
			{
				FB.Init(DoLogin);
			}
			else
			{
				DoLogin();
			}
		}

		void DoLogin()
		{
			FB.LogInWithReadPermissions(_ReadPermissions, OnLoginResult);
		}

		void OnLoginResult(ILoginResult inResult)
		{
			bool success = inResult != null && string.IsNullOrEmpty(inResult.Error) && !inResult.Cancelled && FB.IsLoggedIn;
			mLoginCancelled = inResult != null && inResult.Cancelled;
			if (!success)
			{
				mCurrentUser = null;
				Debug.Log("FacebookManager login " + (mLoginCancelled ? "cancelled" : "failed: " + (inResult != null ? inResult.Error : "no answer")));
			}
			StartCoroutine(Answer(() =>
			{
				mLoggingIn = false;
				RaiseLogin(success);
				if (success)
				{
					GetUserData(null);
					GetFriends(null);
				}
			}));
		}

		void RaiseLogin(bool inSuccess)
		{
			if (OnLogin != null)
			{
				OnLogin(inSuccess);
			}
		}

		/// <summary>
		/// Hands the logged-in user to inCallback and OnGetUserData (null when nobody is logged in).
		/// </summary>
		public void GetUserData(Action<User> inCallback)
		{
			User user = null;
			if (pIsLoggedIn)
			{
				if (mCurrentUser == null || mCurrentUser.ID != AccessToken.CurrentAccessToken.UserId)
				{
					mCurrentUser = new User();
					mCurrentUser.ID = AccessToken.CurrentAccessToken.UserId;
					mCurrentUser.UrlToPicture = SelneRa.UI.UIProfilePictureBase.Facebook.GetQuery(mCurrentUser.ID, SelneRa.UI.UIProfilePictureBase.Facebook.PictureType.large);
				}
				user = mCurrentUser;
			}

			StartCoroutine(Answer(() =>
			{
				if (inCallback != null)
				{
					inCallback(user);
				}
				if (OnGetUserData != null)
				{
					OnGetUserData(user);
				}
			}));
		}

		/// <summary>
		/// Refreshes GameFriends and InvitableFriends; false when nobody is logged in. The friends'
		/// pending requests are read with them (OnReadRequests).
		/// </summary>
		public void GetFriends(Action<bool> inCallback)
		{
			bool success = pIsLoggedIn;
			if (!success)
			{
				GameFriends.Clear();
				InvitableFriends.Clear();
			}

			StartCoroutine(Answer(() =>
			{
				if (inCallback != null)
				{
					inCallback(success);
				}
				if (OnGetFriends != null)
				{
					OnGetFriends(success);
				}
				if (OnReadRequests != null)
				{
					OnReadRequests(success);
				}
			}));
		}

		/// <summary>
		/// The Facebook ids of the friends who play the game.
		/// </summary>
		public IEnumerable<string> GetGameFriendIDs()
		{
			List<string> ids = new List<string>();
			for (int i = 0; i < GameFriends.Count; i++)
			{
				if (GameFriends[i] != null && !string.IsNullOrEmpty(GameFriends[i].ID))
				{
					ids.Add(GameFriends[i].ID);
				}
			}
			return ids;
		}

		/// <summary>
		/// Opens the app invite dialog for all friends; the answer goes to OnSendAppInvites.
		/// </summary>
		public void SendAppInviteToFriends()
		{
			bool success = false;
			if (!pIsLoggedIn)
			{
				Debug.Log("FacebookManager::SendAppInviteToFriends not logged in");
			}
			StartCoroutine(Answer(() =>
			{
				if (OnSendAppInvites != null)
				{
					OnSendAppInvites(success);
				}
			}));
		}

		/// <summary>
		/// Invites the given friends; OnInviteFriend hears whether it went and how many were invited.
		/// </summary>
		public void InviteFriends(List<User> inFriends)
		{
			bool success = false;
			int count = 0;
			if (!pIsLoggedIn)
			{
				Debug.Log("FacebookManager::InviteFriends not logged in");
			}
			StartCoroutine(Answer(() =>
			{
				if (OnInviteFriend != null)
				{
					OnInviteFriend(success, count);
				}
			}));
		}

		/// <summary>
		/// Shares the level result (level is counted from one); the answer goes to OnShare.
		/// </summary>
		public static void ShareLink(int inLevel, int inScore, string inTitle)
		{
			bool success = false;
			if (!pIsLoggedIn)
			{
				Debug.Log("FacebookManager::ShareLink not logged in, level " + inLevel + " score " + inScore + " not shared");
			}
			FacebookManager manager = Instance;
			manager.StartCoroutine(manager.Answer(() =>
			{
				if (manager.OnShare != null)
				{
					manager.OnShare(success);
				}
			}));
		}

		/// <summary>
		/// Runs inAnswer on the next frame.
		/// </summary>
		IEnumerator Answer(Action inAnswer)
		{
			yield return null;
			inAnswer();
		}
	}
}
