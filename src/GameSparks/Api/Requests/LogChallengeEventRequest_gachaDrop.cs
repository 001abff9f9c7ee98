/*
 * Prepares a LogChallengeEventRequest for the gachaDrop event and wraps the reply as a
 * LogChallengeEventResponse. The challenge instance id is the only field a caller sets.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogChallengeEventRequest_gachaDrop : GSTypedRequest<LogChallengeEventRequest_gachaDrop, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_gachaDrop() : 
				base("LogChallengeEventRequest")
		{
			// The event key is written in the constructor, so every instance names this event
			// without needing a setter.
			request.AddString("eventKey", "gachaDrop");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_gachaDrop SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}
