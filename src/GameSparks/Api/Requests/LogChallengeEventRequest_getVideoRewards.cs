/*
 * Sends a LogChallengeEventRequest with event key getVideoRewards for a challenge instance and
 * wraps the reply in LogChallengeEventResponse. Setters write into the shared request data and
 * return this for chaining.
 */
namespace GameSparks.Api.Requests
{
        using GameSparks.Core;
	using GameSparks.Api.Responses;	
	
	public class LogChallengeEventRequest_getVideoRewards : GSTypedRequest<LogChallengeEventRequest_getVideoRewards, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_getVideoRewards() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "getVideoRewards");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

        public LogChallengeEventRequest_getVideoRewards SetChallengeInstanceId(string challengeInstanceId)
        {
            request.AddString("challengeInstanceId", challengeInstanceId);
            return this;
        }

        public LogChallengeEventRequest_getVideoRewards Set_isRewardHardCurrency(string value)
		{
			// The flag travels as a string rather than a bool, so the caller supplies its text
			// form.
			request.AddString("isRewardHardCurrency", value);
			return this;
		}
	}
}
