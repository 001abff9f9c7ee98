/*
 * Sends a LogChallengeEventRequest with event key getRotatingDeal and wraps the reply in
 * LogChallengeEventResponse. The event carries no attributes of its own; the only setter adds the
 * challenge instance id and returns this.
 */
namespace GameSparks.Api.Requests
{
        using GameSparks.Core;
	using GameSparks.Api.Responses;	
	
	public class LogChallengeEventRequest_getRotatingDeal : GSTypedRequest<LogChallengeEventRequest_getRotatingDeal, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_getRotatingDeal() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "getRotatingDeal");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

        public LogChallengeEventRequest_getRotatingDeal SetChallengeInstanceId(string challengeInstanceId)
        {
            request.AddString("challengeInstanceId", challengeInstanceId);
            return this;
        }

    }
}
