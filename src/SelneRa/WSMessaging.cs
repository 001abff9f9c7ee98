using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using Newtonsoft.Json;

namespace SelneRa
{
	/// <summary>
	/// The messages the server has for the player's segment (news, links to follow). GetMessages
	/// answers its handler with (COMPLETE, JSON array of SegmentData, null) or (ERROR, error JSON,
	/// null).
	/// </summary>
	public static class WSMessaging
	{
		public enum MessageType
		{
			None,
			Redirect
		}

		/// <summary>
		/// One message: its id (remembered once read), its text by language code, the button
		/// text, an image address, and for a Redirect the address the button opens (userData).
		/// </summary>
		[Serializable]
		public class SegmentData
		{
			public const string DEFAULT_LANGUAGE = "en";

			public string id;
			public Dictionary<string, string> message;
			public string buttonText;
			public string imageURL;
			public MessageType messageType;
			public string userData;

			/// <summary>
			/// The text in the player's language, else in English, else any text there is.
			/// </summary>
			public string GetMessage()
			{
				if (message == null || message.Count == 0)
				{
					return string.Empty;
				}

				string language = UserData.pPlayer != null ? UserData.pPlayer.language : null;
				if (!string.IsNullOrEmpty(language) && message.ContainsKey(language))
				{
					return message[language];
				}
				if (message.ContainsKey(DEFAULT_LANGUAGE))
				{
					return message[DEFAULT_LANGUAGE];
				}
				foreach (string text in message.Values)
				{
					return text;
				}
				return string.Empty;
			}
		}

		public static void GetMessages(Action<WebServiceEvent, string, object> callback)
		{
			new LogEventRequest()
				.SetEventKey("getSegmentMessages")
				.Send((response) =>
				{
					if (callback == null)
					{
						return;
					}

					if (response.HasErrors)
					{
						callback(WebServiceEvent.ERROR, response.Errors.JSON, null);
						return;
					}

					var list = response.ScriptData.GetGSDataList("messages");
					List<object> messages = new List<object>();
					if (list != null)
					{
						foreach (var data in list)
						{
							messages.Add(JsonConvert.DeserializeObject(data.JSON));
						}
					}
					callback(WebServiceEvent.COMPLETE, JsonConvert.SerializeObject(messages), null);
				});
		}
	}
}
