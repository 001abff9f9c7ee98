/*
 * Prepares a LogChallengeEventRequest for the gachaGetDropList event and wraps the reply as a
 * LogChallengeEventResponse. It carries a challenge instance id and a gacha id.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogChallengeEventRequest_gachaGetDropList : GSTypedRequest<LogChallengeEventRequest_gachaGetDropList, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_gachaGetDropList() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "gachaGetDropList");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Returns this instance typed as the concrete class, so Set_gachaId can follow in the same
		/// chained expression.
		/// </summary>
		public LogChallengeEventRequest_gachaGetDropList SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_gachaGetDropList Set_gachaId( string value )
		{
			request.AddString("gachaId", value);
			return this;
		}
	}
}
