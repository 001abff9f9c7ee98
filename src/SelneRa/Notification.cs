/*
 * Holds the data for one queued notification and the base panel behaviour that shows it. A panel
 * plays its show animation; when that ends a hold timer starts, and when the timer runs out the
 * close animation plays. When the close animation ends, the panel reports to
 * CGNotificationManager.OnNotificationDone, stops listening to the animator and destroys itself.
 * Start must subscribe OnAnimEnds to the animator for this chain to run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using BRADADEX;
namespace SelneRa
{
	[System.Serializable]
	public class Notification
	{
		public string _ChallengeID = string.Empty;
		public string _ChallengeText = string.Empty;
		public NotificationType _Type;
		public List<CGPlayerInfo> _Players;
		public string _TexturePath;
		public bool _IgnoreNoShowZone;
		public RoomInfo _RoomToJoin;
		public CGMatchArenaSettings.CGMatchAreana _Arena;
		/// <summary>
		/// Higher values are shown earlier by the manager's queue sort.
		/// </summary>
		public int _Priority;

		/// <summary>
		/// GS-side player list, used by the GS queue and show paths instead of _Players.
		/// </summary>
		public List<RemotePlayerData> _PlayersGS;
	}

	public class NotificationsBase : MonoBehaviour
	{
		/// <summary>
		/// Remaining hold time in seconds; Update counts it down while it is above zero.
		/// </summary>
		protected float mElpasedTime = 0;

		public Anim3D _TweenAnimator;
		public Notification _Notification;
		/// <summary>
		/// When set, animation-end events are ignored while the hold timer is still running.
		/// </summary>
		public bool _WaitHoldTime;
		public float _HoldTime = 2.0f;
		public string _ShowAnimName = "In";
		public string _CloseAnimName = "Out";
		[HideInInspector]
		public bool _IsShowing = false;
		protected virtual void Start() 
		{
			if(_TweenAnimator == null)
			{
				Debug.LogError ("Please assign the anim3d component to idetify anim complete states");
			}else{
				_TweenAnimator._OnAnimationDone.AddListener(OnAnimEnds);
			}
		}

		protected virtual void Update() 
		{
			if(mElpasedTime > 0.0f)
			{
				mElpasedTime -= Time.deltaTime;
				if(mElpasedTime <= 0.0f)
				{
					CloseNotification();
				}
			}
		}

		public virtual void OpenNotification()
		{
			if(_TweenAnimator == null)
			{
				Debug.LogError ("Anim component reference is missing to open notification");
			}else{
				if(!_TweenAnimator.IsPlaying(_ShowAnimName))
				{
					_TweenAnimator.Play(_ShowAnimName);
				}
			}
		}

		public virtual void CloseNotification()
		{
			if(_TweenAnimator == null)
			{
				Debug.LogError ("Anim component reference is missing to close notification");
			}else{
				// A panel that never finished showing skips the close animation and runs the close
				// handling at once.
				if(_IsShowing)
				{
					_TweenAnimator.Play(_CloseAnimName);
				}else{
					OnAnimEnds(_TweenAnimator, _CloseAnimName);
				}
			}
		}

		void OnAnimEnds(Anim3D anim3d, string animName)
		{
			// _IsShowing becomes true only after the show animation ends, and false after any
			// other.
			_IsShowing = animName == _ShowAnimName;
			if(!_WaitHoldTime || mElpasedTime <= 0.0f)
			{
				if(animName == _ShowAnimName)
				{
					mElpasedTime = _HoldTime;
				}else if(animName == _CloseAnimName)
				{
					//Close Notification
					CGNotificationManager.OnNotificationDone(this);
					_TweenAnimator._OnAnimationDone.RemoveListener(OnAnimEnds);
					//notification destroy.
					Destroy(this.gameObject);
				}
			}
		}

		void OnDestroy() 
		{
		}
	}
}
