using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Core;
using SelneRa;
using UnityEngine;

namespace BRADADEX.WebService
{
	/// <summary>
	/// Bags (gachas) in the player's reward slots: opening one, starting its unlock timer,
	/// unlocking it at once for hard currency, and cutting its timer after a video ad.
	/// </summary>
	public static class GSGacha
	{
		/// <summary>
		/// Opens the bag in the slot. The reply is applied like a purchase (balances replaced,
		/// rewards added) and handed to the callback; a failed pull gives a response with error
		/// set. count is the number of bags opened and is not sent: the slot holds one.
		/// </summary>
		public static void GachaPull(string gachaId, int count, string slotId, Action<string, GSPurchasing.PurchaseResponse> callback)
		{
			new LogEventRequest()
				.SetEventKey("gachaPull")
				.SetEventAttribute("gachaId", gachaId)
				.SetEventAttribute("slotId", slotId)
				.Send((response) =>
				{
					if (response.HasErrors)
					{
						GSPurchasing.OnPurchaseComplete(gachaId, false, response.Errors.JSON, callback);
						return;
					}

					if (CGDebug.CanLog(CGDebug.Mask.WebService | CGDebug.Mask.Purchases))
						Debug.Log("GSGacha::GachaPull : " + response.JSONString);

					ApplyRewardSlots(response.ScriptData);
					GSPurchasing.OnPurchaseComplete(gachaId, true, response.ScriptData.JSON, callback);
				});
		}

		/// <summary>
		/// Starts the unlock timer of the bag in the slot.
		/// </summary>
		public static void StartGachaUnlock(string gachaId, string slotId, Action<bool> callback)
		{
			new LogEventRequest()
				.SetEventKey("startGachaUnlock")
				.SetEventAttribute("gachaId", gachaId)
				.SetEventAttribute("slotId", slotId)
				.Send((response) =>
				{
					if (!response.HasErrors)
					{
						ApplyRewardSlots(response.ScriptData);
					}

					if (callback != null)
						callback(!response.HasErrors);
				});
		}

		/// <summary>
		/// Unlocks the bag in the slot at once for hard currency; the reply is handled like
		/// GachaPull's.
		/// </summary>
		public static void UnlockGachaUsingCurrency(string gachaId, string slotId, Action<string, GSPurchasing.PurchaseResponse> callback)
		{
			new LogEventRequest()
				.SetEventKey("unlockGachaUsingHardCurrency")
				.SetEventAttribute("gachaId", gachaId)
				.SetEventAttribute("slotId", slotId)
				.Send((response) =>
				{
					if (response.HasErrors)
					{
						GSPurchasing.OnPurchaseComplete(gachaId, false, response.Errors.JSON, callback);
						return;
					}

					ApplyRewardSlots(response.ScriptData);
					GSPurchasing.OnPurchaseComplete(gachaId, true, response.ScriptData.JSON, callback);
				});
		}

		/// <summary>
		/// Cuts the unlock timer of the bag in the slot after a video ad. The callback gets the
		/// minutes left and the ads watched for this bag; it is not called on a server error.
		/// </summary>
		public static void SpeedupCooldownTime(string gachaId, string slotId, Action<long, int> callback)
		{
			new LogEventRequest()
				.SetEventKey("speedupCooldownTime")
				.SetEventAttribute("gachaId", gachaId)
				.SetEventAttribute("slotId", slotId)
				.Send((response) =>
				{
					if (response.HasErrors)
					{
						Singleton<GuiManager>.Instance.popupPanel.ShowPanel("api_fail_response");
						return;
					}

					long timeRemaining = response.ScriptData.GetLong("timeRemainingToUnlock").GetValueOrDefault();
					int adsCount = response.ScriptData.GetInt("currentAdsCount").GetValueOrDefault();

					if (callback != null)
						callback(timeRemaining, adsCount);
				});
		}

		/// <summary>
		/// Takes the slots' new state when the reply carries "rewardSlots".
		/// </summary>
		static void ApplyRewardSlots(GSData scriptData)
		{
			try
			{
				GSData slots = scriptData.GetGSData("rewardSlots");
				if (slots != null)
				{
					UserData.pPlayer.SetRewardSlots(slots.JSON.FromJson<Dictionary<string, GSPVPResults.PVPRewards>>());
				}
			}
			catch (Exception e)
			{
				CGDebug.LogException(e, CGDebug.Priority.High);
			}
		}
	}
}
