/*
 * Queues popup callbacks with priorities and shows them one at a time, highest priority first,
 * while the main menu screen is up. Other panels add entries through the single pInstance. Update
 * checks a chain of conditions each frame before it takes the top entry and invokes it. After
 * that, nothing more is shown until the popup calls DisableShowiningPopup.
 */
using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using UnityEngine;

namespace SelneRa
{
	/// <summary>
	/// Class called PopupHistoryData. Used to save popup history such as total number time popup shown, popup shown per session and last time the poup was shown.
	/// </summary>
	[Serializable]
	public class PopupHistoryData
	{
		public int mTotalPopupsShown;
		public int mTotalPopupsShownPerSession;
		public DateTime mLastPopupShown = DateTime.MinValue;
	}


	/// <summary>
	/// This class manages user notifications
	/// </summary>
	public class UserNotifyManager : MonoBehaviour
	{
		#region PUBLIC_VARIABLES
		/// <summary>
		/// Seconds to count down after each main menu show before any queued popup can appear.
		/// </summary>
		public float _UserNotifyDelay = 3.0f;
		/// <summary>
		/// Seconds the main menu screen must stay up without a change of screen; the counter
		/// restarts whenever another screen type is active.
		/// </summary>
		public float _MainSreenWaitTime = 1.0f;
		/// <summary>
		/// Inspector default, replaced in Awake by the stored preference only when that preference
		/// key exists.
		/// </summary>
		public bool _ShowAutoPopup;
        #endregion


        public const string SHOW_POPUP_TOGGLE_KEY = "Show_Popup_Toggle_Key";

		#region PRIVATE_VARIABLES

		/// <summary>
		/// Only the first instance to wake is stored; later instances still build their own list
		/// but are never returned by pInstance.
		/// </summary>
		static UserNotifyManager mInstance;
		/// <summary>
		/// The user notify. It show user while user is in the main menu.
		/// </summary>
		float mUserNotifyDelay;

		[Serializable]
		public class UserNotifyData
		{
			public Action _Callback;
			public int _Priority;

			public UserNotifyData(Action callback, int priority)
			{
				_Callback = callback;
				_Priority = priority;
			}
		};

		List<UserNotifyData> mUserNotifyDataList;

		/// <summary>
		/// Set when a callback is invoked and cleared only by DisableShowiningPopup, so at most one
		/// queued popup is open at a time.
		/// </summary>
		bool mIsShowingPopup;

		float mMainScreenCurrentWaitTime;

		#endregion

		#region PUBLIC_METHODS

		public static UserNotifyManager pInstance
		{
			get
			{
				return mInstance;
			}
		}

        void Awake()
        {
            if (mInstance == null)
            {
                mInstance = this;
            }

            mUserNotifyDataList = new List<UserNotifyData>();

            if(PlayerPrefs.HasKey(SHOW_POPUP_TOGGLE_KEY))
            {
                _ShowAutoPopup = Utilities.GetPrefBool(SHOW_POPUP_TOGGLE_KEY, false);
            }
        }

		void Start()
		{
			UiMainMenu.AddListener(OnMainMenuShown);
			UserData.OnFacebookLinkedWithGamesparks += OnFacebookLinkedWithGamesparks;
			TutorialManager.Instance.OnTutorialFinsihed += OnTutorialFinished;
		}

		void OnTutorialFinished(Tutorial obj)
		{
			if(obj.name == "Tutorial_Explore")
			{
				mIsShowingPopup = false;
				// Drops queued entries with priority 1073741824 or higher, clears the showing flag
				// and restarts the delay; after the first match the handler unsubscribes.
				mUserNotifyDataList.RemoveAll(x=> x._Priority >= 1073741824f);
				OnMainMenuShown();
				TutorialManager.Instance.OnTutorialFinsihed -= OnTutorialFinished;
			}
		}

		void OnFacebookLinkedWithGamesparks()
		{
			// Empties the queue and restarts the main screen wait; the handler removes itself so
			// this runs once.
			mUserNotifyDataList = new List<UserNotifyData>();
			mMainScreenCurrentWaitTime = 0;
			UserData.OnFacebookLinkedWithGamesparks -= OnFacebookLinkedWithGamesparks;
		}

		void OnMainMenuShown()
		{
			mUserNotifyDelay = _UserNotifyDelay;
		}

		public void AddUserNotifyActionList(Action callback, int priority)
		{
			// An entry with the same callback and the same priority is ignored, but the same
			// callback with a different priority is queued again.
			for(int i = 0; i < mUserNotifyDataList.Count; i++)
			{
				if(mUserNotifyDataList[i]._Callback == callback && mUserNotifyDataList[i]._Priority == priority)
				{
					// prevent duplicate function call with same priority.
					return;
				}
			}

			mUserNotifyDataList.Add(new UserNotifyData(callback, priority));
			// The ascending sort keeps the highest priority at the end, where Update takes entries
			// from. Example: priorities 0, 5 and 2 sort to 0, 2, 5, so 5 shows first.
			mUserNotifyDataList.Sort((a, b)=>
			{
				return a._Priority.CompareTo(b._Priority);
			});
		}
		#endregion

		#region PRIVATE_METHODS

		public void DisableShowiningPopup()
		{
			mIsShowingPopup = false;
		}

		void Update()
		{
			if(!TutorialManager.Instance.IsTutorialComplete("Tutorial_Explore"))
			{
				return;
			}

            if (!_ShowAutoPopup)
            {
                return;
            }
			if(GuiPanel._ExclusiveCount > 0)
			{
				return;
			}

			if(UIButton.pBlockEvents)
			{
				return;
			}

			if(GuiSingleton<UiMainMenu>.Instance.pEndScreenType != UiMainMenu.MainScreenType.MAINMENU)
			{
				// Leaving the main menu restarts this wait, while the delay countdown keeps its
				// value.
				mMainScreenCurrentWaitTime = 0;
				return;
			}

			mUserNotifyDelay -= Time.deltaTime;
			if(mUserNotifyDelay >= 0)
			{
				return;
			}

			if(mIsShowingPopup)
			{
				return;
			}

			if(mUserNotifyDataList.Count <= 0)
			{
				return;
			}

			// Grows only on frames that passed every earlier check; with the default of 1.0, more
			// than one second of such frames is needed.
			if(mMainScreenCurrentWaitTime <= _MainSreenWaitTime)
			{
				mMainScreenCurrentWaitTime += Time.deltaTime;
				return;
			}

			UserNotifyData data = mUserNotifyDataList[mUserNotifyDataList.Count - 1];
			mUserNotifyDataList.Remove(data);

			// The entry is removed even when its callback is null; the flag then stays clear, so
			// the next entry can show on a later frame.
			if(data != null && data._Callback != null)
			{
				mIsShowingPopup = true;
				data._Callback();
			}
		}
		#endregion
    }//class
}//namespace
