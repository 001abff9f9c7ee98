// Stand-in for the per-game generated GameSparks responses of the "Champion" board, which the
// game's own generated code names but does not hold: LeaderboardDataResponse_Champion and
// AroundMeLeaderboardResponse_Champion.
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	public class LeaderboardDataResponse_Champion : LeaderboardDataResponse
	{
		public LeaderboardDataResponse_Champion(GSData data) : base(data)
		{
		}
	}

	public class AroundMeLeaderboardResponse_Champion : AroundMeLeaderboardResponse
	{
		public AroundMeLeaderboardResponse_Champion(GSData data) : base(data)
		{
		}
	}
}
