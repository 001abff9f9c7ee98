using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;
using UnityEngine;

namespace SelneRa
{
	/// <summary>
	/// Leaderboards in the web-service style: every call answers its handler with
	/// (COMPLETE, JSON text, user data) or (ERROR, error JSON, user data). Leaderboard rows are
	/// handed over as a JSON array of LBEntry.
	/// </summary>
	public static class WSLeague
	{
		/// <summary>
		/// Short code of the all-time medals leaderboard.
		/// </summary>
		public static string pAllTimeLeaderboard
		{
			get { return "allTimeMedals"; }
		}

		/// <summary>
		/// Short code of the weekly tournament winnings leaderboard.
		/// </summary>
		public static string pWeeklyLeaderboard
		{
			get { return "weeklyWinnings"; }
		}

		public static void PostToGlobalLeaderboard(Action<WebServiceEvent, string, object> callback, string leaderboard, int score)
		{
			new LogEventRequest()
				.SetEventKey("inputScore")
				.SetEventAttribute("leaderboard", leaderboard)
				.SetEventAttribute("score", score)
				.Send((response) => Answer(callback, response.HasErrors, response.HasErrors ? response.Errors : response.ScriptData, null));
		}

		/// <summary>
		/// Posts to the leaderboard of one zone (region) only.
		/// </summary>
		public static void PostToZonedLeaderboard(Action<WebServiceEvent, string, object> callback, string leaderboard, int score, string zone)
		{
			new LogEventRequest()
				.SetEventKey("inputScore")
				.SetEventAttribute("leaderboard", leaderboard)
				.SetEventAttribute("score", score)
				.SetEventAttribute("zone", zone ?? string.Empty)
				.Send((response) => Answer(callback, response.HasErrors, response.HasErrors ? response.Errors : response.ScriptData, null));
		}

		/// <summary>
		/// The top entryCount rows of the leaderboard.
		/// </summary>
		public static void GetGlobalLeaderboardLeaders(Action<WebServiceEvent, string, object> callback, string leaderboard, int entryCount, object userData)
		{
			GetLeaderboard(callback, leaderboard, entryCount, false, userData);
		}

		/// <summary>
		/// The top entryCount rows among the player's friends.
		/// </summary>
		public static void GetFriendsGlobalLeaderboard(Action<WebServiceEvent, string, object> callback, string leaderboard, int entryCount)
		{
			GetLeaderboard(callback, leaderboard, entryCount, true, null);
		}

		/// <summary>
		/// The top entryCount rows of the leaderboard's previous week, from the reply's "winners".
		/// </summary>
		public static void GetLastWeekWinners(Action<WebServiceEvent, string, object> callback, string leaderboard, int entryCount)
		{
			new LogEventRequest()
				.SetEventKey("getLastWeekWinners")
				.SetEventAttribute("leaderboard", leaderboard)
				.SetEventAttribute("count", entryCount)
				.Send((response) =>
				{
					if (response.HasErrors)
					{
						Answer(callback, true, response.Errors, null);
						return;
					}
					Answer(callback, false, ToEntries(response.ScriptData.GetGSDataList("winners")), null);
				});
		}

		static void GetLeaderboard(Action<WebServiceEvent, string, object> callback, string leaderboard, int entryCount, bool socialOnly, object userData)
		{
			new LeaderboardDataRequest()
				.SetDontErrorOnNotSocial(true)
				.SetSocial(socialOnly)
				.SetLeaderboardShortCode(leaderboard)
				.SetEntryCount(entryCount)
				.Send((response) =>
				{
					if (response.HasErrors)
					{
						Answer(callback, true, response.Errors, userData);
						return;
					}
					Answer(callback, false, ToEntries(response.BaseData.GetGSDataList("data")), userData);
				});
		}

		/// <summary>
		/// Leaderboard rows ("rank", "score", "userId", "userName", "country", "profileUrl") as a
		/// JSON array of LBEntry.
		/// </summary>
		static string ToEntries(List<GSData> rows)
		{
			List<LBEntry> entries = new List<LBEntry>();
			if (rows != null)
			{
				foreach (GSData row in rows)
				{
					LBEntry entry = new LBEntry();
					entry.rank = (int)row.GetLong("rank").GetValueOrDefault();
					entry.score = row.GetLong("score").GetValueOrDefault();
					entry.member = row.GetString("userId");
					entry.member_data = new MemberData();
					entry.member_data.name = row.GetString("userName");
					entry.member_data.country = row.GetString("country");
					entry.member_data.picUrl = row.GetString("profileUrl");
					entries.Add(entry);
				}
			}
			return JsonConvert.SerializeObject(entries);
		}

		static void Answer(Action<WebServiceEvent, string, object> callback, bool hasErrors, GSData data, object userData)
		{
			Answer(callback, hasErrors, data != null ? data.JSON : string.Empty, userData);
		}

		static void Answer(Action<WebServiceEvent, string, object> callback, bool hasErrors, string data, object userData)
		{
			if (hasErrors)
				CGDebug.LogException("WSLeague failed : " + data, CGDebug.Priority.High);

			if (callback != null)
				callback(hasErrors ? WebServiceEvent.ERROR : WebServiceEvent.COMPLETE, data, userData);
		}
	}
}
