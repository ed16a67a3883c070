/*
 * Describes one phase of an achievement: a numeric target the processor compares against, and the
 * award paid when the phase is notified. Validate requires an award table that contains the
 * UserProfile.ACHIEVEMENT_POINT key; otherwise it shows a tip and returns false.
 */
using System.Collections.Generic;
using ZenneRex.DataManager;
namespace valriren
{
    /// <summary>
    /// 当前成就阶段的配置。
    /// </summary>
    internal class AchievementPhaseConfig : IDataValidate
    {
        public AchievementPhaseConfig()
        {
            this.Target = 0;
            this.Award = null;
        }

        /// <summary>
        /// 该阶段的目标数值。
        /// </summary>
        public int Target { get; private set; }

        /// <summary>
        /// 当该阶段成就解锁时会获得的奖励，必须包含成就点数，key为奖励类型的名字，value为该奖励的数值。
        /// </summary>
        public Dictionary<string, int> Award { get; private set; }

        public bool Validate()
        {
            if (this.Award == null)
            {
                // The tip identifies the phase by its Target value, because the phase object holds
                // no index.
                valriren.UI.Framework.UIAlert.ShowTip("配表错误，请策划尽快修复！", "AchievementPhaseConfig[" + Target + "]:Award could not be null", valriren.UI.Framework.AlertStyle.Normal);
                return false;
            }
            if (!this.Award.ContainsKey(UserProfile.ACHIEVEMENT_POINT))
            {
                valriren.UI.Framework.UIAlert.ShowTip("配表错误，请策划尽快修复！", "AchievementPhaseConfig[" + Target + "]:ACHIEVEMENT_POINT could not be null", valriren.UI.Framework.AlertStyle.Normal);
                return false;
            }
            return true;
        }
    }
}
