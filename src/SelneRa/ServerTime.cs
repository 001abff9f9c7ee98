/*
 * Derives the current time from a server-supplied Unix epoch plus the seconds elapsed since Init.
 * Init stores the epoch, reads a PlayerPrefs flag for local-time mode, converts the epoch to a
 * DateTime, and makes sure a persistent ServerTimeManager exists with its counter reset. Elapsed
 * seconds come from the manager's counter, or from Unity's clock when there is no manager. Init
 * must run first, or mUnixTime stays 0 and mServerTime keeps its static initial value.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace SelneRa
{
    //!	ServerTime manager
    public class ServerTime 
    {
        private static long      mUnixTime = 0;
        private static DateTime mServerTime = DateTime.Now;

        /// <summary>
        /// Init sets this from whether the key "UseLocalTime" exists in PlayerPrefs; the key's
        /// value is not read.
        /// </summary>
        public static  bool     pLocalTime = false;
        public static DateTime  mStartTime = DateTime.UtcNow;

        public static DateTime pCurrentTime
        {
            get
            {
                if (pLocalTime)
                {
                    DateTime time = DateTime.Now.AddSeconds((double)realtimeSinceStartup);
                    return time.ToUniversalTime();
                }
                else
                {
                    // If Init received an epoch for 12:00:00 and the counter reads 90, this yields
                    // 12:01:30 before conversion.
                    DateTime time = mServerTime.AddSeconds((double)realtimeSinceStartup);
                    return time.ToUniversalTime();
                }
            }
        }

        public static DateTime pCurrentTimeLocal
        {
            get
            {
                DateTime time = DateTime.Now.AddSeconds((double)Time.realtimeSinceStartup);

                return time.ToUniversalTime();
            }
        }

        public static string   pCurrentTimeString
        {
            get
            {
                // The culture is fixed so the string format does not depend on the device's
                // locale.
                return pCurrentTime.ToString(CultureInfo.CreateSpecificCulture("en-US"));
            }
        }

        public static long   pEpochTime
        {
            get
            {
                // With mUnixTime 1000 and elapsed 90.7, the cast truncates to 90 and the result is
                // 1090.
                return (int)realtimeSinceStartup + mUnixTime;
            }
        }

        public static float realtimeSinceStartup
        {
            get
            {
                if (ServerTimeManager.pInstance != null)
                    return (ServerTimeManager.pInstance.pElapsedTime );
                
                return Time.realtimeSinceStartup;
            }
        }

        public static void Init(long unixTime)
        {
            mUnixTime       = unixTime;
            pLocalTime      = PlayerPrefs.HasKey("UseLocalTime");
            mServerTime     = TimeUtilities.GetEpoch2DateTime(mUnixTime);
            
            // AddComponent runs Awake, which sets pInstance, so the next check also holds for a
            // newly created manager.
            if (ServerTimeManager.pInstance == null)
            {
                GameObject timeManager = new GameObject("TimeManager");
                UnityEngine.Object.DontDestroyOnLoad(timeManager);                
                timeManager.AddComponent<ServerTimeManager>(); 
            }

            if (ServerTimeManager.pInstance != null)
            {
                // This resets the counter to 0, so elapsed time is measured from the new epoch.
                ServerTimeManager.pInstance.Init();
            }
        }
    }
}
