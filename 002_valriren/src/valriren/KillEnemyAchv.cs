/*
 * Adds up the enemy kill counts for every unit ID in the level summary's base-unit stats. A phase
 * is met once the sum reaches its target.
 */
namespace valriren
{
    internal class KillEnemyAchv : AchievementProcessor
    {
        public KillEnemyAchv() { }

        protected override int _getStatValue(AchievementConfig config)
        {
            var lm = LevelManager.Instance;
            var sum = 0;
            foreach (var id in lm.SummaryStat.BaseUnit.KillEnemy.Values)
            {
                sum += id;
            }
            return sum;
        }

        protected override bool _checkCondition(int current, int target)
        {
            return current >= target;
        }
    }
}
