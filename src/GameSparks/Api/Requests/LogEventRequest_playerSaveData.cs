/*
 * Builds a LogEventRequest with eventKey playerSaveData that carries two optional GSData objects,
 * privateData and publicData, each set by a chainable setter; the reply is wrapped as a
 * LogEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogEventRequest_playerSaveData : GSTypedRequest<LogEventRequest_playerSaveData, LogEventResponse>
	{
		public LogEventRequest_playerSaveData() : base("LogEventRequest")
		{
			request.AddString("eventKey", "playerSaveData");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}

		public LogEventRequest_playerSaveData Set_privateData(GSData value)
        {
			request.AddObject("privateData", value);
			return this;
		}

		public LogEventRequest_playerSaveData Set_publicData(GSData value)
        {
			request.AddObject("publicData", value);
			// Returns this so both setters can be chained on one request.
			return this;
		}
	}
}
