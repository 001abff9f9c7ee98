/*
 * Sends a LogChallengeEventRequest with event key scoreReportLeague and wraps the reply in
 * LogChallengeEventResponse. The score goes out as a number, the league arena, tier and group id
 * as strings, and script data as a nested GSData object. Each setter writes one key into the
 * shared request data and returns this for chaining.
 */
namespace GameSparks.Api.Requests
{
        using GameSparks.Core;
	using GameSparks.Api.Responses;	
	
	public class LogChallengeEventRequest_scoreReportLeague : GSTypedRequest<LogChallengeEventRequest_scoreReportLeague, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_scoreReportLeague() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "scoreReportLeague");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

        /// <summary>
        /// Ties the event to one challenge instance; the other setters add its attributes.
        /// </summary>
        public LogChallengeEventRequest_scoreReportLeague SetChallengeInstanceId(string challengeInstanceId)
        {
            request.AddString("challengeInstanceId", challengeInstanceId);
            return this;
        }

        public LogChallengeEventRequest_scoreReportLeague Set_score(long value)
		{
			request.AddNumber("score", value);
			return this;
		}

		public LogChallengeEventRequest_scoreReportLeague Set_leagueArena(string value)
		{
			request.AddString("leagueArena", value);
			return this;
		}

		public LogChallengeEventRequest_scoreReportLeague Set_leagueTier(string value)
		{
			request.AddString("leagueTier", value);
			return this;
		}

		public LogChallengeEventRequest_scoreReportLeague Set_groupId(string value)
		{
			request.AddString("groupId", value);
			return this;
		}

		public LogChallengeEventRequest_scoreReportLeague Set_scriptData(GSData value)
		{
			request.AddObject("scriptData", value);
			return this;
		}
	}
}
