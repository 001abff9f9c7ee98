// Stand-in for the GameSparks SDK's leaderboard requests: LeaderboardDataRequest (a page of a
// board) and AroundMeLeaderboardRequest (the entries around the player).
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Builds GameSparks leaderboard requests for a page of a board or for the entries around the
	/// player. Each setter adds one named field and returns the request, and replies are read as
	/// their matching response types.
	/// </summary>
	public class LeaderboardDataRequest : GSTypedRequest<LeaderboardDataRequest, LeaderboardDataResponse>
	{
		public LeaderboardDataRequest() : base("LeaderboardDataRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LeaderboardDataResponse(response);
		}

		public LeaderboardDataRequest SetLeaderboardShortCode(string leaderboardShortCode)
		{
			request.AddString("leaderboardShortCode", leaderboardShortCode);
			return this;
		}

		public LeaderboardDataRequest SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}

		public LeaderboardDataRequest SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}

		public LeaderboardDataRequest SetDontErrorOnNotSocial(bool dontErrorOnNotSocial)
		{
			request.AddBoolean("dontErrorOnNotSocial", dontErrorOnNotSocial);
			return this;
		}
	}

	public class AroundMeLeaderboardRequest : GSTypedRequest<AroundMeLeaderboardRequest, AroundMeLeaderboardResponse>
	{
		public AroundMeLeaderboardRequest() : base("AroundMeLeaderboardRequest")
		{
		}

		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new AroundMeLeaderboardResponse(response);
		}

		public AroundMeLeaderboardRequest SetLeaderboardShortCode(string leaderboardShortCode)
		{
			request.AddString("leaderboardShortCode", leaderboardShortCode);
			return this;
		}

		public AroundMeLeaderboardRequest SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}

		public AroundMeLeaderboardRequest SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}

		public AroundMeLeaderboardRequest SetDontErrorOnNotSocial(bool dontErrorOnNotSocial)
		{
			request.AddBoolean("dontErrorOnNotSocial", dontErrorOnNotSocial);
			return this;
		}
	}
}
