/*
 * Sets or looks up a player's online status through GameSparks log events and hands the caller a
 * normalized status string. Each of the three public methods sends one event, reads "PlayerStatus"
 * from the reply, and replaces any value that IsValidStatus rejects with "None". An error reply
 * ends the handler before the callback, so a caller waiting on a failed request gets no answer at
 * all.
 */
using System;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using GameSparks.Platform;
using UnityEngine;
using SelneRa;

namespace BRADADEX.WebService
{
    public class GSPlayerStatus
    {
        public static void Set(string playerStatus, Action<string> callBack)
        {
            new LogEventRequest()
            .SetEventKey("setPlayerStatus")
            .SetEventAttribute("status", playerStatus)
            .Send((response) =>
            {
                // Returns without calling callBack, so the caller is never told this request
                // failed.
                if (response.HasErrors)
                {
                    return;
                }

                if (CGDebug.CanLog(CGDebug.Mask.WebService))
                    Debug.Log("GSPlayerStatus::Set : " + response.JSONString);

                string status = response.ScriptData.GetString("PlayerStatus");

                // A missing, misspelled or unknown status reaches the caller as "None", never as
                // null.
                if (!IsValidStatus(status))
                    status = "None";

                if (callBack != null)
                    callBack(status);
            });
        }

        public static void GetStatusById(string playerId, Action<string> callBack)
        {
            new LogEventRequest()
            .SetEventKey("getPlayerStatusById")
            .SetEventAttribute("playerID", playerId)
            .Send((response) =>
            {
                if (response.HasErrors)
                {
                    return;
                }

                if (CGDebug.CanLog(CGDebug.Mask.WebService))
                    Debug.Log("GSPlayerStatus::GetStatusById : " + response.JSONString);

                string status = response.ScriptData.GetString("PlayerStatus");

                if (!IsValidStatus(status))
                    status = "None";

                if (callBack != null)
                    callBack(status);
            });
        }

        public static void GetStatusByBuddyCode(string buddyCode, Action<string> callBack)
        {
            new LogEventRequest()
            .SetEventKey("getPlayerStatusByBuddyCode")
            .SetEventAttribute("buddyCode", buddyCode)
            .Send((response) =>
            {
                if (response.HasErrors)
                {
                    return;
                }

                if (CGDebug.CanLog(CGDebug.Mask.WebService))
                    Debug.Log("GSPlayerStatus::GetStatusByBuddyCode : " + response.JSONString);

                string status = response.ScriptData.GetString("PlayerStatus");

                if (!IsValidStatus(status))
                    status = "None";

                if (callBack != null)
                    callBack(status);
            });
        }

        /// <summary>
        /// Exact, case-sensitive match: "online" or null fails and becomes "None".
        /// </summary>
        static bool IsValidStatus(string status)
        {
            return (status == "Busy" || status == "Online" || status == "Offline");
        }
    }
}
