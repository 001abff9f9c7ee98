using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Core;
using SelneRa;
using UnityEngine;

namespace BRADADEX.WebService
{
	/// <summary>
	/// The player's gear on the server: what is worn, the ball loadout and ball upgrades, plus
	/// the upgrade prices read from the catalog's upgrade paths.
	/// </summary>
	public static class GSEquipment
	{
		/// <summary>
		/// Copies of the item needed to upgrade it from level (1-based) to the next one. Past the
		/// end of the path the last step's price holds; an unknown path needs none.
		/// </summary>
		public static int GetReqQuantityToUpgrade(string upgradePath, int level, Catalog catalog)
		{
			Catalog.UpgradeLevel step = GetUpgradeStep(upgradePath, level, catalog);
			return step != null ? step.quantity : 0;
		}

		/// <summary>
		/// Soft currency the upgrade from level (1-based) to the next one costs, priced like
		/// GetReqQuantityToUpgrade.
		/// </summary>
		public static int GetSoftCurrencyCostRequiredToUpgrate(string upgradePath, int level, Catalog catalog)
		{
			Catalog.UpgradeLevel step = GetUpgradeStep(upgradePath, level, catalog);
			return step != null ? step.softCurrency : 0;
		}

		static Catalog.UpgradeLevel GetUpgradeStep(string upgradePath, int level, Catalog catalog)
		{
			if (catalog == null || catalog.upgradePaths == null || upgradePath == null || !catalog.upgradePaths.ContainsKey(upgradePath))
			{
				return null;
			}

			List<Catalog.UpgradeLevel> steps = catalog.upgradePaths[upgradePath];
			if (steps == null || steps.Count == 0)
			{
				return null;
			}

			int index = Mathf.Clamp(level - 1, 0, steps.Count - 1);
			return steps[index];
		}

		/// <summary>
		/// Saves what the player wears, slot by slot.
		/// </summary>
		public static void SaveEquipped(Dictionary<GameItem.ItemType, string> equippedItems, Action<bool> callback)
		{
			GSData items = new GSData();
			if (equippedItems != null)
			{
				foreach (KeyValuePair<GameItem.ItemType, string> pair in equippedItems)
				{
					items.AddString(pair.Key.ToString(), pair.Value);
				}
			}

			new LogEventRequest()
				.SetEventKey("equipmentSaveEquipped")
				.SetEventAttribute("equippedItems", items)
				.Send((response) =>
				{
					if (response.HasErrors)
						CGDebug.LogException("GSEquipment::SaveEquipped failed : " + response.Errors.JSON, CGDebug.Priority.High);

					if (callback != null)
						callback(!response.HasErrors);
				});
		}

		/// <summary>
		/// Saves the balls taken into matches. The callback gets the loadout the server kept, or
		/// null on a server error.
		/// </summary>
		public static void SaveLoadout(List<string> loadout, Action<List<string>> callback)
		{
			new LogEventRequest()
				.SetEventKey("equipmentSaveLoadout")
				.SetEventAttribute("loadout", loadout ?? new List<string>())
				.Send((response) =>
				{
					List<string> saved = null;
					if (!response.HasErrors)
					{
						saved = response.ScriptData.GetStringList("loadout");
						if (saved == null)
							saved = loadout;
					}

					if (callback != null)
						callback(saved);
				});
		}

		/// <summary>
		/// Upgrades an item by one level. The server takes the copies and soft currency and
		/// answers with the new balances and inventory, which replace the local ones.
		/// </summary>
		public static void EquipmentUpgrade(string itemId, Action<bool> callback)
		{
			new LogEventRequest()
				.SetEventKey("equipmentUpgrade")
				.SetEventAttribute("itemId", itemId)
				.Send((response) =>
				{
					bool success = false;
					if (response.HasErrors)
					{
						Singleton<GuiManager>.Instance.popupPanel.ShowPanel("api_fail_response");
					}
					else
					{
						if (CGDebug.CanLog(CGDebug.Mask.WebService))
							Debug.Log("GSEquipment::EquipmentUpgrade : " + response.JSONString);

						try
						{
							GSData data = response.ScriptData;
							LocalPlayerData player = UserData.pPlayer;

							UserData.pInstance.UpdateCurrency(
								data.GetInt("softCurrencyBalance") ?? player.softCurrency,
								data.GetInt("hardCurrencyBalance") ?? player.hardCurrency,
								data.GetInt("vipPointsBalance") ?? player.vipPoints);

							GSData inventory = data.GetGSData("inventory");
							if (inventory != null)
							{
								player.SetInventory(inventory.JSON.FromJson<Dictionary<string, LocalPlayerData.InventoryEntry>>());
							}
							success = true;
						}
						catch (Exception e)
						{
							CGDebug.LogException(e, CGDebug.Priority.High);
						}
					}

					if (callback != null)
						callback(success);
				});
		}
	}
}
