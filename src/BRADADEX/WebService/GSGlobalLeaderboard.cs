using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Core;
using SelneRa;
using UnityEngine;

namespace BRADADEX.WebService
{
	/// <summary>
	/// The all-time medals leaderboard of every player.
	/// </summary>
	public static class GSGlobalLeaderboard
	{
		public const string GLOBAL_LEADERBOARD = "globalMedals";

		/// <summary>
		/// Reads the top entryCount rows; onFailure runs on a server error or an unreadable
		/// reply.
		/// </summary>
		public static void GetGlobalLeaderboard(int entryCount, Action<List<LeagueLeaderboardEntry>> onSuccess, Action onFailure)
		{
			new PVPLeague().GetPVPLeaderboard(entryCount, GLOBAL_LEADERBOARD, onSuccess, onFailure);
		}

		/// <summary>
		/// The player's rank and medals on the global leaderboard; 0 and 0 when the player has no
		/// entry. Not called back on a server error.
		/// </summary>
		public static void GetPlayerRankAndMedals(string playerId, Action<int, int> callback)
		{
			new LogEventRequest()
				.SetEventKey("getPlayerRankAndMedals")
				.SetEventAttribute("playerID", playerId)
				.SetEventAttribute("leaderboard", GLOBAL_LEADERBOARD)
				.Send((response) =>
				{
					if (response.HasErrors)
					{
						CGDebug.LogException("GSGlobalLeaderboard::GetPlayerRankAndMedals failed : " + response.Errors.JSON, CGDebug.Priority.High);
						return;
					}

					int rank = response.ScriptData.GetInt("rank").GetValueOrDefault();
					int medals = response.ScriptData.GetInt("medals").GetValueOrDefault();

					if (callback != null)
						callback(rank, medals);
				});
		}
	}
}
