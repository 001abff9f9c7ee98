using System;
using System.Collections.Generic;
using BRADADEX.Webservice;
using GameSparks.Api.Requests;
using GameSparks.Core;
using UnityEngine;

namespace SelneRa
{
	/// <summary>
	/// Draws the audible cards offered to the player watching a turn-based match.
	/// </summary>
	public static class GSObserverModeSystem
	{
		/// <summary>
		/// Sends the cards the scenario allows, each with its weight, and hands the drawn card
		/// types (names of AudibleManager.AudibleType) to the callback. On a server error the
		/// callback is not called.
		/// </summary>
		public static void GetAudibleCards(List<AudibleCardsProbability> currentAudibles, Action<List<string>> callback)
		{
			GSData states = new GSData();
			if (currentAudibles != null)
			{
				foreach (AudibleCardsProbability card in currentAudibles)
				{
					states.AddNumber(card.CardType.ToString(), (double)card.Probability);
				}
			}

			new LogEventRequest()
				.SetEventKey("equipmentGetObserverModeCards")
				.SetEventAttribute("currentAudibleStates", states)
				.Send((response) =>
				{
					if (response.HasErrors)
					{
						CGDebug.LogException("GSObserverModeSystem::GetAudibleCards failed : " + response.Errors.JSON, CGDebug.Priority.High);
						return;
					}

					if (CGDebug.CanLog(CGDebug.Mask.WebService))
						Debug.Log("GSObserverModeSystem::GetAudibleCards : " + response.JSONString);

					List<string> cards = response.ScriptData.GetStringList("cards") ?? new List<string>();
					if (callback != null)
						callback(cards);
				});
		}
	}
}
