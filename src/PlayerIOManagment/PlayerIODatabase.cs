/*
 * Reads the player's stage progress and jersey settings from UserData, using defaults when values
 * are missing or unreadable, and forwards blitz requests to the offline blitz server.
 */
using System;
using UnityEngine;
using SelneRa;

namespace PlayerIOManagment
{
    public class PlayerIODatabase : IDisposable
    {
        #region Constructors (1)

        public PlayerIODatabase()
        {

        }
        #endregion Constructors

        #region Dispose

        /// <summary>
        /// Dispose all Resources
        /// </summary>
        public void Dispose()
        {

        }

        #endregion Dispose

        #region Public 

        public MatchInfo[] GetStageData()
        {
            return UserData.pInstance.pCareerProgress.ToArray();
        }

        public string GetJersyName()
        {
            try
            {
                object data = PlayerIOManager.UserData.GetJersyDataByKey("jersyName");
                if (data != null)
                {
                    string result = data.ToString();
                    // An empty name counts as missing. Both that case and an exception return
                    // GameDataConfig's DefaultPlayerName, with PLAYER passed as its default.
                    if (result != string.Empty)
                        return data.ToString();
                    else
                        return GameDataConfig.GetString("DefaultPlayerName", "PLAYER");
                }
                else
                    return GameDataConfig.GetString("DefaultPlayerName", "PLAYER");
            }
            catch
            {
                return GameDataConfig.GetString("DefaultPlayerName", "PLAYER");
            }
        }

        public string GetJersyNumber()
        {
            try
            {
                object data = PlayerIOManager.UserData.GetJersyDataByKey("jersyNumber");
                // Any stored value is returned as text, even an empty one; only a missing value or
                // an exception yields 7.
                if (data != null)
                    return data.ToString();
                else
                    return "7";
            }
            catch
            {
                return "7";
            }
        }

        public CustomJerseyColor GetJersyColor()
        {
            try
            {
                int data = 0;
                object jerseyData = PlayerIOManager.UserData.GetJersyDataByKey("color");
                // The stored value is parsed as an integer and cast to the enum, so "3" gives
                // (CustomJerseyColor)3, and a missing value gives 0. A parse error is logged and
                // BLACK is returned.
                if (jerseyData != null)
                    data = int.Parse(jerseyData.ToString());
                else
                    data = 0;

                return (CustomJerseyColor)data;
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                return CustomJerseyColor.BLACK;
            }
        }


        public void GetBlitzData(Action<BlitzData> blitzCallback)
        {
            // Goes through the shared offline blitz server, which is created on first use; the
            // result arrives through blitzCallback.
            PlayerIOManager.BlitzServer.GetBlitzdData(blitzCallback);
        }
        #endregion Public
    }
}
