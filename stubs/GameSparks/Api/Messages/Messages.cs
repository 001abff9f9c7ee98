// Stand-in for the GameSparks SDK's server messages: GSMessage and ScriptMessage (a message a
// server script sends, its payload under "data", its kind under "extCode"). The game's listener is
// ScriptMessage.Listener; the server stand-in hands it each message put into its messages/ folder.
using System;
using GameSparks.Core;

namespace GameSparks.Api.Messages
{
	public class GSMessage : GSTypedResponse
	{
		public GSMessage(GSData data) : base(data)
		{
		}
	}

	public class ScriptMessage : GSMessage
	{
		static Action<ScriptMessage> sListener;

		public ScriptMessage(GSData data) : base(data)
		{
		}

		/// <summary>Called with each script message the server pushes; setting it starts the delivery.</summary>
		public static Action<ScriptMessage> Listener
		{
			get { return sListener; }
			set
			{
				sListener = value;
				GSLocalServer.ListenForMessages();
			}
		}

		public string ExtCode
		{
			get { return response.GetString("extCode"); }
		}

		public GSData Data
		{
			get { return response.GetGSData("data"); }
		}
	}
}
