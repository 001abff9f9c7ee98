/*
 * Sends a LogChallengeEventRequest with event key singlePlayerMatchStart and wraps the reply in
 * LogChallengeEventResponse. Besides the challenge instance id it carries one numeric attribute,
 * the level; both setters return this for chaining.
 */
namespace GameSparks.Api.Requests
{
        using GameSparks.Core;
	using GameSparks.Api.Responses;	
	
	public class LogChallengeEventRequest_singlePlayerMatchStart : GSTypedRequest<LogChallengeEventRequest_singlePlayerMatchStart, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_singlePlayerMatchStart() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "singlePlayerMatchStart");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

        public LogChallengeEventRequest_singlePlayerMatchStart SetChallengeInstanceId(string challengeInstanceId)
        {
            request.AddString("challengeInstanceId", challengeInstanceId);
            return this;
        }

        public LogChallengeEventRequest_singlePlayerMatchStart Set_level(long value)
		{
			// No range check is made here; any long is passed on.
			request.AddNumber("level", value);
			return this;
		}
	}
}
