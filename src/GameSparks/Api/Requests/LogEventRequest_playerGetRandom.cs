/*
 * Prepares a LogEventRequest for the playerGetRandom event with a numeric count, and wraps the
 * reply as a LogEventResponse.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogEventRequest_playerGetRandom : GSTypedRequest<LogEventRequest_playerGetRandom, LogEventResponse>
	{
		public LogEventRequest_playerGetRandom() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "playerGetRandom");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_playerGetRandom Set_count( long value )
		{
			// Nothing here bounds the count, so zero or a negative long is sent as given.
			request.AddNumber("count", value);
			return this;
		}
	}
}
