/*
 * Sends a "LeaderboardDataRequest" fixed to the "Allstar" leaderboard. The constructor stores the
 * request type and short code. Chained setters add options to the inherited request object, and
 * each returns the same instance. Besides the options the around-me request takes, this one also
 * accepts challengeInstanceId and offset. BuildResponse wraps the reply as
 * LeaderboardDataResponse_Allstar, which reads entries as _LeaderboardEntry_Allstar.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	
	public class LeaderboardDataRequest_Allstar : GSTypedRequest<LeaderboardDataRequest_Allstar, LeaderboardDataResponse_Allstar>
	{
		public LeaderboardDataRequest_Allstar() : 
				base("LeaderboardDataRequest")
		{
			// The short code is written once here, and no setter in this class replaces it.
			request.AddString("leaderboardShortCode", "Allstar");
		}
		
		/// <summary>
		/// The challenge id is stored as a string field, and the value is passed as given.
		/// </summary>
		public LeaderboardDataRequest_Allstar SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LeaderboardDataRequest_Allstar SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		public LeaderboardDataRequest_Allstar SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		public LeaderboardDataRequest_Allstar SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		public LeaderboardDataRequest_Allstar SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		/// <summary>
		/// offset is a long stored unchecked, for example SetOffset(20) sends "offset": 20.
		/// </summary>
		public LeaderboardDataRequest_Allstar SetOffset(long offset)
		{
			request.AddNumber("offset", offset);
			return this;
		}
		public LeaderboardDataRequest_Allstar SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		public LeaderboardDataRequest_Allstar SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		public LeaderboardDataRequest_Allstar SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
		/// <summary>
		/// Wraps the reply in the Allstar-typed data response.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LeaderboardDataResponse_Allstar(response);
		}
	}
}
