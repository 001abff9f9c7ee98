/*
 * Sends a LogEventRequest with event key setUploadImageId and wraps the reply in LogEventResponse;
 * Set_lastUploadId adds the one string attribute and returns this.
 */
namespace GameSparks.Api.Requests
{
        using GameSparks.Core;
	using GameSparks.Api.Responses;	
	
	public class LogEventRequest_setUploadImageId : GSTypedRequest<LogEventRequest_setUploadImageId, LogEventResponse>
	{
		public LogEventRequest_setUploadImageId() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "setUploadImageId");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_setUploadImageId Set_lastUploadId(string value)
		{
			// Passed on as given, with no check.
			request.AddString("lastUploadId", value);
			return this;
		}
	}
}
