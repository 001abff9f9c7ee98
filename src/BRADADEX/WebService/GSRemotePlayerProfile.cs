/*
 * Fetches another player's public profile through the "getOtherPlayerProfileData" event and turns
 * the "PlayerProfileData" object into a new PlayerData. GetProfile calls GetPlayerData only for
 * replies without errors and silently drops any exception it raises, so the callback receives
 * either a filled PlayerData or null.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using System;

namespace BRADADEX.WebService
{
    public class GSRemotePlayerProfile
    {
        public static void GetProfile(string userId, Action<PlayerData> callBack)
        {
            new LogEventRequest()
                .SetEventKey("getOtherPlayerProfileData")
                .SetEventAttribute("userID", userId)
                .Send((response) =>
                {
                    // Stays null on an error reply or when GetPlayerData throws, and that null is
                    // what the callback receives.
                    PlayerData playerData = null;

                    if(!response.HasErrors)
                    {
                        try
                        {
                            playerData = GetPlayerData(response.ScriptData.GetGSData("PlayerProfileData"));
                        }
                        catch(Exception)
                        {

                        }
                    }

                    if(callBack != null)
                        callBack(playerData);
                });
        }

        /// <summary>
        /// Builds a standalone PlayerData for display without touching UserData. Missing integer
        /// keys become 0, some reply keys are renamed (soccerBallsUnlocked to totalBallsUnlocked,
        /// currentMedals to medals), and publicData always gets exactly two entries:
        /// "FAVORITE_BALL" and "favoriteBallLevel".
        /// </summary>
        static PlayerData GetPlayerData(GSData data)
        {
            var pData = new PlayerData();

            pData.SetDisplayName(data.GetString("displayName"));

            pData.totalMedalsEarned = data.GetInt("totalMedalsEarned").GetValueOrDefault();
            pData.totalMatches = data.GetInt("totalMatches").GetValueOrDefault();
            pData.totalMatchesWon = data.GetInt("totalMatchesWon").GetValueOrDefault();
            pData.maxTierReached = data.GetInt("maxTierReached").GetValueOrDefault();
            pData.totalGoals = data.GetInt("totalGoals").GetValueOrDefault();
            pData.totalShots = data.GetInt("totalShots").GetValueOrDefault();
            pData.totalGoalsBlocked = data.GetInt("totalGoalsBlocked").GetValueOrDefault();
            pData.totalBallsUnlocked = data.GetInt("soccerBallsUnlocked").GetValueOrDefault();
            pData.SetCountryCode(data.GetString("countryCode"));
            pData.SetArenaTier(data.GetInt("arenaTier").GetValueOrDefault(), false);
            pData.medals = data.GetInt("currentMedals").GetValueOrDefault();
            pData.level = data.GetInt("level").GetValueOrDefault();
            pData.publicData = new System.Collections.Generic.Dictionary<string, object>();
            pData.publicData.Add("FAVORITE_BALL", data.GetString("favoriteBall"));
            pData.publicData.Add("favoriteBallLevel", data.GetInt("favoriteBallLevel").GetValueOrDefault());

            return pData;
        }

       
    }
}
