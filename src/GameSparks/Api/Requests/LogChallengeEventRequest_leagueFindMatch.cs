/*
 * Prepares a LogChallengeEventRequest for the leagueFindMatch event and wraps the reply as a
 * LogChallengeEventResponse. It carries a challenge instance id and a set of accepted regions.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogChallengeEventRequest_leagueFindMatch : GSTypedRequest<LogChallengeEventRequest_leagueFindMatch, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_leagueFindMatch() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "leagueFindMatch");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_leagueFindMatch SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_leagueFindMatch Set_acceptedRegions(GSData value)
		{
			// Added with AddObject, so the regions are sent as a nested GSData object.
			request.AddObject("acceptedRegions", value);
			return this;
		}
	}
}
