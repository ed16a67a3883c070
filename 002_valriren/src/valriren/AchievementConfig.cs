/*
 * Holds one achievement's static definition from the config table, keyed by achievement ID:
 * category, display text, the processor name and its Subject argument, an optional level
 * restriction and the ordered phase list. The ID is not part of the table entry; the manager sets
 * it from the dictionary key through InitID before building an item. Validate checks the required
 * fields and then each phase in order, shows a tip for the first failure it finds and returns
 * false. ValidInLevel decides whether progress may be counted in the current level.
 */
using ZenneRex.DataManager;

namespace valriren
{
    /// <summary>
    /// 成就的配置，不包含成就的具体进度信息。使用配置文件（成就的元数据）加载，按键值对加载，key为成就的ID。
    /// </summary>
    internal class AchievementConfig : IDataValidate
    {
        /// <summary>
        /// Defaults are null or false. Validate rejects a null Category, Processor or Phase, while
        /// a null LevelLimit means there is no level restriction.
        /// </summary>
        public AchievementConfig()
        {
            this.Category = null;
            this.Name = null;
            this.Description = null;
            this.Accumulate = false;
            this.LevelLimit = null;
            this.Processor = null;
            this.Subject = null;
            this.Phase = null;
        }

        /// <summary>
        /// 该项成就所属的分类。
        /// </summary>
        public string Category { get; private set; }

        /// <summary>
        /// 该项成就的名称，成就一旦创建，就不应被随意修改。
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 该项成就的描述，使用{0}表示具体的目标数值，两个大括号均需被转义。
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// 成就阶段完成的进度信息是否会叠加。计入的数值会被计算，在有盈余的情况下连续完成多个阶段，直到走到某个没完成的阶段再停下。
        /// </summary>
        public bool Accumulate { get; private set; }

        /// <summary>
        /// 要求该项成就完成必须在某些level中才能进行，为null则表示没有限制。
        /// </summary>
        public string[] LevelLimit { get; private set; }

        /// <summary>
        /// 该成就使用的计算方法，名称应当和AchievementManager类中对应的静态成员保持一致。
        /// </summary>
        public string Processor { get; private set; }

        /// <summary>
        /// 成就计算方法所使用的参数。
        /// </summary>
        public string Subject { get; private set; }

        /// <summary>
        /// 该成就所有阶段的信息。
        /// </summary>
        public AchievementPhaseConfig[] Phase { get; private set; }

        /// <summary>
        /// 成就ID
        /// </summary>
        public string ID { get; private set; }

        /// <summary>
        /// 加载ID，ID就是成就的唯一标示，初始化的时候会被赋值一次
        /// </summary>
        /// <param name="_id"></param>
        public void InitID(string _id)
        {
            this.ID = _id;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, so one call shows at most one
        /// tip. Category must be non-empty, but Processor only needs to be non-null, so an empty
        /// Processor passes here and fails later when the manager looks it up.
        /// </summary>
        public bool Validate()
        {
            if (string.IsNullOrEmpty(this.Category))
            {
                valriren.UI.Framework.UIAlert.ShowTip("配表错误，请策划尽快修复！", "AchievementConfig[" + ID + "]:Category could not be null", valriren.UI.Framework.AlertStyle.Normal);
                return false;
            }
            if (this.Processor == null)
            {
                valriren.UI.Framework.UIAlert.ShowTip("配表错误，请策划尽快修复！", "AchievementConfig[" + ID + "]:Processor could not be null", valriren.UI.Framework.AlertStyle.Normal);
                return false;
            }
            if (this.Phase == null)
            {
                valriren.UI.Framework.UIAlert.ShowTip("配表错误，请策划尽快修复！", "AchievementConfig[" + ID + "]:Phase could not be null", valriren.UI.Framework.AlertStyle.Normal);
                return false;
            }
            if (this.Phase.Length == 0)
            {
                valriren.UI.Framework.UIAlert.ShowTip("配表错误，请策划尽快修复！", "AchievementConfig[" + ID + "]:Phase.Length could not be 0", valriren.UI.Framework.AlertStyle.Normal);
                return false;
            }
            // Each phase runs its own Validate. The index in the tip names the failing phase, e.g.
            // Phase[2] for the third entry.
            for (var i = 0; i < this.Phase.Length; i++)
            {
                if (!this.Phase[i].Validate())
                {
                    valriren.UI.Framework.UIAlert.ShowTip("配表错误，请策划尽快修复！", "AchievementConfig[" + ID + "]:Phase[" + i + "] not Validate", valriren.UI.Framework.AlertStyle.Normal);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 判断该成就在当前关卡可完成。
        /// </summary>
        /// <param name="levelId"></param>
        /// <returns></returns>
        public bool ValidInLevel(string levelId)
        {
            // An empty array also leaves valid true, so it behaves like null. Otherwise levelId
            // must equal one entry exactly (ordinal string comparison): LevelLimit {"L1","L3"}
            // accepts "L3" and rejects "L2".
            if (this.LevelLimit == null) { return true; }
            var valid = true;
            if (this.LevelLimit.Length > 0)
            {
                valid = false;
                for (var i = 0; i < this.LevelLimit.Length; i++)
                {
                    if (levelId == this.LevelLimit[i])
                    {
                        valid = true;
                        break;
                    }
                }
            }
            return valid;
        }
    }
}
