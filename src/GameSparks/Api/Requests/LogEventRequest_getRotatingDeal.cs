/*
 * Sends a LogEventRequest with event key getRotatingDeal and wraps the reply in LogEventResponse;
 * the event has no attributes, so the class has no setters.
 */
namespace GameSparks.Api.Requests
{
        using GameSparks.Core;
	using GameSparks.Api.Responses;	
	
	public class LogEventRequest_getRotatingDeal : GSTypedRequest<LogEventRequest_getRotatingDeal, LogEventResponse>
	{
		public LogEventRequest_getRotatingDeal() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "getRotatingDeal");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

	}
}
