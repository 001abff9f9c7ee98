/*
 * Prepares a LogEventRequest for the startGachaUnlock event with a slot id and a gacha id, and
 * wraps the reply as a LogEventResponse.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogEventRequest_startGachaUnlock : GSTypedRequest<LogEventRequest_startGachaUnlock, LogEventResponse>
	{
		public LogEventRequest_startGachaUnlock() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "startGachaUnlock");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Each setter returns this instance, so both ids can be set in one chain.
		/// </summary>
		public LogEventRequest_startGachaUnlock Set_slotId( string value )
		{
			request.AddString("slotId", value);
			return this;
		}

		public LogEventRequest_startGachaUnlock Set_gachaId( string value )
		{
			request.AddString("gachaId", value);
			return this;
		}
	}
}
