/*
 * Prepares a LogEventRequest for the getLeagueRewards event carrying a gacha id, and wraps the
 * reply as a LogEventResponse.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogEventRequest_getLeagueRewards : GSTypedRequest<LogEventRequest_getLeagueRewards, LogEventResponse>
	{
		public LogEventRequest_getLeagueRewards() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "getLeagueRewards");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Writes the gacha id as a string field and returns this instance.
		/// </summary>
		public LogEventRequest_getLeagueRewards Set_gachaId( string value )
		{
			request.AddString("gachaId", value);
			return this;
		}
	}
}
