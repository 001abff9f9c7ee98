/*
 * Sends a LogEventRequest with event key PLAYER_SET_DEBUG_STATUS, not tied to any challenge, and
 * wraps the reply in LogEventResponse; Set_DEBUG_LEVEL adds the one string attribute and returns
 * this.
 */
namespace GameSparks.Api.Requests
{
        using GameSparks.Core;
	using GameSparks.Api.Responses;	
	
	public class LogEventRequest_PLAYER_SET_DEBUG_STATUS : GSTypedRequest<LogEventRequest_PLAYER_SET_DEBUG_STATUS, LogEventResponse>
	{
		public LogEventRequest_PLAYER_SET_DEBUG_STATUS() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "PLAYER_SET_DEBUG_STATUS");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_PLAYER_SET_DEBUG_STATUS Set_DEBUG_LEVEL(string value)
		{
			request.AddString("DEBUG_LEVEL", value);
			return this;
		}
	}
}
