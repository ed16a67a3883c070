/*
 * Counts uses of the one skill named by Subject, which must parse as a SkillIDEnum member. A skill
 * with no entry gives 0; a phase is met when the count reaches the target.
 */
using System;

namespace valriren
{
    internal class UseSkillIDAchv : AchievementProcessor
    {
        public UseSkillIDAchv() { }

        protected override int _getStatValue(AchievementConfig config)
        {
            var lss = LevelManager.Instance.SummaryStat;
            var sid = (SkillIDEnum)Enum.Parse(typeof(SkillIDEnum), config.Subject);
            var count = 0;
            lss.PlayerSkillUse.TryGetValue(sid, out count);
            return count;
        }

        protected override bool _checkCondition(int current, int target)
        {
            return current >= target;
        }
    }
}
