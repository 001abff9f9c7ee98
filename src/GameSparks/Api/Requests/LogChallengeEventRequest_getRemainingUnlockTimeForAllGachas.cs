/*
 * Prepares a LogChallengeEventRequest for the getRemainingUnlockTimeForAllGachas event and wraps
 * the reply as a LogChallengeEventResponse. Beyond the fixed event key, it takes only a challenge
 * instance id.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogChallengeEventRequest_getRemainingUnlockTimeForAllGachas : GSTypedRequest<LogChallengeEventRequest_getRemainingUnlockTimeForAllGachas, LogChallengeEventResponse>
	{
		/// <summary>
		/// Passes the request type name to the base. Base constructors run first, so the event key
		/// is added after the base has done its work.
		/// </summary>
		public LogChallengeEventRequest_getRemainingUnlockTimeForAllGachas() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "getRemainingUnlockTimeForAllGachas");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_getRemainingUnlockTimeForAllGachas SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}
