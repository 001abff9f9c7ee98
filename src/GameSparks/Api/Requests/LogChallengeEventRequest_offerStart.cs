/*
 * Prepares a LogChallengeEventRequest for the offerStart event and wraps the reply as a
 * LogChallengeEventResponse. It carries a challenge instance id and an offer id.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogChallengeEventRequest_offerStart : GSTypedRequest<LogChallengeEventRequest_offerStart, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_offerStart() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "offerStart");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_offerStart SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Returns this instance, so it can be chained after SetChallengeInstanceId in one
		/// expression.
		/// </summary>
		public LogChallengeEventRequest_offerStart Set_offerId( string value )
		{
			request.AddString("offerId", value);
			return this;
		}
	}
}
