using System;
using GameSparks.Api.Messages;
using SelneRa;

namespace BRADADEX.WebService
{
	/// <summary>
	/// Handles the server message sent when a buddy challenged the player to a live match: its data (the challenger's message and
	/// buddy code) is read as a banner and handed to the OnBuddyChallenge listeners.
	/// </summary>
	public class BuddyChallengeMessage : IRequest
	{
		public static event Action<BannerNotificationManager.BannerMessageData> OnBuddyChallenge;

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

			if (data != null && OnBuddyChallenge != null)
			{
				OnBuddyChallenge(data);
			}
		}
	}
}
