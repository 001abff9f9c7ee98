/*
 * Sends a LogEventRequest with event key singlePlayerMatchStart and wraps the reply in
 * LogEventResponse. Its one attribute, the level, is sent as a number by a setter that returns
 * this.
 */
namespace GameSparks.Api.Requests
{
        using GameSparks.Core;
	using GameSparks.Api.Responses;	
	
	public class LogEventRequest_singlePlayerMatchStart : GSTypedRequest<LogEventRequest_singlePlayerMatchStart, LogEventResponse>
	{
		public LogEventRequest_singlePlayerMatchStart() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "singlePlayerMatchStart");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_singlePlayerMatchStart Set_level(long value)
		{
			request.AddNumber("level", value);
			return this;
		}
	}
}
