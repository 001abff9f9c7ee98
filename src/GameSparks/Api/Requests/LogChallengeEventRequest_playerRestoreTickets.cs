/*
 * Builds a LogChallengeEventRequest with eventKey playerRestoreTickets, optionally tagged with a
 * challenge instance id, and wraps its reply as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_playerRestoreTickets : GSTypedRequest<LogChallengeEventRequest_playerRestoreTickets, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_playerRestoreTickets() : base("LogChallengeEventRequest")
		{
			// This key alone separates it from the playerRestoreEnergy request, which uses the
			// same request and response types.
			request.AddString("eventKey", "playerRestoreTickets");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// The unique id of a challenge instance
		/// </summary>
		public LogChallengeEventRequest_playerRestoreTickets SetChallengeInstanceId(string challengeInstanceId)
        {
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
	}
}
