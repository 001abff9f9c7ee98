/*
 * Sends a LogChallengeEventRequest with event key playerSaveData and wraps the reply in
 * LogChallengeEventResponse. The private and public data are nested GSData objects added under
 * their own keys, next to the challenge instance id; each setter returns this so the calls chain.
 */
namespace GameSparks.Api.Requests
{
        using GameSparks.Core;
	using GameSparks.Api.Responses;	
	
	public class LogChallengeEventRequest_playerSaveData : GSTypedRequest<LogChallengeEventRequest_playerSaveData, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_playerSaveData() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "playerSaveData");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

        public LogChallengeEventRequest_playerSaveData SetChallengeInstanceId(string challengeInstanceId)
        {
            request.AddString("challengeInstanceId", challengeInstanceId);
            return this;
        }

        public LogChallengeEventRequest_playerSaveData Set_privateData(GSData value)
		{
			// The whole object is nested under one key rather than merged into the top level of
			// the request.
			request.AddObject("privateData", value);
			return this;
		}

		public LogChallengeEventRequest_playerSaveData Set_publicData(GSData value)
		{
			request.AddObject("publicData", value);
			return this;
		}
	}
}
