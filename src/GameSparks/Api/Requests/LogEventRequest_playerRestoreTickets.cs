/*
 * Builds a LogEventRequest with eventKey playerRestoreTickets and no challenge id or other fields,
 * and wraps its reply as a LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_playerRestoreTickets : GSTypedRequest<LogEventRequest_playerRestoreTickets, LogEventResponse>
	{
		public LogEventRequest_playerRestoreTickets() : base("LogEventRequest")
		{
			request.AddString("eventKey", "playerRestoreTickets");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
	}
}
