/*
 * Counts the player's total skill uses from the current level summary, adding up every skill's
 * count and ignoring Subject. A phase is met when the total reaches its target.
 */
namespace valriren
{
    internal class CastSkillAchv : AchievementProcessor
    {
        #region Public
        public CastSkillAchv() { }
        #endregion

        #region Override
        protected override int _getStatValue(AchievementConfig config)
        {
            var lss = LevelManager.Instance.SummaryStat;
            var total = 0;
            var skillStats = lss.PlayerSkillUse;
            foreach (var stat in skillStats.Values)
            {
                total += stat;
            }
            return total;
        }

        protected override bool _checkCondition(int current, int target)
        {
            return current >= target;
        }
        #endregion
    }
}
