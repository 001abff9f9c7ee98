using System;
using GameSparks.Api.Messages;
using SelneRa;

namespace BRADADEX.WebService
{
	/// <summary>
	/// Handles the server message sent when a buddy came online: its data is read as a banner and handed to the
	/// OnBuddyOnline listeners.
	/// </summary>
	public class BuddyOnlineMessage : IRequest
	{
		public static event Action<BannerNotificationManager.BannerMessageData> OnBuddyOnline;

		public void HandleRequest(ScriptMessage message)
		{
			if (message == null || message.Data == null)
			{
				return;
			}

			BannerNotificationManager.BannerMessageData data = null;
			try
			{
				data = message.Data.JSON.FromJson<BannerNotificationManager.BannerMessageData>();
			}
			catch (Exception e)
			{
				CGDebug.LogException(e, CGDebug.Priority.High);
			}

			if (data != null && OnBuddyOnline != null)
			{
				OnBuddyOnline(data);
			}
		}
	}
}
