/*
 * Sends the server's "startGame" log event and, when a callback is given, passes it true if the
 * response had no errors and false otherwise, after logging any errors at high priority.
 */
using System;
using GameSparks.Api.Requests;
using SelneRa;

namespace BRADADEX.WebService
{
	/// <summary>
	/// Tells the server a turn-based match has started.
	/// </summary>
	public static class GSStartGame
	{
		public static void Start(Action<bool> callback)
		{
			new LogEventRequest()
				.SetEventKey("startGame")
				.Send((response) =>
				{
					if (response.HasErrors)
						CGDebug.LogException("GSStartGame::Start failed : " + response.Errors.JSON, CGDebug.Priority.High);

					if (callback != null)
						callback(!response.HasErrors);
				});
		}
	}
}
