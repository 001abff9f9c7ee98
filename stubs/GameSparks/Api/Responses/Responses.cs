// Stand-in for the GameSparks SDK's plain typed responses: LogEventResponse,
// LogChallengeEventResponse, AuthenticationResponse, BuyVirtualGoodResponse and
// PushRegistrationResponse (each over the answer's data object).
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	public class LogEventResponse : GSTypedResponse
	{
		public LogEventResponse(GSData data) : base(data)
		{
		}
	}

	public class LogChallengeEventResponse : GSTypedResponse
	{
		public LogChallengeEventResponse(GSData data) : base(data)
		{
		}
	}

	public class AuthenticationResponse : GSTypedResponse
	{
		public AuthenticationResponse(GSData data) : base(data)
		{
		}

		public string UserId
		{
			get { return response.GetString("userId"); }
		}
	}

	public class BuyVirtualGoodResponse : GSTypedResponse
	{
		public BuyVirtualGoodResponse(GSData data) : base(data)
		{
		}
	}

	public class PushRegistrationResponse : GSTypedResponse
	{
		public PushRegistrationResponse(GSData data) : base(data)
		{
		}
	}
}
