using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Core;
using Newtonsoft.Json;
using SelneRa;
using SelneRa.Gameplay.Achievements;
using UnityEngine;

namespace BRADADEX.WebService
{
	/// <summary>
	/// The player's progress on one achievement: the progress value and the index of the highest
	/// tier unlocked (-1 for none). The static calls read and post progress, keeping the player's
	/// achievementProgress in step with the server's answer.
	/// </summary>
	[Serializable]
	public class AchievementProgress
	{
		[JsonProperty]
		public int playerValue { get; private set; }

		[JsonProperty]
		public int tierIndexUnlocked { get; private set; }

		/// <summary>
		/// Fetches the progress of every achievement; the callback gets false on a server error or
		/// an unreadable reply, in which case the player's progress is left as it was.
		/// </summary>
		public static void GetAchievementProgress(Action<bool> callback = null)
		{
			new LogEventRequest()
				.SetEventKey("achievementGetProgress")
				.Send((response) =>
				{
					bool success = false;
					if (!response.HasErrors)
					{
						if (CGDebug.CanLog(CGDebug.Mask.WebService))
							Debug.Log("AchievementProgress::GetAchievementProgress : " + response.JSONString);

						success = ApplyProgress(response.ScriptData);
					}

					if (callback != null)
						callback(success);
				});
		}

		/// <summary>
		/// Adds each value to the progress of its achievement on the server, which answers with the
		/// new progress of every achievement.
		/// </summary>
		public static void UpdateMultipleProgress(Dictionary<AchievementType, int> progress, Action<bool> callback)
		{
			GSRequestData data = new GSRequestData();
			if (progress != null)
			{
				foreach (KeyValuePair<AchievementType, int> pair in progress)
				{
					data.AddNumber(pair.Key.ToString(), pair.Value);
				}
			}

			new LogEventRequest()
				.SetEventKey("achievementUpdateProgress")
				.SetEventAttribute("progress", data)
				.Send((response) =>
				{
					bool success = false;
					if (!response.HasErrors)
					{
						if (CGDebug.CanLog(CGDebug.Mask.WebService))
							Debug.Log("AchievementProgress::UpdateMultipleProgress : " + response.JSONString);

						success = ApplyProgress(response.ScriptData);
					}

					if (callback != null)
						callback(success);
				});
		}

		/// <summary>
		/// Replaces the player's progress with the reply's "achievementProgress", keyed by
		/// achievement type name; false when it is missing or unreadable.
		/// </summary>
		static bool ApplyProgress(GSData scriptData)
		{
			try
			{
				GSData progress = scriptData.GetGSData("achievementProgress");
				if (progress == null)
				{
					return false;
				}
				UserData.pPlayer.SetAchievementProgress(progress.JSON.FromJson<Dictionary<string, AchievementProgress>>());
				return true;
			}
			catch (Exception e)
			{
				CGDebug.LogException(e, CGDebug.Priority.High);
			}
			return false;
		}
	}
}
