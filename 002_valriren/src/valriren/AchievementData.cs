/*
 * Holds one player's mutable progress for one achievement and is saved as the value under that
 * achievement's ID. CompletedTime also serves as the completed-phase counter: its Count is the
 * number of phases done, and NotifiedPhase trails it until rewards are paid out.
 */
using System;
using System.Collections.Generic;
using ZenneRex.DataManager;

namespace valriren
{
    /// <summary>
    /// 当前成就的进度
    /// </summary>
    internal class AchievementData
    {
        /// <summary>
        /// CompletedTime starts null. The manager calls Reset on every fresh record, which
        /// allocates the list before anything reads its Count.
        /// </summary>
        public AchievementData()
        {
            this.Current = 0;
            this.Completed = false;
            this.CompletedTime = null;
            this.NotifiedPhase = -1;
        }

        /// <summary>
        /// 成就当前累计的进度，只有进度叠加的成就才会记录。
        /// </summary>
        public int Current { get; set; }

        /// <summary>
        /// 成就所有阶段是否都已完成。
        /// </summary>
        public bool Completed { get; set; }

        /// <summary>
        /// 各个阶段的完成时间。为UTC时间。
        /// </summary>
        public List<DateTime> CompletedTime { get; set; }

        /// <summary>
        /// 最后一个已提示阶段的索引，-1表示尚未提示
        /// </summary>
        public int NotifiedPhase { get; set; }

        /// <summary>
        /// 重置当前的成就进度
        /// </summary>
        public void Reset()
        {
            this.Completed = false;
            this.Current = 0;
            this.NotifiedPhase = -1;
            if (this.CompletedTime == null)
            {
                this.CompletedTime = new List<DateTime>();
            }
            else
            {
                this.CompletedTime.Clear();
            }
        }
    }
}
