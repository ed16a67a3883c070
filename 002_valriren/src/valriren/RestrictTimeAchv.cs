/*
 * Reads the level summary's game time. Unlike the other rules, a phase is met when the value is at
 * or below the target.
 */
namespace valriren
{
    internal class RestrictTimeAchv : AchievementProcessor
    {
        public RestrictTimeAchv() { }

        protected override int _getStatValue(AchievementConfig config)
        {
            var lss = LevelManager.Instance.SummaryStat;
            return lss.GameTime;
        }

        protected override bool _checkCondition(int current, int target)
        {
            return current <= target;
        }
    }
}
