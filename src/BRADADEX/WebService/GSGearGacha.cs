using System;
using GameSparks.Api.Requests;
using SelneRa;
using UnityEngine;

namespace BRADADEX.WebService
{
	/// <summary>
	/// The free bag of gear given during the first-time flow.
	/// </summary>
	public static class GSGearGacha
	{
		/// <summary>
		/// Draws the gear bag. The callback gets the rewards (the caller applies them), or null
		/// when the reply has none or cannot be read; on a server error it is not called.
		/// </summary>
		public static void GetGearGacha(Action<Rewards> callback)
		{
			new LogEventRequest()
				.SetEventKey("gachaDrop")
				.Send((response) =>
				{
					if (response.HasErrors)
					{
						CGDebug.LogException("GSGearGacha::GetGearGacha failed : " + response.Errors.JSON, CGDebug.Priority.High);
						Singleton<GuiManager>.Instance.popupPanel.ShowPanel("api_fail_response");
						return;
					}

					Rewards rewards = null;
					try
					{
						rewards = response.ScriptData.GetGSData("rewards").JSON.FromJson<Rewards>();
					}
					catch (Exception e)
					{
						CGDebug.LogException(e, CGDebug.Priority.High);
					}

					if (callback != null)
						callback(rewards);
				});
		}
	}
}
