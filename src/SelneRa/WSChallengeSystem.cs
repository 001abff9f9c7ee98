using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Core;
using Newtonsoft.Json;

namespace SelneRa
{
	/// <summary>
	/// Friend challenges kept on the server. Every call answers its handler with
	/// (COMPLETE, JSON text, user data) or (ERROR, error JSON, user data); GetChallenges hands a
	/// JSON array of CGChallengeData.
	/// </summary>
	public static class WSChallengeSystem
	{
		/// <summary>
		/// Sends a challenge (CGChallengeData as JSON) to its receivers.
		/// </summary>
		public static void SendChallenge(Action<WebServiceEvent, string, object> callback, string challengeJson, object userData = null)
		{
			new LogEventRequest()
				.SetEventKey("challengeSend")
				.SetEventAttribute("challenge", new GSData(JsonConvert.DeserializeObject<Dictionary<string, object>>(challengeJson)))
				.Send((response) => Answer(callback, response.HasErrors, response.HasErrors ? response.Errors : response.ScriptData, userData));
		}

		public static void DeleteChallenge(Action<WebServiceEvent, string, object> callback, string challengeId, object userData = null)
		{
			new LogEventRequest()
				.SetEventKey("challengeDelete")
				.SetEventAttribute("challengeId", challengeId)
				.Send((response) => Answer(callback, response.HasErrors, response.HasErrors ? response.Errors : response.ScriptData, userData));
		}

		/// <summary>
		/// The challenges sent to or by the player, from the reply's "challenges".
		/// </summary>
		public static void GetChallenges(Action<WebServiceEvent, string, object> callback, object userData = null)
		{
			new LogEventRequest()
				.SetEventKey("challengeGetAll")
				.Send((response) =>
				{
					if (response.HasErrors)
					{
						Answer(callback, true, response.Errors, userData);
						return;
					}

					List<object> challenges = new List<object>();
					List<GSData> list = response.ScriptData.GetGSDataList("challenges");
					if (list != null)
					{
						foreach (GSData data in list)
						{
							challenges.Add(JsonConvert.DeserializeObject(data.JSON));
						}
					}

					if (callback != null)
						callback(WebServiceEvent.COMPLETE, JsonConvert.SerializeObject(challenges), userData);
				});
		}

		static void Answer(Action<WebServiceEvent, string, object> callback, bool hasErrors, GSData data, object userData)
		{
			string json = data != null ? data.JSON : string.Empty;
			if (hasErrors)
				CGDebug.LogException("WSChallengeSystem failed : " + json, CGDebug.Priority.High);

			if (callback != null)
				callback(hasErrors ? WebServiceEvent.ERROR : WebServiceEvent.COMPLETE, json, userData);
		}
	}
}
