/*
 * Prepares a LogEventRequest for the gachaPull event with a gacha id and a slot id, and wraps the
 * reply as a LogEventResponse.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogEventRequest_gachaPull : GSTypedRequest<LogEventRequest_gachaPull, LogEventResponse>
	{
		public LogEventRequest_gachaPull() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "gachaPull");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_gachaPull Set_gachaId( string value )
		{
			request.AddString("gachaId", value);
			return this;
		}

		/// <summary>
		/// The slot id is a string, so numeric slots must be formatted by the caller.
		/// </summary>
		public LogEventRequest_gachaPull Set_slotId( string value )
		{
			request.AddString("slotId", value);
			return this;
		}
	}
}
