using System;
using System.Collections.Generic;
using UnityEngine;

namespace SelneRa.Notifications
{
	/// <summary>
	/// The notifications the game schedules on the device for later (tickets full, weekly
	/// reminders). Each has an id; scheduling an id again replaces it. The device's notification
	/// centre is not part of this build, so the schedule is kept here and nothing is shown.
	/// </summary>
	public static class LocalNotifications
	{
		class Scheduled
		{
			public int _ID;
			public DateTime _FireTime;
			public string _Title;
			public string _Message;
			public bool _RepeatDaily;
		}

		private static Dictionary<int, Scheduled> mScheduled = new Dictionary<int, Scheduled>();

		/// <summary>
		/// True once notifications can be scheduled.
		/// </summary>
		public static bool pIsReady
		{
			get { return true; }
		}

		public static void ScheduleLocalNotification(int inID, DateTime inFireTime, string inTitle, string inMessage, bool inRepeatDaily)
		{
			Scheduled notification = new Scheduled();
			notification._ID = inID;
			notification._FireTime = inFireTime;
			notification._Title = inTitle;
			notification._Message = inMessage;
			notification._RepeatDaily = inRepeatDaily;
			mScheduled[inID] = notification;
			Debug.Log("LocalNotifications: " + inID + " scheduled for " + inFireTime + " : " + inTitle);
		}

		public static void CancelLocalNotification(int inID)
		{
			mScheduled.Remove(inID);
		}

		public static void CancellAll()
		{
			mScheduled.Clear();
		}
	}
}
