/*
 * Reports a finished match to GameSparks as a "gameResult" log event and copies the server's reply
 * onto the local player record before passing back the parsed rewards. PostResult clears
 * _IsResultSentToGameSparks, sends the request, and in the reply handler sets the flag, writes
 * medals, level, XP, leaderboard, hard currency, arena tier, profile counters, offers and daily
 * bag data onto UserData.pPlayer, and then calls the caller's callback. UpdateProfileData runs
 * inside that handler and raises OnProfileDataUpdated once the counters are written. If any step
 * throws, the rest are skipped, the error is logged, and the callback still runs with whatever
 * rewards were parsed before the throw.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;
using System;
using System.Collections.Generic;
using SelneRa;
using Newtonsoft.Json;

namespace BRADADEX.WebService
{
    public static class GSPVPResults
    {
        /// <summary>
        /// JSON shape of one reward slot; GSRewardSlots deserializes a dictionary of these from the
        /// "rewardSlots" object.
        /// </summary>
        [System.Serializable]
        public class PVPRewards
        {
            public string gachaId { get; set; }
            public long unlockStartTime { get; set; }
            public double timeRemainingToUnlock { get; set; }
            public int rewardedArenaTier { get; set; }
            public int numberOfRareCards { get; set; }
            public int numberOfEpicCards { get; set; }
            public List<string> ignoreItems { get; set; }
            public int currentAdsCount { get; set; }
        }    
    
        /// <summary>
        /// Set to false when PostResult starts and to true as soon as any reply arrives, error
        /// replies included, so it shows that the reply came back, not that it succeeded.
        /// </summary>
        public static bool _IsResultSentToGameSparks;
        /// <summary>
        /// Raised at the end of UpdateProfileData, which runs only on a reply without errors and
        /// only if every earlier step in the handler succeeded.
        /// </summary>
        public static Action OnProfileDataUpdated;

        /// <summary>
        /// A null won means the match has no result: medals and the win and lose counters are left
        /// alone, and "won" is sent as an empty string.
        /// </summary>
        public static void PostResult(int totalShots, int myScore, int opponentScore,
            bool? won, int totalGoalsBlocked, bool isFTUE, Action<Rewards> callback)
        {
            _IsResultSentToGameSparks = false;

            // Three-way encoding: true gives "true", false gives "false", and null keeps the empty
            // string.
            string strWon = string.Empty;
            if (won.HasValue)
            {
                strWon = (won.Value == true) ? "true" : "false";
            }

            new LogEventRequest()
            .SetEventKey("gameResult")
            .SetEventAttribute("shotsTaken", totalShots)
            .SetEventAttribute("goalsScored", myScore)
            .SetEventAttribute("opponentScore", opponentScore)
            .SetEventAttribute("won", strWon)
            .SetEventAttribute("goalsBlocked", totalGoalsBlocked)
            .SetEventAttribute("isFTUE", isFTUE ? "true" : "false")
            .Send((response) =>
            {
                // A reply with HasErrors set is not applied; the callback gets null rewards.
                _IsResultSentToGameSparks = true;

                if (response.HasErrors)
                {
                    callback(null);
                    return;
                }

                Rewards rewards = null;
                string newGacha = string.Empty;

                try
                {
                    if (won.HasValue == true)
                    {
                        // GetValueOrDefault means a missing key writes 0 over the stored value
                        // instead of keeping it.
                        int medals = response.ScriptData.GetInt("totalMedals").GetValueOrDefault();
                        UserData.pPlayer.medals = medals;
                    }

                    int level = response.ScriptData.GetInt("level").GetValueOrDefault();
                    UserData.pPlayer.level = level;

                    int xp = response.ScriptData.GetInt("xp").GetValueOrDefault();
                    UserData.pPlayer.xp = xp;

                    string leaderBoard = response.ScriptData.GetString("leagueLeaderboard");

                    // Kept in a local and stored in GachaManager after the try, so that write
                    // still happens if a later step throws.
                    newGacha = response.ScriptData.GetString("CurrentGacha");
					
                    UserData.pPlayer.leagueLeaderboard = leaderBoard;

                    int hards = response.ScriptData.GetInt("hardCurrencyBalance").GetValueOrDefault();
                    UserData.pPlayer.SetHardCurrency(hards);

                    int tier = response.ScriptData.GetInt("arenaTier").GetValueOrDefault();
                    UserData.pPlayer.SetArenaTier(tier, true);

                    if (won.HasValue == true)
                    {
                        if(won.Value)
                        {
                            RenbevikAdManager.MultiplayerMatchWinCount++;
                        }
                        else
                        {
                            RenbevikAdManager.MultiplayerMatchLoseCount++;
                        }
                    }

                    // The end count advances for every reply that gets this far, with or without a
                    // result; the win and lose counts advance only when won has a value.
                    RenbevikAdManager.MultiplayerMatchEndCount++;

                    UpdateProfileData(response.ScriptData);

                    GSData temp = response.ScriptData.GetGSData("rewards");

                    // Without a "rewards" object, rewards stays null and the callback receives
                    // null.
                    if (temp != null)
                    {
                        rewards = ExtensionMethods.FromJson<Rewards>(temp.JSON);
                    }

                    List<int> dailyNext = response.ScriptData.GetIntList("dailyBagsNext");
                    List<int> dailyProgress = response.ScriptData.GetIntList("dailyBagsProgress");
                    List<int> dailyTier = response.ScriptData.GetIntList("dailyBagsTier");

                    List<GSData> offers = response.ScriptData.GetGSDataList("offers");

                    // Offers are merged by _id: an entry with a known id replaces the stored one,
                    // a new id is added, and offers missing from the reply stay as they are.
                    if (offers != null)
                    {
                        foreach (var iter in offers)
                        {
                            Offer offer = ExtensionMethods.FromJson<Offer>(iter.JSON);

                            if (UserData.pPlayer.offers.ContainsKey(offer._id))
                            {
                                UserData.pPlayer.offers[offer._id] = offer;
                            }
                            else
                            {
                                UserData.pPlayer.offers.Add(offer._id, offer);
                            }
                        }
                    }

                    // Daily bag data is applied only when all three lists are present; the three
                    // arrays are passed in matching order.
                    if (dailyNext != null && dailyProgress != null && dailyTier != null)
                    {
                        UserData.AddDailyBagData(dailyNext.ToArray(), dailyProgress.ToArray(), dailyTier.ToArray());
                    }
                }
                catch (Exception exception)
                {
                    CGDebug.LogException("GSPVPResults Exception, " + exception.Message, CGDebug.Priority.High);
                }

                // If reading failed before "CurrentGacha" was read, newGacha is still the empty
                // string and that is what gets stored.
                GachaManager.pInstance._NewGacha = newGacha;
                callback(rewards);
            });
        }

        /// <summary>
        /// Writes the lifetime counters from the reply onto the local player. maxTierReached,
        /// totalMatches, totalGoals, highestScore, totalShots and totalGoalsBlocked become 0 when
        /// missing, while totalMedalsEarned and totalMatchesWon are written only when their key is
        /// present.
        /// </summary>
        static void UpdateProfileData(GSData gSData)
        {
            UserData.pPlayer.maxTierReached = gSData.GetInt("maxTierReached").GetValueOrDefault();

            if (gSData.GetInt("totalMedalsEarned").HasValue)
            {
                UserData.pPlayer.totalMedalsEarned = gSData.GetInt("totalMedalsEarned").GetValueOrDefault();
            }
            UserData.pPlayer.totalMatches = gSData.GetInt("totalMatches").GetValueOrDefault();

            if(gSData.GetInt("totalMatchesWon").HasValue)
            {
                UserData.pPlayer.totalMatchesWon = gSData.GetInt("totalMatchesWon").GetValueOrDefault();
            }

            UserData.pPlayer.totalGoals = gSData.GetInt("totalGoals").GetValueOrDefault();
            UserData.pPlayer.highestScore = gSData.GetInt("highestScore").GetValueOrDefault();
            UserData.pPlayer.totalShots = gSData.GetInt("totalShots").GetValueOrDefault();
            UserData.pPlayer.totalGoalsBlocked = gSData.GetInt("totalGoalsBlocked").GetValueOrDefault();

            // Fired after every field is written, so handlers see the complete set.
            if (OnProfileDataUpdated != null)
            {
                OnProfileDataUpdated();
            }
        }

    }
}
