/*
 * Asks GameSparks for the unlock state of every reward slot, deserializes the "rewardSlots" object
 * into a dictionary of GSPVPResults.PVPRewards, and stores it on the local player. Any exception
 * while reading or storing is logged, and the callback then receives null.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

using System;

using SelneRa;

using System.Collections.Generic;

namespace BRADADEX.WebService
{
    public class GSRewardSlots
    {

        public static void GetRemainingUnlockTimeForAllGachas(Action<Dictionary<string, GSPVPResults.PVPRewards>> callBack)
        {
            new LogEventRequest()
            .SetEventKey("getRemainingUnlockTimeForAllGachas")
            .Send((response) =>
            {
                Dictionary<string, GSPVPResults.PVPRewards> rewards = null;
                // A reply whose "rewardSlots" cannot be read or deserialized ends in the catch,
                // and SetRewardSlots is skipped, so the stored slots stay as they were.
                try
                {
                    rewards = ExtensionMethods.FromJson<Dictionary<string, GSPVPResults.PVPRewards>>(response.ScriptData.GetGSData("rewardSlots").JSON);
                    UserData.pPlayer.SetRewardSlots(rewards);
                }
                catch (Exception exception)
                {
                    CGDebug.LogException("GSRewardSlots::GetRemainingUnlockTimeForAllGachas : Failed to deserialize rewards with exception, " + exception.Message, CGDebug.Priority.High);
                }

                if (callBack != null)
                    callBack(rewards);
            });
        }
    }
}
