using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using Newtonsoft.Json;
using SelneRa;
using UnityEngine;

namespace BRADADEX.WebService
{
	/// <summary>
	/// client data object class for the "dailySpinner" data set: the weighted rewards of the
	/// wheel's sectors, in sector order. Redeem spins it on the server.
	/// </summary>
	[Serializable]
	public class DailySpinner
	{
		[JsonProperty]
		public List<WeightedRewards> possibleRewards { get; private set; }

		/// <summary>
		/// Spins the wheel. The callback gets success, the rewards won (applied by the caller), the
		/// index of the winning sector and the seconds until the next spin; on a server error
		/// false, null, -1 and -1 (which makes the caller recompute the wait itself).
		/// </summary>
		public static void Redeem(Action<bool, Rewards, int, int> callback)
		{
			new LogEventRequest()
				.SetEventKey("dailySpinnerRedeem")
				.Send((response) =>
				{
					bool success = false;
					Rewards rewards = null;
					int rewardIndex = -1;
					int timeUntilNext = -1;

					if (response.HasErrors)
					{
						Singleton<GuiManager>.Instance.popupPanel.ShowPanel("api_fail_response");
					}
					else
					{
						if (CGDebug.CanLog(CGDebug.Mask.WebService))
							Debug.Log("DailySpinner::Redeem : " + response.JSONString);

						try
						{
							rewards = response.ScriptData.GetGSData("rewards").JSON.FromJson<Rewards>();
							rewardIndex = response.ScriptData.GetInt("rewardIndex").GetValueOrDefault(-1);
							timeUntilNext = response.ScriptData.GetInt("timeUntilNext").GetValueOrDefault(-1);
							success = true;
						}
						catch (Exception e)
						{
							CGDebug.LogException(e, CGDebug.Priority.High);
						}
					}

					if (callback != null)
						callback(success, rewards, rewardIndex, timeUntilNext);
				});
		}
	}
}
