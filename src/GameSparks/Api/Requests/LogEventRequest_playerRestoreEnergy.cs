/*
 * Prepares a LogEventRequest for the playerRestoreEnergy event with no caller-set fields and wraps
 * the reply as a LogEventResponse. The event key from the constructor is the only field this class
 * adds.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogEventRequest_playerRestoreEnergy : GSTypedRequest<LogEventRequest_playerRestoreEnergy, LogEventResponse>
	{
		public LogEventRequest_playerRestoreEnergy() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "playerRestoreEnergy");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
}
