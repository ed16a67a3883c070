/*
 * Counts destroyed buildings of the single unit ID named by the config's Subject. A phase is met
 * when that count reaches the target.
 */
using System;

namespace valriren
{
    internal class DestroyBuildingIDAchv : AchievementProcessor
    {
        public DestroyBuildingIDAchv() { }

        protected override int _getStatValue(AchievementConfig config)
        {
            var lm = LevelManager.Instance;
            // Subject must be a UnitIDEnum member name, or Enum.Parse throws and Validate wraps
            // the error. An ID with no entry leaves count at 0.
            var id = (UnitIDEnum)Enum.Parse(typeof(UnitIDEnum), config.Subject);
            var count = 0;
            lm.SummaryStat.BaseUnit.BuildDestroy.TryGetValue(id, out count);
            return count;
        }

        protected override bool _checkCondition(int current, int target)
        {
            return current >= target;
        }
    }
}
