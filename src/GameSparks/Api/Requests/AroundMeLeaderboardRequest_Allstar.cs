/*
 * Sends an "AroundMeLeaderboardRequest" fixed to the "Allstar" leaderboard. The constructor names
 * the request type and stores the short code. Each setter writes one field into the inherited
 * request object and returns the same instance, so calls can be chained before sending.
 * BuildResponse turns the reply into AroundMeLeaderboardResponse_Allstar, whose lists yield
 * _LeaderboardEntry_Allstar items.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	
	public class AroundMeLeaderboardRequest_Allstar : GSTypedRequest<AroundMeLeaderboardRequest_Allstar, AroundMeLeaderboardResponse_Allstar>
	{
		public AroundMeLeaderboardRequest_Allstar() : 
				base("AroundMeLeaderboardRequest")
		{
			// The short code is set once here, and no setter in this class changes it, so an
			// instance always targets the "Allstar" board.
			request.AddString("leaderboardShortCode", "Allstar");
		}
		
		/// <summary>
		/// Numeric options are stored as longs under the key named in each call, for example
		/// entryCount 10 is sent as "entryCount": 10.
		/// </summary>
		public AroundMeLeaderboardRequest_Allstar SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		public AroundMeLeaderboardRequest_Allstar SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		public AroundMeLeaderboardRequest_Allstar SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		public AroundMeLeaderboardRequest_Allstar SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		public AroundMeLeaderboardRequest_Allstar SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		public AroundMeLeaderboardRequest_Allstar SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		public AroundMeLeaderboardRequest_Allstar SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
		/// <summary>
		/// Gives back the reply wrapped in the Allstar-typed response, not the plain base response.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new AroundMeLeaderboardResponse_Allstar(response);
		}
	}
}
