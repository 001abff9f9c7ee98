/*
 * Asks the backend to restore the player's energy with a "playerRestoreEnergy" event and parses
 * the reply's script data into an EnergyData snapshot. EnergyData mirrors the server's JSON fields
 * for the current energy, the maximum, the next update, the seconds since the last update and the
 * server time.
 */
using Newtonsoft.Json;

namespace BRADADEX.WebService
{
	using SelneRa;
	using GameSparks.Api.Messages;
	using GameSparks.Api.Requests;
	using GameSparks.Api.Responses;
	using UnityEngine;
	using UnityEngine.UI;

	public class EnergyData {
		[JsonProperty]
		public int energyCurrent;
		[JsonProperty]
		public int energyMax;
		[JsonProperty]
		public long energyUpdateNext;
		[JsonProperty]
		public long secondsSinceenergyUpdateLast;
		[JsonProperty]
		public long serverTime;
	}

	public static class GSEnergy {
		
		public static void RestoreEnergy(System.Action<EnergyData> OnEnergyUpdate)
		{
			new LogEventRequest().SetEventKey("playerRestoreEnergy")
				.Send((response) => {

					EnergyData energyData = null;

					if (!response.HasErrors) {

						if (CGDebug.CanLog(CGDebug.Mask.WebService))
							Debug.Log("GSEnergy::RestoreEnergy : " + response.JSONString);

						try {
							energyData = response.ScriptData.JSON.FromJson<EnergyData>();
						} catch (System.Exception e) {
							CGDebug.LogException(e, CGDebug.Priority.High);
						}
					}
					// Always invoked, with a null EnergyData when the server returns errors or the
					// JSON cannot be parsed.
					if (OnEnergyUpdate != null)
						OnEnergyUpdate(energyData);
				});
		}
	}
}
