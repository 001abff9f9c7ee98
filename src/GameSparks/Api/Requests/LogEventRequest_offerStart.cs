/*
 * Prepares a LogEventRequest for the offerStart event carrying an offer id, and wraps the reply as
 * a LogEventResponse.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogEventRequest_offerStart : GSTypedRequest<LogEventRequest_offerStart, LogEventResponse>
	{
		public LogEventRequest_offerStart() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "offerStart");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Stores the offer id as a string and returns this instance.
		/// </summary>
		public LogEventRequest_offerStart Set_offerId( string value )
		{
			request.AddString("offerId", value);
			return this;
		}
	}
}
