using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// The player's counters that awards add to (diamonds, experience, supply, achievement
    /// points), by the keys of the award tables; kept in PlayerPrefs.
    /// </summary>
    public class UserProfile
    {
        public const string DIAMOND = "Diamond";
        public const string EXP = "Exp";
        public const string SUPPLY = "Supply";
        public const string ACHIEVEMENT_POINT = "AchievementPoint";

        private const string kPrefix = "ZenneRex.UserProfile.";

        private readonly Dictionary<string, int> m_values = new Dictionary<string, int>();

        /// <summary>
        /// Loads the saved counters.
        /// </summary>
        public void Init()
        {
            m_values.Clear();
            foreach (string key in new[] { DIAMOND, EXP, SUPPLY, ACHIEVEMENT_POINT })
            {
                m_values[key] = PlayerPrefs.GetInt(kPrefix + key);
            }
        }

        /// <summary>
        /// 0 for a counter never added to.
        /// </summary>
        public int GetValue(string key)
        {
            int value;
            if (!m_values.TryGetValue(key, out value))
            {
                value = PlayerPrefs.GetInt(kPrefix + key);
                m_values[key] = value;
            }
            return value;
        }

        /// <summary>
        /// Adds to the counter and saves it.
        /// </summary>
        public void AddValue(string key, int value)
        {
            int total = GetValue(key) + value;
            m_values[key] = total;
            PlayerPrefs.SetInt(kPrefix + key, total);
            PlayerPrefs.Save();
        }
    }
}
