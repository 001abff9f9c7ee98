/*
 * Builds a leaderboard data request for the leaderboard with short code "Advanced" and wraps the
 * reply in LeaderboardDataResponse_Advanced. The constructor sets the request type and the short
 * code. Every setter writes one named field into the shared request data and returns this, so
 * options can be chained in any order before the request is sent.
 */
namespace GameSparks.Api.Requests
{
    using System.Collections.Generic;
    using GameSparks.Core;
	using GameSparks.Api.Responses;	
	
	public class LeaderboardDataRequest_Advanced : GSTypedRequest<LeaderboardDataRequest_Advanced, LeaderboardDataResponse_Advanced>
	{
		public LeaderboardDataRequest_Advanced() : 
				base("LeaderboardDataRequest")
		{
			// The short code is set once here, and no setter in this class replaces it.
			request.AddString("leaderboardShortCode", "Advanced");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new LeaderboardDataResponse_Advanced(response);
		}

		public LeaderboardDataRequest_Advanced SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}

		public LeaderboardDataRequest_Advanced SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}

		public LeaderboardDataRequest_Advanced SetFriendIds(List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}

		public LeaderboardDataRequest_Advanced SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}

		public LeaderboardDataRequest_Advanced SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}

		public LeaderboardDataRequest_Advanced SetOffset(long offset)
		{
			// No range check is made here, so any long value, including a negative one, is handed
			// to the request data.
			request.AddNumber("offset", offset);
			return this;
		}

		public LeaderboardDataRequest_Advanced SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}

		public LeaderboardDataRequest_Advanced SetTeamIds(List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}

		public LeaderboardDataRequest_Advanced SetTeamTypes(List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}

	}
}
