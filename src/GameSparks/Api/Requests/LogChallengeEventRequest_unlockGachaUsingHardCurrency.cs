/*
 * Prepares a LogChallengeEventRequest for the unlockGachaUsingHardCurrency event and wraps the
 * reply as a LogChallengeEventResponse. It carries a challenge instance id, a slot id and a gacha
 * id. Its fields match those of the startGachaUnlock challenge request; only the event key written
 * by the constructor differs.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogChallengeEventRequest_unlockGachaUsingHardCurrency : GSTypedRequest<LogChallengeEventRequest_unlockGachaUsingHardCurrency, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_unlockGachaUsingHardCurrency() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "unlockGachaUsingHardCurrency");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// Casts the raw reply to GSData and wraps it, giving callers the typed challenge
			// response.
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_unlockGachaUsingHardCurrency SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_unlockGachaUsingHardCurrency Set_slotId( string value )
		{
			request.AddString("slotId", value);
			return this;
		}

		public LogChallengeEventRequest_unlockGachaUsingHardCurrency Set_gachaId( string value )
		{
			request.AddString("gachaId", value);
			return this;
		}
	}
}
