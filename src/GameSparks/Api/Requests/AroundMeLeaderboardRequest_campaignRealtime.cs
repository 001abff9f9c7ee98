/*
 * Sends an "AroundMeLeaderboardRequest" fixed to the "campaignRealtime" leaderboard. The
 * constructor records the request type and short code. Each setter adds one option to the
 * inherited request object and returns the same instance for chaining. BuildResponse wraps the
 * reply as AroundMeLeaderboardResponse_campaignRealtime, whose lists yield
 * _LeaderboardEntry_campaignRealtime items carrying level and score.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	
	public class AroundMeLeaderboardRequest_campaignRealtime : GSTypedRequest<AroundMeLeaderboardRequest_campaignRealtime, AroundMeLeaderboardResponse_campaignRealtime>
	{
		public AroundMeLeaderboardRequest_campaignRealtime() : 
				base("AroundMeLeaderboardRequest")
		{
			// The short code is case-sensitive text, and this class writes it once with no setter
			// to change it.
			request.AddString("leaderboardShortCode", "campaignRealtime");
		}
		
		/// <summary>
		/// entryCount is passed through as a long with no bounds check here.
		/// </summary>
		public AroundMeLeaderboardRequest_campaignRealtime SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		public AroundMeLeaderboardRequest_campaignRealtime SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		public AroundMeLeaderboardRequest_campaignRealtime SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		public AroundMeLeaderboardRequest_campaignRealtime SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		/// <summary>
		/// The social flag is sent as a boolean field, not as a number.
		/// </summary>
		public AroundMeLeaderboardRequest_campaignRealtime SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		public AroundMeLeaderboardRequest_campaignRealtime SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		public AroundMeLeaderboardRequest_campaignRealtime SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
		/// <summary>
		/// Wraps the reply so callers read the campaignRealtime-typed entry lists.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new AroundMeLeaderboardResponse_campaignRealtime(response);
		}
	}
}
