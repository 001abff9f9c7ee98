/*
 * Prepares a LogEventRequest for the leagueFindMatch event carrying accepted regions, and wraps
 * the reply as a LogEventResponse.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogEventRequest_leagueFindMatch : GSTypedRequest<LogEventRequest_leagueFindMatch, LogEventResponse>
	{
		public LogEventRequest_leagueFindMatch() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "leagueFindMatch");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_leagueFindMatch Set_acceptedRegions(GSData value)
		{
			// The regions are added with AddObject as a nested GSData object, not as a string.
			request.AddObject("acceptedRegions", value);
			return this;
		}
	}
}
