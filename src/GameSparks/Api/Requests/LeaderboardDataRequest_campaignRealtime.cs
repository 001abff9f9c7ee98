/*
 * Sends a "LeaderboardDataRequest" fixed to the "campaignRealtime" leaderboard. The constructor
 * stores the request type and short code. Each chained setter writes one option into the inherited
 * request object and returns this instance. Beyond the around-me options, it also takes
 * challengeInstanceId and offset. BuildResponse wraps the reply as
 * LeaderboardDataResponse_campaignRealtime, whose entries expose level and score.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests{
	
	public class LeaderboardDataRequest_campaignRealtime : GSTypedRequest<LeaderboardDataRequest_campaignRealtime, LeaderboardDataResponse_campaignRealtime>
	{
		public LeaderboardDataRequest_campaignRealtime() : 
				base("LeaderboardDataRequest")
		{
			// The short code is written once, and no setter in the class overrides it.
			request.AddString("leaderboardShortCode", "campaignRealtime");
		}
		
		/// <summary>
		/// challengeInstanceId is sent as a string field under its own key.
		/// </summary>
		public LeaderboardDataRequest_campaignRealtime SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LeaderboardDataRequest_campaignRealtime SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		public LeaderboardDataRequest_campaignRealtime SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		public LeaderboardDataRequest_campaignRealtime SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		public LeaderboardDataRequest_campaignRealtime SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		/// <summary>
		/// offset is a plain long with no bounds check here.
		/// </summary>
		public LeaderboardDataRequest_campaignRealtime SetOffset(long offset)
		{
			request.AddNumber("offset", offset);
			return this;
		}
		public LeaderboardDataRequest_campaignRealtime SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		public LeaderboardDataRequest_campaignRealtime SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		public LeaderboardDataRequest_campaignRealtime SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
		/// <summary>
		/// Wraps the reply so callers read _LeaderboardEntry_campaignRealtime items.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LeaderboardDataResponse_campaignRealtime(response);
		}
	}
}
