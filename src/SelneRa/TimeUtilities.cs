using System;

namespace SelneRa
{
    /// <summary>
    /// Unix epoch seconds to and from dates, and timer texts for a number of seconds left.
    /// </summary>
    public static class TimeUtilities
    {
        static readonly DateTime mEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public static long GetEpochTime(DateTime inTime)
        {
            return (long)(inTime.ToUniversalTime() - mEpoch).TotalSeconds;
        }

        /// <summary>
        /// The UTC date of a number of seconds since 1970-01-01 UTC.
        /// </summary>
        public static DateTime GetEpoch2DateTime(long inSeconds)
        {
            return mEpoch.AddSeconds(inSeconds);
        }

        /// <summary>
        /// "HH:MM:SS" (3725 is "01:02:05"); hours go past 24.
        /// </summary>
        public static string GetTimerString(long inSeconds)
        {
            if (inSeconds < 0)
                inSeconds = 0;
            long hours = inSeconds / 3600;
            long minutes = (inSeconds % 3600) / 60;
            long seconds = inSeconds % 60;
            return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
        }

        /// <summary>
        /// The two largest units: "2d 5h", "1h 02m", "4m 09s", "9s".
        /// </summary>
        public static string GetTimerStringShort(long inSeconds)
        {
            if (inSeconds < 0)
                inSeconds = 0;
            long days = inSeconds / 86400;
            long hours = (inSeconds % 86400) / 3600;
            long minutes = (inSeconds % 3600) / 60;
            long seconds = inSeconds % 60;

            if (days > 0)
                return string.Format("{0}d {1}h", days, hours);
            if (hours > 0)
                return string.Format("{0}h {1:00}m", hours, minutes);
            if (minutes > 0)
                return string.Format("{0}m {1:00}s", minutes, seconds);
            return string.Format("{0}s", seconds);
        }

        /// <summary>
        /// The largest unit only, rounded up: 3 hours and 10 minutes is "4h", 59 seconds "59s".
        /// </summary>
        public static string GetTimerStringShortSingle(int inSeconds)
        {
            if (inSeconds < 0)
                inSeconds = 0;
            if (inSeconds >= 86400)
                return string.Format("{0}d", (inSeconds + 86399) / 86400);
            if (inSeconds >= 3600)
                return string.Format("{0}h", (inSeconds + 3599) / 3600);
            if (inSeconds >= 60)
                return string.Format("{0}m", (inSeconds + 59) / 60);
            return string.Format("{0}s", inSeconds);
        }

        /// <summary>
        /// Days, hours and minutes for long timers: "3d 04h 10m"; under a day "04h 10m 05s".
        /// </summary>
        public static string GetLargeTimerString(long inSeconds)
        {
            if (inSeconds < 0)
                inSeconds = 0;
            long days = inSeconds / 86400;
            long hours = (inSeconds % 86400) / 3600;
            long minutes = (inSeconds % 3600) / 60;
            long seconds = inSeconds % 60;

            if (days > 0)
                return string.Format("{0}d {1:00}h {2:00}m", days, hours, minutes);
            return string.Format("{0:00}h {1:00}m {2:00}s", hours, minutes, seconds);
        }
    }
}
