/*
 * Sends an "AroundMeLeaderboardRequest" bound to the "Champion" leaderboard. The constructor sets
 * the request type and short code. The chained setters each write one option into the inherited
 * request object and return this instance. BuildResponse hands back the reply wrapped as
 * AroundMeLeaderboardResponse_Champion. It follows the same pattern as the Allstar and Beginner
 * variants and differs only in the short code and the response type.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	
	public class AroundMeLeaderboardRequest_Champion : GSTypedRequest<AroundMeLeaderboardRequest_Champion, AroundMeLeaderboardResponse_Champion>
	{
        public AroundMeLeaderboardRequest_Champion() : 
				base("AroundMeLeaderboardRequest")
		{
			// The short code is fixed here, and no setter in the class overrides it.
			request.AddString("leaderboardShortCode", "Champion");
		}
		
		public AroundMeLeaderboardRequest_Champion SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		public AroundMeLeaderboardRequest_Champion SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		/// <summary>
		/// includeFirst and includeLast are plain longs, stored as given without range checks in
		/// this class.
		/// </summary>
		public AroundMeLeaderboardRequest_Champion SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		public AroundMeLeaderboardRequest_Champion SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		public AroundMeLeaderboardRequest_Champion SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		public AroundMeLeaderboardRequest_Champion SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		public AroundMeLeaderboardRequest_Champion SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
		/// <summary>
		/// Wraps the raw GSObject reply so callers get the Champion-typed response.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new AroundMeLeaderboardResponse_Champion(response);
		}
	}
}
