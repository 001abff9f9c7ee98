/*
 * Prepares a LogChallengeEventRequest for the startGame event and wraps the reply as a
 * LogChallengeEventResponse. Apart from the fixed event key, it carries only a challenge instance
 * id.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogChallengeEventRequest_startGame : GSTypedRequest<LogChallengeEventRequest_startGame, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_startGame() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "startGame");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_startGame SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}
