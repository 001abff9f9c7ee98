/*
 * Prepares a LogEventRequest for the inputScore event, sending a score with league, date, group
 * and upload fields, and wraps the reply as a LogEventResponse. No challenge instance id is sent.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogEventRequest_inputScore : GSTypedRequest<LogEventRequest_inputScore, LogEventResponse>
	{
		public LogEventRequest_inputScore() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "inputScore");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		public LogEventRequest_inputScore Set_score( long value )
		{
			request.AddNumber("score", value);
			return this;
		}

		/// <summary>
		/// Arena and group are numbers taken from a long, while tier, date and URL are strings.
		/// </summary>
		public LogEventRequest_inputScore Set_leagueArena( long value )
		{
			request.AddNumber("leagueArena", value);
			return this;
		}

		public LogEventRequest_inputScore Set_leagueTier( string value )
		{
			request.AddString("leagueTier", value);
			return this;
		}

		/// <summary>
		/// The date string is sent unchanged, so its layout is the caller's choice.
		/// </summary>
		public LogEventRequest_inputScore Set_date( string value )
		{
			request.AddString("date", value);
			return this;
		}

		public LogEventRequest_inputScore Set_group( long value )
		{
			request.AddNumber("group", value);
			return this;
		}

		public LogEventRequest_inputScore Set_lastUploadUrl( string value )
		{
			request.AddString("lastUploadUrl", value);
			return this;
		}
	}
}
