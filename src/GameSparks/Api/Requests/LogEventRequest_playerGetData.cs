/*
 * Prepares a LogEventRequest for the playerGetData event carrying a pId string, and wraps the
 * reply as a LogEventResponse.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogEventRequest_playerGetData : GSTypedRequest<LogEventRequest_playerGetData, LogEventResponse>
	{
		public LogEventRequest_playerGetData() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "playerGetData");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_playerGetData Set_pId( string value )
		{
			// The key is sent as pId with this exact casing.
			request.AddString("pId", value);
			return this;
		}
	}
}
