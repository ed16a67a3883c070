/*
 * Holds the root of the achievement config table, mapping each achievement ID to its
 * AchievementConfig. Validate fails when the map is null, and otherwise stops at the first entry
 * whose own Validate fails.
 */
using System.Collections.Generic;
using ZenneRex.DataManager;

namespace valriren
{
    internal class AchievementsConfig : IDataValidate
    {
        public AchievementsConfig()
        {
            this.Config = null;
        }

        /// <summary>
        /// 具体的成就配置。
        /// </summary>
        public Dictionary<string, AchievementConfig> Config { get; private set; }

        public bool Validate()
        {
            if (this.Config == null) { return false; }
            foreach (var c in this.Config.Values)
            {
                if (!c.Validate())
                {
                    return false;
                }
            }
            return true;
        }
    }
}
