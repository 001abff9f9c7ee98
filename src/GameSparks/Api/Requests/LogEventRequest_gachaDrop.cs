/*
 * Prepares a LogEventRequest for the gachaDrop event, with no caller-set fields and no challenge
 * instance id, and wraps the reply as a LogEventResponse.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogEventRequest_gachaDrop : GSTypedRequest<LogEventRequest_gachaDrop, LogEventResponse>
	{
		public LogEventRequest_gachaDrop() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "gachaDrop");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
}
