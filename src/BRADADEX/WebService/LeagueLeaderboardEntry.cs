using System;
using GameSparks.Core;

namespace BRADADEX.WebService
{
	/// <summary>
	/// One row of a league or global leaderboard as the server lists it.
	/// </summary>
	[Serializable]
	public class LeagueLeaderboardEntry
	{
		public int rank;
		public string playerId;
		public string playerName;
		public int score;
		public string country;
		public string profileUrl;

		/// <summary>
		/// Reads one entry of a leaderboard reply ("rank", "userId", "userName", "score",
		/// "country", "profileUrl"); absent numbers read as 0.
		/// </summary>
		public static LeagueLeaderboardEntry FromGSData(GSData data)
		{
			LeagueLeaderboardEntry entry = new LeagueLeaderboardEntry();
			entry.rank = (int)data.GetLong("rank").GetValueOrDefault();
			entry.playerId = data.GetString("userId");
			entry.playerName = data.GetString("userName");
			entry.score = (int)data.GetLong("score").GetValueOrDefault();
			entry.country = data.GetString("country");
			entry.profileUrl = data.GetString("profileUrl");
			return entry;
		}
	}
}
