/*
 * Sends a LogChallengeEventRequest with event key setUploadImageId and wraps the reply in
 * LogChallengeEventResponse. The challenge instance id and the last upload id are the only fields
 * added, each by a setter that returns this for chaining.
 */
namespace GameSparks.Api.Requests
{
        using GameSparks.Core;
	using GameSparks.Api.Responses;	
	
	public class LogChallengeEventRequest_setUploadImageId : GSTypedRequest<LogChallengeEventRequest_setUploadImageId, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_setUploadImageId() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "setUploadImageId");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

        public LogChallengeEventRequest_setUploadImageId SetChallengeInstanceId(string challengeInstanceId)
        {
            request.AddString("challengeInstanceId", challengeInstanceId);
            return this;
        }

        public LogChallengeEventRequest_setUploadImageId Set_lastUploadId(string value)
		{
			// Passed on as a string without any check.
			request.AddString("lastUploadId", value);
			return this;
		}
	}
}
