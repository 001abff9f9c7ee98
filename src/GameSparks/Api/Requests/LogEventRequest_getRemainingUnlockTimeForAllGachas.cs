/*
 * Prepares a LogEventRequest for the getRemainingUnlockTimeForAllGachas event with no caller-set
 * fields, and wraps the reply as a LogEventResponse.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogEventRequest_getRemainingUnlockTimeForAllGachas : GSTypedRequest<LogEventRequest_getRemainingUnlockTimeForAllGachas, LogEventResponse>
	{
		public LogEventRequest_getRemainingUnlockTimeForAllGachas() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "getRemainingUnlockTimeForAllGachas");
		}
		
		/// <summary>
		/// Casts the raw reply to GSData before wrapping it.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
}
