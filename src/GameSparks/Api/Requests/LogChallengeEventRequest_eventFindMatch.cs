/*
 * Prepares a LogChallengeEventRequest for the eventFindMatch event and wraps the reply as a
 * LogChallengeEventResponse. Each setter writes one named field into the inherited request data
 * and returns this same instance, so calls chain, for example
 * SetChallengeInstanceId("c1").Set_eventId("e1").
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogChallengeEventRequest_eventFindMatch : GSTypedRequest<LogChallengeEventRequest_eventFindMatch, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_eventFindMatch() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "eventFindMatch");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_eventFindMatch SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_eventFindMatch Set_acceptedRegions(GSData value)
		{
			// Added with AddObject, so the regions are sent as a nested data object rather than as
			// a string.
			request.AddObject("acceptedRegions", value);
			return this;
		}

		public LogChallengeEventRequest_eventFindMatch Set_eventId( string value )
		{
			request.AddString("eventId", value);
			return this;
		}
	}
}
