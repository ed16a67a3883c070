/*
 * Gives a public view of one achievement by pairing its shared config with its saved progress
 * record and with the processor picked by the config's Processor name. Phase, Current and Notified
 * are derived mainly from how many completion times the record holds. Process advances phases
 * through the processor. NotifyAndAward then pays the award of every completed but unpaid phase
 * into the user profile, and marks the item completed once every phase is done. Display text
 * prefers localized strings keyed by "achiv" plus the ID and falls back to the config.
 */
using System;
using System.Collections.Generic;

namespace valriren
{
    /// <summary>
    /// 表示某个成就的对象，输出成就的信息。
    /// </summary>
    public class AchievementItem : IComparable<AchievementItem>
    {
        #region Internal

        /// <summary>
        /// The data object is the same instance stored in the manager's save dictionary, so changes
        /// made through this item are what Save writes.
        /// </summary>
        internal AchievementItem(AchievementConfig config, AchievementData data, AchievementProcessor processor)
        {
            this.Config = config;
            this.Data = data;
            this._processor = processor;
        }

        internal AchievementConfig Config { get; private set; }
        internal AchievementData Data { get; private set; }

        #endregion

        /// <summary>
        /// 成就是否已完成（包括已领取奖励）
        /// </summary>
        public bool Completed { get { return this.Data.Completed; } }

        /// <summary>
        /// 是否已确认通知奖励
        /// </summary>
        public bool Notified { get { return this.Data.NotifiedPhase == this.Data.CompletedTime.Count - 1; } }

        /// <summary>
        /// 成就种类。
        /// </summary>
        public string Category { get { return this.Config.Category; } }

        /// <summary>
        /// 成就名称。
        /// </summary>
        public string Name {
            get
            { 
                // ID "12" gives the key "achiv12". A null or empty localized name falls back to
                // Config.Name.
                string key = "achiv" + Config.ID;
                string name  = UtilLocalization.GetDisplayName(key);
                if (string.IsNullOrEmpty(name)) {
                    name = Config.Name;
                }
                return name; 
            }
        }

        /// <summary>
        /// AchievementItem实例的ID
        /// </summary>
        public string ID { get { return this.Config.ID; } }

        /// <summary>
        /// 该成就的阶段总数，大于等于1。
        /// </summary>
        public int PhaseCount { get { return this.Config.Phase.Length; } }

        /// <summary>
        /// 当前阶段（从0开始）。当每个阶段都已完成时，返回最后一个阶段；否则，返回下一个还未完成的阶段。
        /// </summary>
        public int Phase
        {
            get
            {
                // Once every phase is complete, the index is clamped to the last phase so callers
                // can still index Config.Phase. With 3 phases, 3 completion times give 2 and 1
                // completion time gives 1.
                if (this.Data.CompletedTime.Count >= this.Config.Phase.Length) {
                    return this.Config.Phase.Length - 1;
                }
                else {
                    return this.Data.CompletedTime.Count;
                }
            }
        }

        /// <summary>
        /// 当前的进度。
        /// </summary>
        public int Current
        {
            get
            {
                // After the final phase this reports that phase's target instead of the stored
                // remainder, so a finished bar shows target of target. Data.Current is only
                // updated by Process for accumulating configs, so for the others it keeps its
                // stored value (0 after Reset).
                if (this.Data.CompletedTime.Count >= this.Config.Phase.Length) {
                    return this.Config.Phase[this.Config.Phase.Length - 1].Target;
                }
                else { 
                    return this.Data.Current;
                }
            }
        }

        /// <summary>
        /// The manager creates one instance per processor name, and every item that names that
        /// processor shares it. The processor classes here declare no fields; all per-item state
        /// lives in Data.
        /// </summary>
        private AchievementProcessor _processor;

        /// <summary>
        /// 判断是否已完成，完成则进入到下一阶段
        /// </summary>
        /// <returns>-1代表没有阶段改变，大于等于0表示到达了更高的阶段。</returns>
        public int Process() { return this._processor.Process(this); }

        /// <summary>
        /// 发放奖励
        /// </summary>
        public void NotifyAndAward()
        {
            var profile = GlobalManager.Instance.UserProfile;
            // Pays phases NotifiedPhase+1 through CompletedTime.Count-1 in order. With
            // NotifiedPhase -1 and 2 completion times, phases 0 and 1 are paid and NotifiedPhase
            // ends at 1, which makes Notified true. Each award entry goes to the profile's
            // AddValue by key and amount.
            while (this.Data.NotifiedPhase < this.Data.CompletedTime.Count - 1) {
                foreach(var kv in this.Config.Phase[++this.Data.NotifiedPhase].Award) {
                    profile.AddValue(kv.Key, kv.Value);
                }
            }
            // Completed is set only here, after rewards are paid, and not when Process finishes
            // the last phase. The manager relies on this to move the item into its completed lists
            // after notifying.
            if (this.Data.CompletedTime.Count >= this.Config.Phase.Length) {
                this.Data.Completed = true;
            }
        }

        /// <summary>
        /// 判断指定阶段是否已经完成
        /// </summary>
        /// <param name="phaseIndex"></param>
        /// <returns></returns>
        public bool IsPhaseCompleted(int phaseIndex) { return phaseIndex < this.Data.CompletedTime.Count; }

        /// <summary>
        /// 获取指定阶段的描述
        /// </summary>
        /// <param name="phaseIndex"></param>
        /// <returns></returns>
        public string GetDescription(int phaseIndex)
        {
            string key = "achiv" + this.Config.ID;
            string desc = UtilLocalization.GetDisplayDesc(key);
            if (string.IsNullOrEmpty(desc))
            {
                desc = this.Config.Description;
            }
            // Stays "null" if formatting throws. That happens, for example, with an unescaped
            // brace, or with a placeholder such as {1} when only the single target argument is
            // passed.
            string value = "null";
            try
            {
                value = string.Format(desc, this.GetTarget(phaseIndex));
            }
            catch
            {
                valriren.UI.Framework.UIAlert.ShowTip("配表错误，请策划尽快修复！", "AchievementConfig[" + ID + "]:desc:" + desc, valriren.UI.Framework.AlertStyle.Normal);
            }
            return value;
        }

        /// <summary>
        /// 获取指定阶段的目标。
        /// </summary>
        /// <param name="phaseIndex"></param>
        /// <returns></returns>
        public int GetTarget(int phaseIndex) { return this.Config.Phase[phaseIndex].Target; }

        /// <summary>
        /// 获取指定阶段的奖励信息。
        /// </summary>
        /// <param name="phaseIndex"></param>
        /// <returns></returns>
        public Dictionary<string, int> GetAwardInfo(int phaseIndex) { return this.Config.Phase[phaseIndex].Award; }

        /// <summary>
        /// 获取指定阶段的完成时间。
        /// </summary>
        /// <param name="phaseIndex"></param>
        /// <returns></returns>
        public DateTime GetCompletedTime(int phaseIndex) { return this.Data.CompletedTime[phaseIndex]; }

        /// <summary>
        /// 校验配置文件，这是一个与进度无关的函数。
        /// </summary>
        /// <exception cref="AchievementConfigException">当发现配置文件错误时抛出异常</exception>
        public void Validate() { this._processor.Validate(this); }

        /// <summary>
        /// 重置成就进度。
        /// </summary>
        public void Reset() { this.Data.Reset(); }


        /// <summary>
        /// 成就的比较根据最后一阶段的完成时间进行，最后一阶段越晚完成则越大。
        /// </summary>
        /// <param name="item">与之比较的成就</param>
        /// <returns></returns>
        public int CompareTo(AchievementItem item)
        {
            // Items with no completed phase compare as DateTime.MinValue. An ascending sort
            // therefore puts them first and the most recently finished item last.
            var thisLast = DateTime.MinValue;
            var itemLast = DateTime.MinValue;
            if (this.Data.CompletedTime.Count > 0) {
                thisLast = this.Data.CompletedTime[this.Data.CompletedTime.Count - 1];
            }
            if (item.Data.CompletedTime.Count > 0) {
                itemLast = item.Data.CompletedTime[item.Data.CompletedTime.Count - 1];
            }
            return thisLast.CompareTo(itemLast);
        }
    }
}
