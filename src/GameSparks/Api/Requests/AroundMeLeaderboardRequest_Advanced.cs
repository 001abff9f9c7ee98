/*
 * Builds an around-me leaderboard request whose leaderboard short code is fixed to "Advanced", and
 * wraps the reply in AroundMeLeaderboardResponse_Advanced so callers get the extended entry
 * fields. The constructor names the request type and the short code. Each setter then adds one
 * field to the shared request data and returns the same object, so calls can be chained before
 * sending.
 */
namespace GameSparks.Api.Requests
{
    using System.Collections.Generic;
    using GameSparks.Core;
	using GameSparks.Api.Responses;	
	
	public class AroundMeLeaderboardRequest_Advanced : GSTypedRequest<AroundMeLeaderboardRequest_Advanced, AroundMeLeaderboardResponse_Advanced>
	{
		public AroundMeLeaderboardRequest_Advanced() : 
				base("AroundMeLeaderboardRequest")
		{
			// Set once here; no setter in this class changes the short code.
			request.AddString("leaderboardShortCode", "Advanced");
		}
		
		override protected GSTypedResponse BuildResponse(GSObject response)
		{
			return new AroundMeLeaderboardResponse_Advanced(response);
		}

		public AroundMeLeaderboardRequest_Advanced SetEntryCount(long entryCount)
		{
			// Returning this allows chaining, for example SetEntryCount(5).SetSocial(true).
			request.AddNumber("entryCount", entryCount);
			return this;
		}

		public AroundMeLeaderboardRequest_Advanced SetFriendIds(List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}

		public AroundMeLeaderboardRequest_Advanced SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}

		public AroundMeLeaderboardRequest_Advanced SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}

		public AroundMeLeaderboardRequest_Advanced SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}

		public AroundMeLeaderboardRequest_Advanced SetTeamIds(List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}

		public AroundMeLeaderboardRequest_Advanced SetTeamTypes(List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}

	}
}
