/*
 * Applies a list of status switches to a target unit's battle component, which is cached at init
 * from mTargetUnit. Each item pairs a status type with a yes/no value. Only Invulnerable is acted
 * on.
 */
using NodeCanvas.BehaviourTrees;
using NodeCanvas;
using NodeCanvas.Variables;
using System.Collections.Generic;
using UnityEngine;

namespace valriren {
    [System.Serializable]
    public class UnitStatusItem {
        public UnitStatusType Type;
        public bool YesOrNo;
    }

    [Category("#Siege.Level/Unit")]
    [Name("Set Unit Status")]
    public class Action_SetUnitStatus : ActionTask {
        [HideInInspector]
        public ActionTargetType m_targetType;
        public List<UnitStatusItem> statusList = new List<UnitStatusItem>();
        protected BaseUnit mTargetUnit;
        protected BattleComponent mCacheBattle;

        public Action_SetUnitStatus() { }

        protected override string OnInit() {
            // If mTargetUnit is not set by init, mCacheBattle stays null and every item is
            // skipped.
            if (mTargetUnit) {
                mCacheBattle = mTargetUnit.battle;
            }
            return null;
        }
        protected override string info { get { return mTargetUnit == null ? "<color=#ff0000ff>Target Not Set</color>" : string.Format("Set Status [<color=#00ff00ff>{0}</color>]:{1}", mTargetUnit.name, statusList.Count); } }

        protected override void OnExecute() {
            // Items run in list order, so a later item of the same type wins. For example,
            // Invulnerable true followed by Invulnerable false leaves the unit vulnerable.
            int sum = statusList.Count;
            for (int i = 0; i < sum; i++) {
                SetStatus(statusList[i]);
            }
            EndAction(true);
        }

        void SetStatus(UnitStatusItem item) {
            if (null == item) { return; }
            UnitStatusType type = item.Type;
            switch (type) {
                case UnitStatusType.Invulnerable:
                    if (mCacheBattle) {
                        mCacheBattle.isInvulnerable = item.YesOrNo;
                    }
                    break;
            }
        }

    }
}
