using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Core;
using SelneRa;
using UnityEngine;

namespace BRADADEX.WebService
{
	/// <summary>
	/// The player's buddies (friends) on the server, known by buddy code or Facebook id. Adding a
	/// player who already asked for you approves the request; otherwise it sends one.
	/// </summary>
	public static class GSBuddySystem
	{
		public static void AddBuddy(string buddyCode, Action<bool> callback)
		{
			new LogEventRequest()
				.SetEventKey("buddyAdd")
				.SetEventAttribute("buddyCode", buddyCode)
				.Send((response) =>
				{
					// A request that went out is told to the web-service listeners too, who keep
					// the list of requests sent.
					if (!response.HasErrors && WSBuddySystem.OnBuddyRequestSent != null)
						WSBuddySystem.OnBuddyRequestSent(buddyCode);

					OnBuddyChanged("AddBuddy", response.HasErrors, response.ScriptData, callback);
				});
		}

		public static void AddFBBuddy(string facebookId, Action<bool> callback)
		{
			new LogEventRequest()
				.SetEventKey("buddyAddFB")
				.SetEventAttribute("facebookId", facebookId)
				.Send((response) => OnBuddyChanged("AddFBBuddy", response.HasErrors, response.ScriptData, callback));
		}

		/// <summary>
		/// Removes a buddy, or rejects the buddy's pending request.
		/// </summary>
		public static void RemoveBuddy(string buddyCode, Action<bool> callback)
		{
			new LogEventRequest()
				.SetEventKey("buddyRemove")
				.SetEventAttribute("buddyCode", buddyCode)
				.Send((response) => OnBuddyChanged("RemoveBuddy", response.HasErrors, response.ScriptData, callback));
		}

		/// <summary>
		/// Every buddy and request, each with its buddyStatus ("Pending", "Approved", ...).
		/// </summary>
		public static void GetBuddies(Action<List<RemotePlayerData>> callback)
		{
			new LogEventRequest()
				.SetEventKey("buddyGetAll")
				.Send((response) => OnPlayersReceived("GetBuddies", response.HasErrors, response.ScriptData, callback));
		}

		/// <summary>
		/// count players picked at random by the server, for the player to befriend.
		/// </summary>
		public static void GetRandomPlayers(int count, Action<List<RemotePlayerData>> callback)
		{
			new LogEventRequest()
				.SetEventKey("playerGetRandom")
				.SetEventAttribute("count", count)
				.Send((response) => OnPlayersReceived("GetRandomPlayers", response.HasErrors, response.ScriptData, callback));
		}

		/// <summary>
		/// The players behind the given Facebook ids who play the game.
		/// </summary>
		public static void GetFbBuddies(List<string> facebookIds, Action<List<RemotePlayerData>> callback)
		{
			new LogEventRequest()
				.SetEventKey("buddyGetFB")
				.SetEventAttribute("facebookIds", facebookIds ?? new List<string>())
				.Send((response) => OnPlayersReceived("GetFbBuddies", response.HasErrors, response.ScriptData, callback));
		}

		/// <summary>
		/// After a change the reply's "buddies" replace the local player's; a server error shows
		/// the failure popup. The callback gets whether the server accepted the change.
		/// </summary>
		static void OnBuddyChanged(string call, bool hasErrors, GSData scriptData, Action<bool> callback)
		{
			if (hasErrors)
			{
				Singleton<GuiManager>.Instance.popupPanel.ShowPanel("api_fail_response");
			}
			else
			{
				if (CGDebug.CanLog(CGDebug.Mask.WebService))
					Debug.Log("GSBuddySystem::" + call + " : " + scriptData.JSON);

				try
				{
					GSData buddies = scriptData.GetGSData("buddies");
					if (buddies != null)
					{
						UserData.pPlayer.buddies = buddies.JSON.FromJson<Dictionary<string, GSBuddyData>>();
					}
				}
				catch (Exception e)
				{
					CGDebug.LogException(e, CGDebug.Priority.High);
				}
			}

			if (callback != null)
				callback(!hasErrors);
		}

		/// <summary>
		/// The callback gets the reply's "players", or null on a server error or an unreadable
		/// reply.
		/// </summary>
		static void OnPlayersReceived(string call, bool hasErrors, GSData scriptData, Action<List<RemotePlayerData>> callback)
		{
			List<RemotePlayerData> players = null;

			if (!hasErrors)
			{
				if (CGDebug.CanLog(CGDebug.Mask.WebService))
					Debug.Log("GSBuddySystem::" + call + " : " + scriptData.JSON);

				try
				{
					players = new List<RemotePlayerData>();
					List<GSData> list = scriptData.GetGSDataList("players");
					if (list != null)
					{
						foreach (GSData data in list)
						{
							players.Add(data.JSON.FromJson<RemotePlayerData>());
						}
					}
				}
				catch (Exception e)
				{
					players = null;
					CGDebug.LogException(e, CGDebug.Priority.High);
				}
			}

			if (callback != null)
				callback(players);
		}
	}
}
