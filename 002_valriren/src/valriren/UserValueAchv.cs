/*
 * Reads a player statistic chosen by Subject. "Diamond" reads the local player's diamond loot
 * stat. Any name other than "Exp", "Level" or "Diamond" is parsed as a ResourceType and reads that
 * resource's loot stat. With no local player the value is 0, and a phase is met when the value
 * reaches the target.
 */
using System;

namespace valriren
{
    internal class UserValueAchv : AchievementProcessor
    {
        public UserValueAchv() { }

        protected override int _getStatValue(AchievementConfig config)
        {
            var total = 0;
            if (config.Subject == "Exp")
            {
 
            }
            else if (config.Subject == "Level")
            {
           
            }
            else if (config.Subject == "Diamond")
            {
                if (PlayerManager.localPlayer != null)
                {
                    total = PlayerManager.localPlayer.GetDiamondLootStat();
                }
            }
            else
            {
                if (PlayerManager.localPlayer != null)
                {
                    // The parse only runs when a local player exists, so a Subject that is not a
                    // ResourceType name only throws, including during Validate, while a player is
                    // present.
                    var type = (ResourceType)Enum.Parse(typeof(ResourceType), config.Subject);
                    total = PlayerManager.localPlayer.GetResourceLootStat(type);
                }
            }
            return total;
        }
		
        protected override bool _checkCondition(int current, int target)
        {
            return current >= target;
        }
    }
}
