using System;
using GameSparks.Api.Messages;
using SelneRa;

namespace BRADADEX.WebService
{
	/// <summary>
	/// Handles the server message sent when another player asked to become the player's buddy: its data is read as a banner and handed to the
	/// OnBuddyRequestRecived listeners.
	/// </summary>
	public class BuddyRequest : IRequest
	{
		public static event Action<BannerNotificationManager.BannerMessageData> OnBuddyRequestRecived;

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

			if (data != null && OnBuddyRequestRecived != null)
			{
				OnBuddyRequestRecived(data);
			}
		}
	}
}
