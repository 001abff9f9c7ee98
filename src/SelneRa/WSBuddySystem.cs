using System;
using GameSparks.Api.Requests;

namespace SelneRa
{
	/// <summary>
	/// Buddy calls in the web-service style: handlers get (COMPLETE, JSON text, user data) or
	/// (ERROR, error JSON, user data).
	/// </summary>
	public static class WSBuddySystem
	{
		/// <summary>
		/// Told the buddy code of each buddy request the player sent.
		/// </summary>
		public static Action<string> OnBuddyRequestSent;

		/// <summary>
		/// Loads another player's game data; the handler gets it as JSON, or "false" when the
		/// player has none.
		/// </summary>
		public static void GetUserData(Action<WebServiceEvent, string, object> callback, string uuid, object userData)
		{
			new LogEventRequest()
				.SetEventKey("getUserData")
				.SetEventAttribute("uuid", uuid)
				.Send((response) =>
				{
					if (callback == null)
					{
						return;
					}

					if (response.HasErrors)
					{
						callback(WebServiceEvent.ERROR, response.Errors.JSON, userData);
						return;
					}

					var data = response.ScriptData.GetGSData("userData");
					callback(WebServiceEvent.COMPLETE, data != null ? data.JSON : "false", userData);
				});
		}
	}
}
