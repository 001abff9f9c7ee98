/*
 * Prepares a LogChallengeEventRequest for the gameResult event, reporting a finished match as a
 * mix of number and string fields, and wraps the reply as a LogChallengeEventResponse. Each setter
 * adds one field to the inherited request data and returns this instance, so a whole result can be
 * filled in one chained expression.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogChallengeEventRequest_gameResult : GSTypedRequest<LogChallengeEventRequest_gameResult, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_gameResult() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "gameResult");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_gameResult SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		/// <summary>
		/// Counts are added with AddNumber from a long, so a value such as 3 is sent as a number,
		/// not as text.
		/// </summary>
		public LogChallengeEventRequest_gameResult Set_goalsScored( long value )
		{
			request.AddNumber("goalsScored", value);
			return this;
		}

		public LogChallengeEventRequest_gameResult Set_opponentScore( long value )
		{
			request.AddNumber("opponentScore", value);
			return this;
		}

		/// <summary>
		/// Unlike the counts, this flag is sent as a string, so the caller chooses its text form.
		/// </summary>
		public LogChallengeEventRequest_gameResult Set_playerAborted( string value )
		{
			request.AddString("playerAborted", value);
			return this;
		}

		public LogChallengeEventRequest_gameResult Set_shotsTaken( long value )
		{
			request.AddNumber("shotsTaken", value);
			return this;
		}

		public LogChallengeEventRequest_gameResult Set_goalsBlocked( long value )
		{
			request.AddNumber("goalsBlocked", value);
			return this;
		}

		public LogChallengeEventRequest_gameResult Set_isFTUE( string value )
		{
			request.AddString("isFTUE", value);
			return this;
		}
	}
}
