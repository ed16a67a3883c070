/*
 * Counts kills of the one enemy unit ID named by Subject, which must parse as a UnitIDEnum member.
 * An ID with no entry gives 0; a phase is met when the count reaches the target.
 */
using System;

namespace valriren
{
    internal class KillEnemyIDAchv : AchievementProcessor
    {
        public KillEnemyIDAchv() { }

        protected override int _getStatValue(AchievementConfig config)
        {
            var lm = LevelManager.Instance;
            var id = (UnitIDEnum)Enum.Parse(typeof(UnitIDEnum), config.Subject);
            var count = 0;
            lm.SummaryStat.BaseUnit.KillEnemy.TryGetValue(id, out count);
            return count;
        }

        protected override bool _checkCondition(int current, int target)
        {
            return current >= target;
        }
    }
}
