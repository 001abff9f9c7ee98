/*
 * Prepares a LogChallengeEventRequest for the startGachaUnlock event and wraps the reply as a
 * LogChallengeEventResponse. It carries a challenge instance id, a slot id and a gacha id. Each
 * setter returns this instance, so all three fields can be set in one chain.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogChallengeEventRequest_startGachaUnlock : GSTypedRequest<LogChallengeEventRequest_startGachaUnlock, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_startGachaUnlock() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "startGachaUnlock");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_startGachaUnlock SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// The slot id and the gacha id are both plain strings.
		/// </summary>
		public LogChallengeEventRequest_startGachaUnlock Set_slotId( string value )
		{
			request.AddString("slotId", value);
			return this;
		}

		public LogChallengeEventRequest_startGachaUnlock Set_gachaId( string value )
		{
			request.AddString("gachaId", value);
			return this;
		}
	}
}
