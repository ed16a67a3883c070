/*
 * Calls Die on the agent's own battle component, if it has one, and then ends.
 */
using NodeCanvas;
using NodeCanvas.BehaviourTrees;
using UnityEngine;

namespace valriren {
    [Name("Kill Self")]
    [Category("#Siege.Level/Unit")]
    public class Action_KillSelf : ActionTask {

        public Action_KillSelf() { }

        protected override void OnExecute() {
            BattleComponent battle = agent.GetComponent<BattleComponent>();
            if (battle) {
                battle.Die();
                battle = null;
            }
            EndAction();
        }
    }
}
