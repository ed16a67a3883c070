/*
 * Defines the shared rule for progress. Process reads a stat through the subclass's _getStatValue,
 * compares it with each remaining phase target using _checkCondition, and records a UTC completion
 * time for each phase that is met, stopping at the first one that is not. For accumulating
 * configs, the saved Current is added before checking, each met target is subtracted, and the
 * remainder is stored back into Current. Validate only checks that _getStatValue can run for a
 * config.
 */
using System;

namespace valriren
{
    internal abstract class AchievementProcessor
    {
        /// <summary>
        /// 获取成就需要的被计数的值。
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        protected abstract int _getStatValue(AchievementConfig config);

        /// <summary>
        /// 是否满足进度的条件。
        /// </summary>
        /// <param name="current"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        protected abstract bool _checkCondition(int current, int target);

        #region Template Methods
        /// <summary>
        /// 处理成就的进度，满足条件的阶段记为完成。
        /// </summary>
        /// <param name="achv"></param>
        /// <returns>-1代表没有进入下一阶段，>=0代表进入了更高的阶段；不在限定关卡中时返回-1</returns>
        public int Process(AchievementItem achv)
        {
            var config = achv.Config;
            var data = achv.Data;

            var lm = GlobalManager.Instance.LevelManager;
            // Outside the allowed levels, nothing is recorded and no phase advances.
            if (!config.ValidInLevel(lm.LevelId))
            {
                return -1;
            }

            var value = this._getStatValue(config);

            if (config.Accumulate)
            {
                value += data.Current;
            }
            int phaseInc = -1;
            // Starts at the first incomplete phase and returns the number of newly completed
            // phases minus one. With Accumulate, Current 3, stat 10 and targets 5,5,5: the value
            // 13 completes phase 0 (8 left) and phase 1 (3 left), fails phase 2, stores Current 3
            // and returns 1. Without Accumulate, one value can also complete several phases at
            // once.
            for (int i = data.CompletedTime.Count; i < config.Phase.Length; i++)
            {
                if (this._checkCondition(value, config.Phase[i].Target))
                {
                    data.CompletedTime.Add(System.DateTime.UtcNow);
                    phaseInc++;
                    if (config.Accumulate)
                    {
                        value -= config.Phase[i].Target;
                    }
                }
                else
                {
                    break;
                }
            }
            if (config.Accumulate)
            {
                data.Current = value;
            }
            return phaseInc;
        }

        public virtual void Validate(AchievementItem achv)
        {
            try
            {
                this._getStatValue(achv.Config);
            }
            catch (Exception ex)
            {
                throw (new AchievementConfigException("Config file contains invalid arguments", ex));
            }
        }
        #endregion
    }
}
