/*
 * Sends a LogEventRequest with event key systemGetConfiguration and wraps the reply in
 * LogEventResponse. The client version is sent as a string and the data sets as a nested GSData
 * object, each through a setter that returns this for chaining.
 */
namespace GameSparks.Api.Requests
{
        using GameSparks.Core;
	using GameSparks.Api.Responses;	
	
	public class LogEventRequest_systemGetConfiguration : GSTypedRequest<LogEventRequest_systemGetConfiguration, LogEventResponse>
	{
		public LogEventRequest_systemGetConfiguration() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "systemGetConfiguration");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_systemGetConfiguration Set_clientVersion(string value)
		{
			request.AddString("clientVersion", value);
			return this;
		}
		public LogEventRequest_systemGetConfiguration Set_dataSets(GSData value)
		{
			request.AddObject("dataSets", value);
			return this;
		}
	}
}
