using System;
using System.Globalization;

namespace valriren
{
    /// <summary>
    /// Conversions of config and console text to numbers and enums, and of seconds to clock text.
    /// </summary>
    public static class UtilConvert
    {
        /// <summary>
        /// 0 for empty or unreadable text, as empty cells of a config table.
        /// </summary>
        public static int ToInt(string s)
        {
            int value;
            int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            return value;
        }

        /// <summary>
        /// 0 for empty or unreadable text; the decimal point is always '.'.
        /// </summary>
        public static float ToFloat(string s)
        {
            float value;
            float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }

        /// <summary>
        /// The enum value with the name (or number) s; the default value for empty text and for a
        /// name that T does not have, so a caller can try one enum after another.
        /// </summary>
        public static T ToEnum<T>(this string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return default(T);
            }
            try
            {
                return (T)Enum.Parse(typeof(T), s.Trim());
            }
            catch (ArgumentException)
            {
                return default(T);
            }
        }

        /// <summary>
        /// A number of any type as T, e.g. an int read as float.
        /// </summary>
        public static T ToValue<T>(this object value)
        {
            return (T)Convert.ChangeType(value, typeof(T));
        }

        /// <summary>
        /// Seconds as hh:mm:ss, e.g. 3725 gives 01:02:05; negative times count as 0.
        /// </summary>
        public static string ToTimeString(float seconds)
        {
            int total = Math.Max(0, (int)seconds);
            return string.Format("{0:00}:{1:00}:{2:00}", total / 3600, total / 60 % 60, total % 60);
        }

        /// <summary>
        /// Seconds as mm:ss, e.g. 125 gives 02:05; minutes go past 59 instead of adding hours.
        /// </summary>
        public static string ToTimeStringM(float seconds)
        {
            int total = Math.Max(0, (int)seconds);
            return string.Format("{0:00}:{1:00}", total / 60, total % 60);
        }
    }
}
