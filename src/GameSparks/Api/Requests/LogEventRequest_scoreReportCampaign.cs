/*
 * Sends a LogEventRequest with event key scoreReportCampaign and wraps the reply in
 * LogEventResponse. Level and score go as numbers and script data as a nested GSData object; each
 * setter returns this, so a report can be built in one chain.
 */
namespace GameSparks.Api.Requests
{
        using GameSparks.Core;
	using GameSparks.Api.Responses;	
	
	public class LogEventRequest_scoreReportCampaign : GSTypedRequest<LogEventRequest_scoreReportCampaign, LogEventResponse>
	{
		public LogEventRequest_scoreReportCampaign() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "scoreReportCampaign");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_scoreReportCampaign Set_level(long value)
		{
			request.AddNumber("level", value);
			return this;
		}

		public LogEventRequest_scoreReportCampaign Set_score(long value)
		{
			request.AddNumber("score", value);
			return this;
		}
		public LogEventRequest_scoreReportCampaign Set_scriptData(GSData value)
		{
			request.AddObject("scriptData", value);
			return this;
		}
	}
}
