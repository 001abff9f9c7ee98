/*
 * Builds a LogChallengeEventRequest whose eventKey is fixed to playerRestoreEnergy in the
 * constructor, and whose BuildResponse override wraps a reply as a LogChallengeEventResponse.
 */
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	public class LogChallengeEventRequest_playerRestoreEnergy : GSTypedRequest<LogChallengeEventRequest_playerRestoreEnergy, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_playerRestoreEnergy() : base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "playerRestoreEnergy");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			// The cast throws InvalidCastException if the reply object is not a GSData.
			return new LogChallengeEventResponse((GSData)response);
		}

		/// <summary>
		/// The unique id of a challenge instance
		/// </summary>
		public LogChallengeEventRequest_playerRestoreEnergy SetChallengeInstanceId(string challengeInstanceId)
        {
			request.AddString("challengeInstanceId", challengeInstanceId);
			// Returning this lets calls chain.
			return this;
		}
	}
}
