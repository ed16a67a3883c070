using System;

namespace valriren
{
    /// <summary>
    /// The game's clock (UTC, as the server's times) and the texts that show times.
    /// </summary>
    public static class UtilTime
    {
        /// <summary>
        /// Now in UTC, the scale of the times that the server sends and stores.
        /// </summary>
        public static DateTime Now
        {
            get { return DateTime.UtcNow; }
        }

        /// <summary>
        /// Whole seconds from from to now.
        /// </summary>
        public static int Seconds(DateTime from)
        {
            return Seconds(from, Now);
        }

        /// <summary>
        /// Whole seconds from from to to; negative when to is earlier.
        /// </summary>
        public static int Seconds(DateTime from, DateTime to)
        {
            return (int)(to - from).TotalSeconds;
        }

        /// <summary>
        /// Restarts the server-relative clock of ServerTimeMgr at this moment.
        /// </summary>
        public static void SyncTime()
        {
            ServerTimeMgr.SynTime();
        }

        /// <summary>
        /// How long something takes, in its two largest units: 1d 2h, 3h 4m, 5m 6s or 7s.
        /// </summary>
        public static string CostTimeString(int seconds)
        {
            if (seconds < 0)
            {
                seconds = 0;
            }
            int days = seconds / 86400;
            int hours = seconds / 3600 % 24;
            int minutes = seconds / 60 % 60;
            int secs = seconds % 60;
            if (days > 0)
            {
                return string.Format("{0}d {1}h", days, hours);
            }
            if (hours > 0)
            {
                return string.Format("{0}h {1}m", hours, minutes);
            }
            if (minutes > 0)
            {
                return string.Format("{0}m {1}s", minutes, secs);
            }
            return string.Format("{0}s", secs);
        }

        /// <summary>
        /// Time left as a count-down clock, hh:mm:ss.
        /// </summary>
        public static string RemainTimeString(float seconds)
        {
            return UtilConvert.ToTimeString(seconds);
        }

        /// <summary>
        /// A server time in seconds since 1970 (UTC) as local date and time, yyyy-MM-dd HH:mm.
        /// </summary>
        public static string SystemTime(int unixSeconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unixSeconds).ToLocalTime().ToString("yyyy-MM-dd HH:mm");
        }

        /// <summary>
        /// The device's local date and time now.
        /// </summary>
        public static string SystemTimeString
        {
            get { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"); }
        }
    }
}
