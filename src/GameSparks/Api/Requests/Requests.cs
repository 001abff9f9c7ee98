/*
 * Two typed requests ask the server for its time by logging the "getServerTime" event, one as a
 * plain event and one tied to a challenge. Each constructor passes the request type to the base
 * and sets the event key. BuildResponse wraps the raw reply in the matching response type.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
//SERVICE - LogEventRequest_getServerTime
		public class LogEventRequest_getServerTime : GSTypedRequest<LogEventRequest_getServerTime,LogEventResponse>
		{
			public LogEventRequest_getServerTime() : base("LogEventRequest")
			{
				request.AddString("eventKey", "getServerTime");
			}
			
			protected override GSTypedResponse BuildResponse(GSObject response)
			{
				return new LogEventResponse((GSData)response);
			}
		}
//SERVICE - LogChallengeEventRequest_getServerTime
		public class LogChallengeEventRequest_getServerTime : GSTypedRequest<LogChallengeEventRequest_getServerTime,LogChallengeEventResponse>
		{
			public LogChallengeEventRequest_getServerTime() : base("LogChallengeEventRequest")
			{
				request.AddString("eventKey", "getServerTime");
			}
			
			protected override GSTypedResponse BuildResponse(GSObject response)
			{
				return new LogChallengeEventResponse((GSData)response);
			}
			
			public LogChallengeEventRequest_getServerTime SetChallengeInstanceId(string challengeInstanceId)
			{
				// Returns this so the setter can be chained onto the constructor call.
				request.AddString("challengeInstanceId", challengeInstanceId);
				return this;
			}
		}
	}
