/*
 * Prepares a LogChallengeEventRequest for the playerGetRandom event and wraps the reply as a
 * LogChallengeEventResponse. It carries a challenge instance id and a numeric count.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogChallengeEventRequest_playerGetRandom : GSTypedRequest<LogChallengeEventRequest_playerGetRandom, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_playerGetRandom() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "playerGetRandom");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_playerGetRandom SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_playerGetRandom Set_count( long value )
		{
			// Nothing here bounds the count, so zero or a negative long is sent as given.
			request.AddNumber("count", value);
			return this;
		}
	}
}
