// Stand-in for the GameSparks SDK's leaderboard responses: LeaderboardDataResponse and
// AroundMeLeaderboardResponse, whose "data" list holds one entry per ranked player.
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	public class LeaderboardDataResponse : GSTypedResponse
	{
		public LeaderboardDataResponse(GSData data) : base(data)
		{
		}

		public GSEnumerable<_LeaderboardData> Data
		{
			get { return new GSEnumerable<_LeaderboardData>(response.GetObjectList("data"), (data) => new _LeaderboardData(data)); }
		}

		/// <summary>One entry of the board.</summary>
		public class _LeaderboardData
		{
			protected readonly GSData response;

			public _LeaderboardData(GSData data)
			{
				response = data ?? new GSData();
			}

			/// <summary>
			/// This stub gives an entry only its user name and its named numbers, unlike the
			/// GameSparks SDK's entry, which also has rank and user id properties.
			/// </summary>
			public string UserName
			{
				get { return response.GetString("userName"); }
			}

			public long? GetNumberValue(string name)
			{
				return response.GetNumber(name);
			}
		}
	}

	public class AroundMeLeaderboardResponse : GSTypedResponse
	{
		public AroundMeLeaderboardResponse(GSData data) : base(data)
		{
		}

		public GSEnumerable<_LeaderboardData> Data
		{
			get { return new GSEnumerable<_LeaderboardData>(response.GetObjectList("data"), (data) => new _LeaderboardData(data)); }
		}

		/// <summary>One entry of the board.</summary>
		public class _LeaderboardData
		{
			protected readonly GSData response;

			public _LeaderboardData(GSData data)
			{
				response = data ?? new GSData();
			}

			public string UserName
			{
				get { return response.GetString("userName"); }
			}

			public long? GetNumberValue(string name)
			{
				return response.GetNumber(name);
			}
		}
	}
}
