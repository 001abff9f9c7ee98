/*
 * Prepares a LogChallengeEventRequest for the getLeagueRewards event and wraps the reply as a
 * LogChallengeEventResponse. It carries a challenge instance id and a gacha id.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogChallengeEventRequest_getLeagueRewards : GSTypedRequest<LogChallengeEventRequest_getLeagueRewards, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_getLeagueRewards() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "getLeagueRewards");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// Builds the typed response by casting the raw reply to GSData and wrapping it.
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_getLeagueRewards SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_getLeagueRewards Set_gachaId( string value )
		{
			request.AddString("gachaId", value);
			return this;
		}
	}
}
