// Stand-in for the GameSparks SDK's LogEventRequest: logs a server event by its key; each event
// attribute is sent as a field of the request.
using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests
{
	public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
	{
		public LogEventRequest() : base("LogEventRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse(response);
		}

		public LogEventRequest SetEventKey(string eventKey)
		{
			request.AddString("eventKey", eventKey);
			return this;
		}

		public LogEventRequest SetEventAttribute(string attribute, string value)
		{
			request.AddString(attribute, value);
			return this;
		}

		public LogEventRequest SetEventAttribute(string attribute, long value)
		{
			request.AddNumber(attribute, value);
			return this;
		}

		public LogEventRequest SetEventAttribute(string attribute, GSData value)
		{
			request.AddObject(attribute, value);
			return this;
		}

		public LogEventRequest SetEventAttribute(string attribute, IList<string> value)
		{
			request.AddStringList(attribute, value);
			return this;
		}
	}
}
