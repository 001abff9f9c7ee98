// Stand-in for the GameSparks SDK's server messages: GSMessage and ScriptMessage (a message a
// server script sends, its payload under "data").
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
		public ScriptMessage(GSData data) : base(data)
		{
		}

		public GSData Data
		{
			get { return response.GetGSData("data"); }
		}
	}
}
