using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Core;
using SelneRa;
using UnityEngine;

namespace BRADADEX.WebService
{
	/// <summary>
	/// The player's weekly PvP league: its leaderboard and the rewards it left for the player.
	/// </summary>
	public class PVPLeague
	{
		/// <summary>
		/// Reads the first entryCount rows of the league's leaderboard. onFailure runs on a server
		/// error or an unreadable reply, onSuccess otherwise, with the rows in the server's order.
		/// </summary>
		public void GetPVPLeaderboard(int entryCount, string leaderboard, Action<List<LeagueLeaderboardEntry>> onSuccess, Action onFailure)
		{
			new LeaderboardDataRequest()
				.SetLeaderboardShortCode(leaderboard)
				.SetEntryCount(entryCount)
				.Send((response) =>
				{
					List<LeagueLeaderboardEntry> entries = null;

					if (!response.HasErrors)
					{
						if (CGDebug.CanLog(CGDebug.Mask.WebService))
							Debug.Log("PVPLeague::GetPVPLeaderboard : " + response.JSONString);

						try
						{
							entries = new List<LeagueLeaderboardEntry>();
							List<GSData> rows = response.BaseData.GetGSDataList("data");
							if (rows != null)
							{
								foreach (GSData row in rows)
								{
									entries.Add(LeagueLeaderboardEntry.FromGSData(row));
								}
							}
						}
						catch (Exception e)
						{
							entries = null;
							CGDebug.LogException(e, CGDebug.Priority.High);
						}
					}

					if (entries != null)
					{
						if (onSuccess != null)
							onSuccess(entries);
					}
					else if (onFailure != null)
					{
						onFailure();
					}
				});
		}

		/// <summary>
		/// Asks for the bags (gacha ids) the last league week left for the player. The callback
		/// gets null on a server error, and an empty array when nothing is waiting.
		/// </summary>
		public void GetLeagueReward(Action<string[]> callback)
		{
			new LogEventRequest()
				.SetEventKey("getPendingLeagueRewards")
				.Send((response) =>
				{
					string[] rewards = null;

					if (!response.HasErrors)
					{
						List<string> list = response.ScriptData.GetStringList("leagueReward");
						rewards = list != null ? list.ToArray() : new string[0];
					}

					if (callback != null)
						callback(rewards);
				});
		}
	}
}
