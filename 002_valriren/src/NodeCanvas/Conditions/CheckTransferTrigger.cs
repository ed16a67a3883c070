/*
 * Counts distinct units that enter a trigger and reports success once that count reaches a
 * threshold. OnAwake creates the list, OnTriggerBegan adds units to it, DoCheck compares its size
 * with count, and Terminate clears it and sets it to null.
 */
using System.Collections.Generic;
using valriren;
using UnityEngine;

namespace NodeCanvas.Conditions
{
    /// <summary>
    /// 检测转移的结点
    /// </summary>
    [Name("Check Transfer")]
    [Category("#Siege.Mission/Trigger")]
    public class CheckTransferTrigger : CheckTriggerEvent
    {
        /// <summary>
        /// The triggered object
        /// </summary>
        private List<object> list;
        
        /// <summary>
        /// Threshold for DoCheck, so with count 3 the condition holds once three different units
        /// have entered.
        /// </summary>
        public int count = 1;
        
        public CheckTransferTrigger()
        {
        }

        protected override string OnInit()
        {
            return base.OnInit();
        }

        protected override void OnAwake()
        {
            this.list = new List<object>();
            base.OnAwake();
        }

        protected override string info
        {
            get
            {
                if (m_singleTriggerMode)
                {
                    return "<color=#008080ff>Transfer</color>[<color=#ffa500ff><i>" + (m_trigger == null ? "trigger not set" : m_trigger.name) + "</i></color>] >= <color=#00ff00ff><i>" + count + "</i></color>";
                }
                // In multi-trigger mode the label shows only how many triggers are assigned, not
                // their names.
                return "Transfer:" + count + "\ntriggers:" + (m_triggers == null ? "triggers not set" : m_triggers.Count.ToString());
            }
        }

        protected override bool DoCheck()
        {
            return this.list.Count >= this.count;
        }
        public override string Text()
        {
            // Shows progress as entered/required, for example "2/3".
            return ColorText(this.text, this.list.Count + "/" + this.count);
        }
        /// <summary>
        /// 物体结束后清空事件
        /// </summary>
        protected override void Terminate()
        {
            if (list != null)
            {
                this.list.Clear();
                this.list = null;
            }
            base.Terminate();
        }

        protected override void OnTriggerBegan(GridsTrigger other)
        {
            Unit unit = other.GetComponentInParent<Unit>();
            // Grid triggers with no Unit in their parents are ignored.
            if(unit == null) return;
            // Each unit is counted once, even if it enters again or through another of its
            // triggers.
            if (!this.list.Contains(unit))
            {
                this.list.Add(unit);
            }
        }
    }
}
