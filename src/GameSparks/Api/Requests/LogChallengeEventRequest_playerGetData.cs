/*
 * Prepares a LogChallengeEventRequest for the playerGetData event and wraps the reply as a
 * LogChallengeEventResponse. It carries a challenge instance id and a pId string.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogChallengeEventRequest_playerGetData : GSTypedRequest<LogChallengeEventRequest_playerGetData, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_playerGetData() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "playerGetData");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_playerGetData SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_playerGetData Set_pId( string value )
		{
			// The value is stored under the key pId exactly as spelled, so the field name that is
			// sent keeps this casing.
			request.AddString("pId", value);
			return this;
		}
	}
}
