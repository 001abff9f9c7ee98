/*
 * Maps a player's rank in their current league leaderboard to a gacha id, and asks the GameSparks
 * backend for that gacha's league rewards. GetGachaByRank looks up the player's leaderboard in the
 * league reward table of the catalog loaded into GSConfiguration. GetLeagueRewards sends an event
 * carrying the gacha id, adds any returned rewards to the local user data, then passes them to the
 * caller's callback.
 */
using System;
using System.Collections.Generic;

using SelneRa;

using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

using Newtonsoft.Json;

using BRADADEX;

using UnityEngine;

namespace BRADADEX.WebService
{
	public class LeagueReward
    {
        [JsonProperty]
        public string _id { get; private set; }

        [JsonProperty]
        public Dictionary<string, RewardRankLevel> gachaInfos { get; private set; }

        /// <summary>
        /// Inclusive rank band; Newtonsoft builds it through the constructor from JSON keys named
        /// min and max.
        /// </summary>
        [Serializable]
        public class RewardRankLevel
        {
            [JsonConstructor]
            public RewardRankLevel(int min, int max)
            {
                minRank = min;
                maxRank = max;
            }

            [JsonProperty]
            public int minRank { get; private set; }

            [JsonProperty]
            public int maxRank { get; private set; }
        }

        /// <summary>
        /// Returns empty when the catalog, its league table or an entry for the player's
        /// leaderboard is missing, or when no band holds the rank. For example, a band of 1 to 3
        /// matches ranks 1, 2 and 3. If bands overlap, whichever is enumerated first wins.
        /// </summary>
        public static string GetGachaByRank(int rank)
        {
            if(GSConfiguration.mCatalog != null 
                && GSConfiguration.mCatalog.leagueRewards != null 
                && GSConfiguration.mCatalog.leagueRewards.ContainsKey(UserData.GetPlayerLeaderboard()))
            {
                var leagueReward = GSConfiguration.mCatalog.leagueRewards[UserData.GetPlayerLeaderboard()];
                foreach (var kp in leagueReward.gachaInfos)
                {
                    if(kp.Value.minRank <= rank && kp.Value.maxRank >= rank)
                    {
                        return kp.Key;
                    }
                }
            }

            return string.Empty;
        }

        public void GetLeagueRewards(string gachaId, System.Action<Rewards> callback)
        {
            new LogEventRequest()
                .SetEventKey("getLeagueRewards")
                .SetEventAttribute("gachaId", gachaId).Send((response) =>
                {
                    // On error the user sees the generic API failure popup, and the callback is
                    // never called.
                    if (response.HasErrors)
                    {
                        CGDebug.LogException("LeagueReward::Result failed " + response.Errors.JSON, CGDebug.Priority.High);
                        Singleton<GuiManager>.Instance.popupPanel.ShowPanel("api_fail_response", false);
                        return;
                    }
                    else if (CGDebug.CanLog(CGDebug.Mask.WebService | CGDebug.Mask.Purchases))
                    {
                        Debug.LogError("GachaPull::Response " + response.JSONString);
                    }

                    try
                    {
                        // Rewards are parsed from the event's script data; a parse failure lands
                        // in the catch, so the callback is skipped.
                        var gachaResponse = response.ScriptData.JSON.FromJson<GSPurchasing.PurchaseResponse>();
                        if (gachaResponse.rewards != null)
                        {
                            UserData.pInstance.AddRewards(gachaResponse.rewards, false);
                        }
                        
                        if(callback != null)
                        {
                            callback(gachaResponse.rewards);
                        }
                    }
                    catch (System.Exception e)
                    {
                        CGDebug.LogException("Failed to deserialize GachaPull with exception " + e.Message, CGDebug.Priority.High);
                    }
                });
        }
    }
}
