using System;
using GameSparks.Api.Requests;
using GameSparks.Core;
using SelneRa;
using UnityEngine;

namespace BRADADEX.WebService
{
	/// <summary>
	/// Career (single-player) matches on the server: a start that opens a match id and takes the
	/// try's lives, and the result reported against that id.
	/// </summary>
	public static class GSMatch
	{
		/// <summary>
		/// Id of the match the server opened last; empty until a start succeeds.
		/// </summary>
		public static string MatchID { get; private set; } = string.Empty;

		/// <summary>
		/// Opens a match of the career level. The reply's match id becomes MatchID, and the lives
		/// the server left the player replace the local count.
		/// </summary>
		public static void MatchStart(int level, Action<bool> callback = null)
		{
			new LogEventRequest()
				.SetEventKey("singlePlayerMatchStart")
				.SetEventAttribute("level", level)
				.Send((response) =>
				{
					bool success = false;
					if (!response.HasErrors)
					{
						if (CGDebug.CanLog(CGDebug.Mask.WebService))
							Debug.Log("GSMatch::MatchStart : " + response.JSONString);

						GSData data = response.ScriptData;
						string matchId = data.GetString("matchId");
						if (!string.IsNullOrEmpty(matchId))
						{
							MatchID = matchId;
							UserData.pPlayer.SetSinglePlayerMatchId(matchId);
						}

						int? energyCurrent = data.GetInt("energyCurrent");
						if (energyCurrent.HasValue)
						{
							EnergyManager energy = EnergyManager.GetInstance();
							// The player record keeps the same count, which lives added later add to.
							energy.AddEnergy(energyCurrent.Value - energy.EnergyCount);
							energy.EnergyUpdate(energyCurrent.Value, data.GetInt("energyMax") ?? energy.MaxEnergy);
						}
						success = true;
					}
					else
					{
						CGDebug.LogException("GSMatch::MatchStart failed : " + response.Errors.JSON, CGDebug.Priority.High);
					}

					if (callback != null)
						callback(success);
				});
		}

		/// <summary>
		/// Reports the result of the match: its score and success, 1 for a win and 0 for a loss.
		/// </summary>
		public static void MatchResults(string matchId, int score, int success, Action<bool> callback = null)
		{
			new LogEventRequest()
				.SetEventKey("singlePlayerMatchResults")
				.SetEventAttribute("matchId", matchId ?? string.Empty)
				.SetEventAttribute("score", score)
				.SetEventAttribute("success", success)
				.Send((response) =>
				{
					if (response.HasErrors)
						CGDebug.LogException("GSMatch::MatchResults failed : " + response.Errors.JSON, CGDebug.Priority.High);
					else if (CGDebug.CanLog(CGDebug.Mask.WebService))
						Debug.Log("GSMatch::MatchResults : " + response.JSONString);

					if (callback != null)
						callback(!response.HasErrors);
				});
		}
	}
}
