/*
 * Prepares a LogChallengeEventRequest for the leaguePlacement event and wraps the reply as a
 * LogChallengeEventResponse. It carries a challenge instance id and a numeric score.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogChallengeEventRequest_leaguePlacement : GSTypedRequest<LogChallengeEventRequest_leaguePlacement, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_leaguePlacement() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "leaguePlacement");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_leaguePlacement SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_leaguePlacement Set_score( long value )
		{
			// The score is added as a number from a long, so 1200 is sent as a number rather than
			// as text.
			request.AddNumber("score", value);
			return this;
		}
	}
}
