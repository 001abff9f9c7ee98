/*
 * Sends a LogChallengeEventRequest whose event key is fixed to PLAYER_SET_DEBUG_STATUS and wraps
 * the reply in LogChallengeEventResponse. SetChallengeInstanceId ties the event to a challenge and
 * Set_DEBUG_LEVEL adds the event's one attribute; both return this for chaining.
 */
namespace GameSparks.Api.Requests
{
        using GameSparks.Core;
	using GameSparks.Api.Responses;	
	
	public class LogChallengeEventRequest_PLAYER_SET_DEBUG_STATUS : GSTypedRequest<LogChallengeEventRequest_PLAYER_SET_DEBUG_STATUS, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_PLAYER_SET_DEBUG_STATUS() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "PLAYER_SET_DEBUG_STATUS");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

        public LogChallengeEventRequest_PLAYER_SET_DEBUG_STATUS SetChallengeInstanceId(string challengeInstanceId)
        {
            request.AddString("challengeInstanceId", challengeInstanceId);
            return this;
        }

        public LogChallengeEventRequest_PLAYER_SET_DEBUG_STATUS Set_DEBUG_LEVEL(string value)
		{
			// The value is sent as a string, with no check on its content.
			request.AddString("DEBUG_LEVEL", value);
			return this;
		}
	}
}
