/*
 * Sends a LogChallengeEventRequest with event key scoreReportCampaign and wraps the reply in
 * LogChallengeEventResponse. Level and score are written as numbers, extra script data as a nested
 * GSData object, and the challenge instance id as a string. Every setter returns this, so a report
 * can be built in one chained expression.
 */
namespace GameSparks.Api.Requests
{
        using GameSparks.Core;
	using GameSparks.Api.Responses;	
	
	public class LogChallengeEventRequest_scoreReportCampaign : GSTypedRequest<LogChallengeEventRequest_scoreReportCampaign, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_scoreReportCampaign() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "scoreReportCampaign");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

        public LogChallengeEventRequest_scoreReportCampaign SetChallengeInstanceId(string challengeInstanceId)
        {
            request.AddString("challengeInstanceId", challengeInstanceId);
            return this;
        }

        public LogChallengeEventRequest_scoreReportCampaign Set_level(long value)
		{
			request.AddNumber("level", value);
			return this;
		}

		public LogChallengeEventRequest_scoreReportCampaign Set_score(long value)
		{
			request.AddNumber("score", value);
			return this;
		}

		public LogChallengeEventRequest_scoreReportCampaign Set_scriptData(GSData value)
		{
			// Nested under scriptData, separate from the level and score fields.
			request.AddObject("scriptData", value);
			return this;
		}
	}
}
