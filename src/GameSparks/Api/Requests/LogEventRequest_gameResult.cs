/*
 * Prepares a LogEventRequest for the gameResult event, reporting a match as number and string
 * fields without a challenge instance id, and wraps the reply as a LogEventResponse. Each setter
 * adds one field and returns this instance for chaining.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogEventRequest_gameResult : GSTypedRequest<LogEventRequest_gameResult, LogEventResponse>
	{
		public LogEventRequest_gameResult() : 
				base("LogEventRequest")
		{
			request.AddString("eventKey", "gameResult");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		
		/// <summary>
		/// Counts go in with AddNumber from a long, so 2 goals are sent as the number 2.
		/// </summary>
		public LogEventRequest_gameResult Set_goalsScored( long value )
		{
			request.AddNumber("goalsScored", value);
			return this;
		}

		public LogEventRequest_gameResult Set_opponentScore( long value )
		{
			request.AddNumber("opponentScore", value);
			return this;
		}

		/// <summary>
		/// This flag, like isFTUE below, is sent as a string rather than as a boolean.
		/// </summary>
		public LogEventRequest_gameResult Set_playerAborted( string value )
		{
			request.AddString("playerAborted", value);
			return this;
		}

		public LogEventRequest_gameResult Set_shotsTaken( long value )
		{
			request.AddNumber("shotsTaken", value);
			return this;
		}

		public LogEventRequest_gameResult Set_goalsBlocked( long value )
		{
			request.AddNumber("goalsBlocked", value);
			return this;
		}

		public LogEventRequest_gameResult Set_isFTUE( string value )
		{
			request.AddString("isFTUE", value);
			return this;
		}
	}
}
