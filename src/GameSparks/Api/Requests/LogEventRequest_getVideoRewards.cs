/*
 * Sends a LogEventRequest with event key getVideoRewards and wraps the reply in LogEventResponse.
 * Its one attribute, isRewardHardCurrency, is sent as a string rather than a bool.
 */
namespace GameSparks.Api.Requests
{
        using GameSparks.Core;
	using GameSparks.Api.Responses;	
	
	public class LogEventRequest_getVideoRewards : GSTypedRequest<LogEventRequest_getVideoRewards, LogEventResponse>
	{
		public LogEventRequest_getVideoRewards() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "getVideoRewards");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_getVideoRewards Set_isRewardHardCurrency(string value)
		{
			request.AddString("isRewardHardCurrency", value);
			return this;
		}
	}
}
