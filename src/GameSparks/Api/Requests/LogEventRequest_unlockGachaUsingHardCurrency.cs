/*
 * Prepares a LogEventRequest for the unlockGachaUsingHardCurrency event with a slot id and a gacha
 * id, and wraps the reply as a LogEventResponse.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogEventRequest_unlockGachaUsingHardCurrency : GSTypedRequest<LogEventRequest_unlockGachaUsingHardCurrency, LogEventResponse>
	{
		public LogEventRequest_unlockGachaUsingHardCurrency() : 
				base("LogEventRequest")
		{
			// This key is the only thing that separates this request from the startGachaUnlock
			// request, whose setters write the same two fields.
			request.AddString("eventKey", "unlockGachaUsingHardCurrency");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_unlockGachaUsingHardCurrency Set_slotId( string value )
		{
			request.AddString("slotId", value);
			return this;
		}

		public LogEventRequest_unlockGachaUsingHardCurrency Set_gachaId( string value )
		{
			request.AddString("gachaId", value);
			return this;
		}
	}
}
