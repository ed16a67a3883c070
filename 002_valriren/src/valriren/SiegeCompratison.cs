/*
 * Tests a SiegeCompratisonTypes relation between two IComparable values, and renders each relation
 * as its operator text. Check reduces the relation to the sign of current.CompareTo(target).
 * ToFriendlyString maps the same enum members to strings.
 */
using System;

namespace valriren
{
    /// <summary>
    /// General-purpose comparison routines. C# memories are bad.
    /// </summary>
    public static class SiegeCompratison
    {
        /// <summary>
        /// Check the specified type, current and target.
        /// </summary>
        /// <param name="type">Type.</param>
        /// <param name="current">Current.</param>
        /// <param name="target">Target.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static bool Check<T>(SiegeCompratisonTypes type, T current, T target) where T : IComparable
        {
            // Only the sign matters: for example, current 3 and target 5 give a negative value, so
            // Less and LessOrEqual return true. A null reference-type current throws here.
            var value = current.CompareTo(target);
            switch (type)
            {
                case SiegeCompratisonTypes.Less:
                    return value < 0;

                case SiegeCompratisonTypes.LessOrEqual:
                    return value <= 0;

                case SiegeCompratisonTypes.Equal:
                    return value == 0;

                case SiegeCompratisonTypes.GreaterOrEqual:
                    return value >= 0;

                case SiegeCompratisonTypes.Greater:
                    return value > 0;

                default:
                    break;
            }
            // Any enum value not listed above yields false.
            return false;
        }

        /// <summary>
        /// Extension method, so it can be called as type.ToFriendlyString().
        /// </summary>
        public static string ToFriendlyString(this SiegeCompratisonTypes me)
        {
            switch (me)
            {
                case SiegeCompratisonTypes.Less:
                    return "<";

                case SiegeCompratisonTypes.LessOrEqual:
                    return "<=";

                case SiegeCompratisonTypes.Equal:
                    return "==";

                case SiegeCompratisonTypes.GreaterOrEqual:
                    return ">=";

                case SiegeCompratisonTypes.Greater:
                    return ">";

                default:
                    break;
            }
            // Unlisted values yield an empty string.
            return string.Empty;
        }
    }
}
