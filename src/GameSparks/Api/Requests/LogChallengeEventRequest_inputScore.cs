/*
 * Prepares a LogChallengeEventRequest for the inputScore event, sending a score with league and
 * upload details, and wraps the reply as a LogChallengeEventResponse. Each setter writes one named
 * field and returns this instance, so the calls chain.
 */
namespace GameSparks.Api.Requests{
	
	using GameSparks.Core;
	using GameSparks.Api.Responses;
	
	public class LogChallengeEventRequest_inputScore : GSTypedRequest<LogChallengeEventRequest_inputScore, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_inputScore() : 
				base("LogChallengeEventRequest")
		{
			request.AddString("eventKey", "inputScore");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		
		public LogChallengeEventRequest_inputScore SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LogChallengeEventRequest_inputScore Set_score( long value )
		{
			request.AddNumber("score", value);
			return this;
		}

		/// <summary>
		/// Arena and group are numeric fields added from a long, while the tier is sent as a
		/// string.
		/// </summary>
		public LogChallengeEventRequest_inputScore Set_leagueArena( long value )
		{
			request.AddNumber("leagueArena", value);
			return this;
		}

		public LogChallengeEventRequest_inputScore Set_leagueTier( string value )
		{
			request.AddString("leagueTier", value);
			return this;
		}

		/// <summary>
		/// The date is passed through as a plain string with no parsing or formatting here, so the
		/// caller decides its layout.
		/// </summary>
		public LogChallengeEventRequest_inputScore Set_date( string value )
		{
			request.AddString("date", value);
			return this;
		}

		public LogChallengeEventRequest_inputScore Set_group( long value )
		{
			request.AddNumber("group", value);
			return this;
		}

		public LogChallengeEventRequest_inputScore Set_lastUploadUrl( string value )
		{
			request.AddString("lastUploadUrl", value);
			return this;
		}
	}
}
