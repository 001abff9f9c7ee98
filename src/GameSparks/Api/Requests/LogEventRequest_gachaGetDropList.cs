/*
 * Prepares a LogEventRequest for the gachaGetDropList event carrying a gacha id, and wraps the
 * reply as a LogEventResponse. No challenge instance id is sent.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogEventRequest_gachaGetDropList : GSTypedRequest<LogEventRequest_gachaGetDropList, LogEventResponse>
	{
		public LogEventRequest_gachaGetDropList() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "gachaGetDropList");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Returns this instance so further calls can chain.
		/// </summary>
		public LogEventRequest_gachaGetDropList Set_gachaId( string value )
		{
			request.AddString("gachaId", value);
			return this;
		}
	}
}
