/*
 * Prepares a LogEventRequest for the leaguePlacement event with a numeric score, and wraps the
 * reply as a LogEventResponse.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogEventRequest_leaguePlacement : GSTypedRequest<LogEventRequest_leaguePlacement, LogEventResponse>
	{
		public LogEventRequest_leaguePlacement() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "leaguePlacement");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_leaguePlacement Set_score( long value )
		{
			// The long score is added with AddNumber, so it is sent as a number.
			request.AddNumber("score", value);
			return this;
		}
	}
}
