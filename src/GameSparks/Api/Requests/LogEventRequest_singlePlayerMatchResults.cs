/*
 * Sends a LogEventRequest with event key singlePlayerMatchResults and wraps the reply in
 * LogEventResponse. The match id is a string, and score and success are numbers; each setter
 * returns this so all three can be chained.
 */
namespace GameSparks.Api.Requests
{
        using GameSparks.Core;
	using GameSparks.Api.Responses;	
	
	public class LogEventRequest_singlePlayerMatchResults : GSTypedRequest<LogEventRequest_singlePlayerMatchResults, LogEventResponse>
	{
		public LogEventRequest_singlePlayerMatchResults() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "singlePlayerMatchResults");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_singlePlayerMatchResults Set_matchId(string value)
		{
			request.AddString("matchId", value);
			return this;
		}

		public LogEventRequest_singlePlayerMatchResults Set_score(long value)
		{
			request.AddNumber("score", value);
			return this;
		}

		public LogEventRequest_singlePlayerMatchResults Set_success(long value)
		{
			// Success is a long, not a bool.
			request.AddNumber("success", value);
			return this;
		}
	}
}
