/*
 * Resolves the agent's unit once at init. Each execution then asks that unit for its nearby
 * enemies and calls Die on each enemy's battle component. The action ends whether or not a unit
 * was found.
 */
using NodeCanvas.BehaviourTrees;
using NodeCanvas;
using NodeCanvas.Variables;
using System.Collections.Generic;
using UnityEngine;

namespace valriren {

    [Category("#Siege.Level/Unit")]
    [Name("Kill Enemy Nearby")]
    public class Action_KillEnemyNearby : ActionTask {

        private BaseUnit m_unit;

        public Action_KillEnemyNearby() { }

        protected override string OnInit() {
            if (agent) {
                // If the agent has no registered unit, m_unit stays null and every execution ends
                // without killing anything.
                m_unit = UnitManager.GetUnit(agent.gameObject);
            }
            return base.OnInit();
        }

        protected override void OnExecute() {
            if (m_unit) {
                List<BaseUnit> units = new List<BaseUnit>();
                // GetEnemyNear fills the list created just above, which is passed by reference.
                m_unit.GetEnemyNear(ref units);
                for (int i = 0; i < units.Count; i++) {
                    BaseUnit u = units[i];
                    if (u) {
                        BattleComponent battle = u.GetComponent<BattleComponent>();
                        if (battle) {
                            battle.Die();
                            battle = null;
                        }
                    }
                }
            }
            EndAction();
        }
    }
}
