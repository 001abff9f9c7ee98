/*
 * Schedules a local notification for when the player's tickets will be full while the app is out
 * of focus, and cancels it when focus returns.
 */
using UnityEngine;
using SelneRa.Notifications;

namespace SelneRa
{
	namespace SoccerHeroes.Notification
	{
		public class LNotificationTicketsFull : MonoBehaviour
		{
			private const string Header = "notification_title";
			private const string Message = "Tickets full";
			private const int mTicketFullLocalNotifID = 201850;

			private global::BRADADEX.LocalPlayerData mDataGS;
			public int TicketFillDuration = 120;

			void Start()
			{
				// Runs the focus path once at start, so any pending notification with this ID is
				// cancelled.
				OnApplicationFocus(true);
			}

			void OnApplicationFocus(bool inFocus)
			{
				// Nothing happens when the player has local notifications turned off. The player
				// data is picked up once and then reused.
				if(!UserData.pInstance.LocalNotificationsEnabled) return;
				if(mDataGS == null)
				{
					if(UserData.pPlayer != null)
						mDataGS = UserData.pPlayer;
					else
					{
						Debug.LogError("[LNotificationTicketsFull] mDataGS = UserData.pPlayer; both null");
					}
				}

				if(LocalNotifications.pIsReady)
				{ 
					if(inFocus)
					{
						LocalNotifications.CancelLocalNotification(mTicketFullLocalNotifID);
					}
					else
					{
						// Schedules only when tickets are below the maximum.
						if(mDataGS != null && mDataGS.ticketsCurrent < mDataGS.ticketsMax)
						{
							RegistorLocalNotification();
						}
					}
				}
			}

			void RegistorLocalNotification()
			{
				// Seconds until full: one ticket arrives at ticketsUpdateNext, and each remaining
				// one takes TicketFillDuration. Example: max 5, current 2, duration 120 and next
				// ticket in 30 s gives (5-2-1)*120 + 30 = 270 s.
				long remainingTicketDelta = (mDataGS.ticketsMax - mDataGS.ticketsCurrent - 1) * TicketFillDuration;
				System.DateTime ticketsNextUpdateTimeInLocal = TimeUtilities.GetEpoch2DateTime(mDataGS.ticketsUpdateNext);
				int ticketsNextDeltaTime = (int)(ticketsNextUpdateTimeInLocal - ServerTime.pCurrentTime).TotalSeconds;

				remainingTicketDelta += ticketsNextDeltaTime;

				System.TimeSpan timespan = System.TimeSpan.FromSeconds(remainingTicketDelta);

				// The delay is measured against server time but added to the device's local clock.
				System.DateTime notificationTime = System.DateTime.Now.Add(timespan);
				Debug.Log("[LNotificationTicketsFull] notificationTime : " + notificationTime.ToString() + "now : " + System.DateTime.Now.ToString());
				LocalNotifications.ScheduleLocalNotification(mTicketFullLocalNotifID, notificationTime, Localization.Get(Header), Localization.Get(Message), false);
			}
		}
	}
}
