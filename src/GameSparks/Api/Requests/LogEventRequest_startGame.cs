/*
 * Prepares a LogEventRequest for the startGame event with no caller-set fields, and wraps the
 * reply as a LogEventResponse.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogEventRequest_startGame : GSTypedRequest<LogEventRequest_startGame, LogEventResponse>
	{
		public LogEventRequest_startGame() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "startGame");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
}
