/*
 * Sends a LogEventRequest with event key buyRotatingItem and wraps the reply in LogEventResponse.
 * The item and slot ids are added as strings by setters that return this, so both can be set in
 * one chain.
 */
namespace GameSparks.Api.Requests
{
        using GameSparks.Core;
	using GameSparks.Api.Responses;	
	
	public class LogEventRequest_buyRotatingItem : GSTypedRequest<LogEventRequest_buyRotatingItem, LogEventResponse>
	{
		public LogEventRequest_buyRotatingItem() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "buyRotatingItem");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_buyRotatingItem Set_itemId(string value)
		{
			request.AddString("itemId", value);
			return this;
		}
		public LogEventRequest_buyRotatingItem Set_slotId(string value)
		{
			request.AddString("slotId", value);
			return this;
		}
	}
}
