/*
 * Prepares a LogChallengeEventRequest for the gachaPull event and wraps the reply as a
 * LogChallengeEventResponse. It carries a challenge instance id, a gacha id and a slot id.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogChallengeEventRequest_gachaPull : GSTypedRequest<LogChallengeEventRequest_gachaPull, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_gachaPull() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "gachaPull");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_gachaPull SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_gachaPull Set_gachaId( string value )
		{
			request.AddString("gachaId", value);
			return this;
		}

		/// <summary>
		/// The slot id is sent as a string, unparsed, so any numeric slot has to be formatted by
		/// the caller.
		/// </summary>
		public LogChallengeEventRequest_gachaPull Set_slotId( string value )
		{
			request.AddString("slotId", value);
			return this;
		}
	}
}
