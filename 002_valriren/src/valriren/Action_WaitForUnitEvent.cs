/*
 * Base wait action that listens to the global unit event callback while it runs. It ends when an
 * event of the chosen type arrives from a non-null unit that passes CheckUnit, which subclasses
 * override to pick the unit.
 */
using System;
using NodeCanvas;
using UnityEngine;

namespace valriren {
    [Name("Wait For UnitEvent Base")]
    [Category("#Siege.Action")]
    public class Action_WaitForUnitEvent : ActionTask {

        public UnitEvent eventType = UnitEvent.UnitDead;

        public Action_WaitForUnitEvent() { }

        protected override void OnExecute() {
            // Each execution adds one handler and OnStop removes it, so a run must stop before the
            // next one starts to avoid handling events twice.
            UnitManager.OnUnitEventCallback += OnUnitEvent;
        }

        protected override void OnStop() {
            UnitManager.OnUnitEventCallback -= OnUnitEvent;
        }

        void OnUnitEvent(UnitEventInfo info) {
            if (info.unitEvent != eventType) { return; }
            BaseUnit sender = info.sender;
            if (null == sender) { return; }
            if (!CheckUnit(sender)) { return; }
            EndAction();
        }

        /// <summary> 检查抛出事件的单位 符合结束行为的要求 </summary>
        protected virtual bool CheckUnit(BaseUnit u) {
            // The base rejects every unit, so only a subclass override can end this action.
            return false;
        }
    }
}
