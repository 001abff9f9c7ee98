/*
 * Sends a LogChallengeEventRequest with event key singlePlayerMatchResults and wraps the reply in
 * LogChallengeEventResponse. The match id is a string, while score and success are numbers. Each
 * of these and the challenge instance id is written by a setter that returns this, so a result can
 * be built in one chain.
 */
namespace GameSparks.Api.Requests
{
        using GameSparks.Core;
	using GameSparks.Api.Responses;	
	
	public class LogChallengeEventRequest_singlePlayerMatchResults : GSTypedRequest<LogChallengeEventRequest_singlePlayerMatchResults, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_singlePlayerMatchResults() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "singlePlayerMatchResults");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

        public LogChallengeEventRequest_singlePlayerMatchResults SetChallengeInstanceId(string challengeInstanceId)
        {
            request.AddString("challengeInstanceId", challengeInstanceId);
            return this;
        }

        public LogChallengeEventRequest_singlePlayerMatchResults Set_matchId(string value)
		{
			request.AddString("matchId", value);
			return this;
		}

		public LogChallengeEventRequest_singlePlayerMatchResults Set_score(long value)
		{
			request.AddNumber("score", value);
			return this;
		}

		public LogChallengeEventRequest_singlePlayerMatchResults Set_success(long value)
		{
			// Success is sent as a long, not a bool, so the caller picks the numeric value.
			request.AddNumber("success", value);
			return this;
		}
	}
}
