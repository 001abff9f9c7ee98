using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Core;
using SelneRa;
using UnityEngine;

namespace BRADADEX.WebService
{
	/// <summary>
	/// Reads and writes the player's record on the server: the free-form public and private data,
	/// the profile details and the display name.
	/// </summary>
	public static class GSUserData
	{
		/// <summary>
		/// Saves the values under their keys in the player's public data (isPublic) or private
		/// data. Once the server accepts public values they are also written to the local
		/// player's publicData, so reads see them at once. The callback gets false on a server
		/// error.
		/// </summary>
		public static void SavePlayerData(Dictionary<string, object> data, Action<bool> callback = null, bool isPublic = true)
		{
			GSData values = new GSData(data);

			new LogEventRequest()
				.SetEventKey("playerSaveData")
				.SetEventAttribute(isPublic ? "publicData" : "privateData", values)
				.Send((response) =>
				{
					bool success = !response.HasErrors;

					if (success)
					{
						if (CGDebug.CanLog(CGDebug.Mask.WebService))
							Debug.Log("GSUserData::SavePlayerData : " + response.JSONString);

						if (isPublic && data != null && UserData.pPlayer != null)
						{
							if (UserData.pPlayer.publicData == null)
							{
								UserData.pPlayer.publicData = new Dictionary<string, object>();
							}
							foreach (KeyValuePair<string, object> pair in data)
							{
								UserData.pPlayer.publicData[pair.Key] = pair.Value;
							}
						}
					}
					else
					{
						CGDebug.LogException("GSUserData::SavePlayerData failed : " + response.Errors.JSON, CGDebug.Priority.High);
					}

					if (callback != null)
						callback(success);
				});
		}

		/// <summary>
		/// Loads another player's public record. The callback gets null on a server error or an
		/// unreadable reply.
		/// </summary>
		public static void GetPlayerData(string playerId, Action<PlayerData> callback)
		{
			new LogEventRequest()
				.SetEventKey("playerGetData")
				.SetEventAttribute("pId", playerId)
				.Send((response) =>
				{
					PlayerData playerData = null;

					if (!response.HasErrors)
					{
						try
						{
							playerData = response.ScriptData.GetGSData("player").JSON.FromJson<PlayerData>();
						}
						catch (Exception e)
						{
							CGDebug.LogException(e, CGDebug.Priority.High);
						}
					}

					if (callback != null)
						callback(playerData);
				});
		}

		/// <summary>
		/// Sends the local player's profile details (language, country, gender, Facebook avatar
		/// choice) so other players see them.
		/// </summary>
		public static void ChangeUserDetails(Action<bool> callback = null)
		{
			LocalPlayerData player = UserData.pPlayer;

			new LogEventRequest()
				.SetEventKey("playerChangeDetails")
				.SetEventAttribute("language", player.language ?? string.Empty)
				.SetEventAttribute("countryCode", player.countryCode ?? string.Empty)
				.SetEventAttribute("isMale", player.isMale ? "true" : "false")
				.SetEventAttribute("useFBAvatar", (player.useFBAvatar.HasValue && player.useFBAvatar.Value) ? "true" : "false")
				.Send((response) =>
				{
					if (response.HasErrors)
						CGDebug.LogException("GSUserData::ChangeUserDetails failed : " + response.Errors.JSON, CGDebug.Priority.High);

					if (callback != null)
						callback(!response.HasErrors);
				});
		}

		/// <summary>
		/// Clears the player's record on the server (a developer tool).
		/// </summary>
		public static void ResetPlayerData(Action<bool> callback)
		{
			new LogEventRequest()
				.SetEventKey("playerResetData")
				.SetEventAttribute("code", "confirmed")
				.Send((response) =>
				{
					if (callback != null)
						callback(!response.HasErrors);
				});
		}

		/// <summary>
		/// Sets the debug level the server keeps for this player ("1" on, "0" off).
		/// </summary>
		public static void SetDebugStatus(string debugLevel, Action<bool> callback)
		{
			new LogEventRequest()
				.SetEventKey("PLAYER_SET_DEBUG_STATUS")
				.SetEventAttribute("DEBUG_LEVEL", debugLevel)
				.Send((response) =>
				{
					if (callback != null)
						callback(!response.HasErrors);
				});
		}

		/// <summary>
		/// Asks the server to rename the player; only an accepted name becomes the local display
		/// name. The callback gets false when the server refuses it.
		/// </summary>
		public static void SetNewDisplayName(string displayName, Action<bool> callback)
		{
			new LogEventRequest()
				.SetEventKey("playerSetDisplayName")
				.SetEventAttribute("displayName", displayName)
				.Send((response) =>
				{
					bool success = !response.HasErrors;
					if (success)
					{
						UserData.pPlayer.SetDisplayName(displayName);
					}

					if (callback != null)
						callback(success);
				});
		}
	}
}
