/*
 * Sends a "LeaderboardDataRequest" for the "Beginner" leaderboard. The constructor sets the
 * request type and the fixed short code. Each setter writes one field into the inherited request
 * object and returns this instance, so options can be chained in any order before sending.
 * Compared with the around-me variant it adds challengeInstanceId and offset. BuildResponse
 * returns the reply as LeaderboardDataResponse_Beginner.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	
	public class LeaderboardDataRequest_Beginner : GSTypedRequest<LeaderboardDataRequest_Beginner, LeaderboardDataResponse_Beginner>
	{
        public LeaderboardDataRequest_Beginner() : 
				base("LeaderboardDataRequest")
		{
			// No setter here changes the short code, so every instance asks for "Beginner".
			request.AddString("leaderboardShortCode", "Beginner");
		}
		
		/// <summary>
		/// challengeInstanceId is stored under its own key as a string.
		/// </summary>
		public LeaderboardDataRequest_Beginner SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LeaderboardDataRequest_Beginner SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		public LeaderboardDataRequest_Beginner SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		public LeaderboardDataRequest_Beginner SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		public LeaderboardDataRequest_Beginner SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		/// <summary>
		/// offset is passed through as a long with no range check in this class.
		/// </summary>
		public LeaderboardDataRequest_Beginner SetOffset(long offset)
		{
			request.AddNumber("offset", offset);
			return this;
		}
		public LeaderboardDataRequest_Beginner SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		public LeaderboardDataRequest_Beginner SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		public LeaderboardDataRequest_Beginner SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
		/// <summary>
		/// Wraps the raw reply so callers get the Beginner-typed lists.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LeaderboardDataResponse_Beginner(response);
		}
	}
}
