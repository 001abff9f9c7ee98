/*
 * Sends a LogChallengeEventRequest with event key systemGetConfiguration and wraps the reply in
 * LogChallengeEventResponse. The client version goes as a string and the data sets as a nested
 * GSData object, alongside the challenge instance id; each setter writes one key and returns this
 * for chaining.
 */
namespace GameSparks.Api.Requests
{
        using GameSparks.Core;
	using GameSparks.Api.Responses;	
	
	public class LogChallengeEventRequest_systemGetConfiguration : GSTypedRequest<LogChallengeEventRequest_systemGetConfiguration, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_systemGetConfiguration() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "systemGetConfiguration");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

        public LogChallengeEventRequest_systemGetConfiguration SetChallengeInstanceId(string challengeInstanceId)
        {
            request.AddString("challengeInstanceId", challengeInstanceId);
            return this;
        }

        public LogChallengeEventRequest_systemGetConfiguration Set_clientVersion(string value)
		{
			request.AddString("clientVersion", value);
			return this;
		}

		public LogChallengeEventRequest_systemGetConfiguration Set_dataSets(GSData value)
		{
			// Nested as one object under dataSets.
			request.AddObject("dataSets", value);
			return this;
		}
	}
}
