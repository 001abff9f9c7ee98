/*
 * Sends a LogEventRequest with event key scoreReportLeague and wraps the reply in
 * LogEventResponse. The score is a number, the league arena, tier and group id are strings, and
 * script data is a nested GSData object. Each setter adds one key to the shared request data and
 * returns this for chaining.
 */
namespace GameSparks.Api.Requests
{
        using GameSparks.Core;
	using GameSparks.Api.Responses;	
	
	public class LogEventRequest_scoreReportLeague : GSTypedRequest<LogEventRequest_scoreReportLeague, LogEventResponse>
	{
		public LogEventRequest_scoreReportLeague() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "scoreReportLeague");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_scoreReportLeague Set_score(long value)
		{
			request.AddNumber("score", value);
			return this;
		}
		public LogEventRequest_scoreReportLeague Set_leagueArena(string value)
		{
			request.AddString("leagueArena", value);
			return this;
		}

		public LogEventRequest_scoreReportLeague Set_leagueTier(string value)
		{
			request.AddString("leagueTier", value);
			return this;
		}

		public LogEventRequest_scoreReportLeague Set_groupId(string value)
		{
			request.AddString("groupId", value);
			return this;
		}

		public LogEventRequest_scoreReportLeague Set_scriptData(GSData value)
		{
			request.AddObject("scriptData", value);
			return this;
		}
	}
}
