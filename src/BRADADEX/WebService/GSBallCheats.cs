/*
 * Asks the server either to grant every item or to set every item's level for a given player id,
 * then replaces the local inventory with the one the reply returns. Neither method checks
 * response.HasErrors. Any missing or malformed reply field throws inside the try, is logged,
 * leaves the local inventory untouched and gives the callback false.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System.Collections.Generic;
using UnityEngine;
using SelneRa;
using System;
using GameSparks.Core;

namespace BRADADEX.WebService
{
    public class GSBallCheats
    {
        public static void AddAllBalls(string playerId, Action<bool> onAddAllBalls)
        {
            new LogEventRequest().SetEventKey("ADDITEMS")
            .SetEventAttribute("code", "confirmed")
            .SetEventAttribute("playerID", playerId)
            .Send(response =>
            {
                bool success = false;
                try
                {
                    List<GSData> itemList = response.ScriptData.GetGSData("Items").GetGSDataList("items");
                    // Keyed by each item's id string; two entries with the same id make Add throw,
                    // so nothing is applied and the callback gets false.
                    Dictionary<string, LocalPlayerData.InventoryEntry> items = new Dictionary<string, LocalPlayerData.InventoryEntry>();
                    foreach (GSData itemData in itemList)
                    {
                        items.Add(itemData.GetString("id"), itemData.JSON.FromJson<LocalPlayerData.InventoryEntry>());
                    }
                    UserData.pPlayer.SetInventory(items);
                    success = true;
                }
                catch (Exception e)
                {
                    CGDebug.LogException("GSBallCheats Exception, " + e.Message, CGDebug.Priority.High);
                }

                if (onAddAllBalls != null)
                {
                    onAddAllBalls(success);
                }

            });
        }

        public static void SetAllBallLevel(string playerId, string level, Action<bool> onSettingBallLevel)
        {
            // The level goes out as the caller's string, unchanged, alongside the confirmed code
            // and the player id.
            new LogEventRequest().SetEventKey("SET_BALL_LEVEL")
                .SetEventAttribute("code", "confirmed")
                .SetEventAttribute("playerID", playerId)
                .SetEventAttribute("level", level)
                .Send(response =>
                {
                    bool success = false;
                    try
                    {
                        GSData MaxedInventoryList = response.ScriptData.GetGSData("MaxedInventory");
                        // Unlike AddAllBalls, MaxedInventory already arrives as an id-keyed object
                        // and is deserialised straight into the dictionary.
                        Dictionary<string, LocalPlayerData.InventoryEntry> items = MaxedInventoryList.JSON.FromJson< Dictionary<string,LocalPlayerData.InventoryEntry>>();
                        UserData.pPlayer.SetInventory(items);
                        success = true;
                    }
                    catch (Exception e)
                    {
                        CGDebug.LogException("GSBallCheats Exception, " + e.Message, CGDebug.Priority.High);
                    }
                    if (onSettingBallLevel != null)
                    {
                        onSettingBallLevel(success);
                    }

                });
        }
    }
}
