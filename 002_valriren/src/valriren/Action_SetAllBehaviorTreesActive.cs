/*
 * Hands toActive to BehaviourTreeOwnerUtil.AllAIActive and reports success at once. The info shows
 * Enable in green or Disable in red.
 */
using NodeCanvas;
using NodeCanvas.BehaviourTrees;
using UnityEngine;

namespace valriren {

    [Category("#Siege.Level/AI")]
    [Name("Enable(Disable) All AI(BehaviorTree)")]
    public class Action_SetAllBehaviorTreesActive : ActionTask {

        public bool toActive = true;

        public Action_SetAllBehaviorTreesActive() { }

        protected override string info { get { return (!toActive ? "<color=#ff0000ff>Disable" : "<color=#00ff00ff>Enable") + "</color> All AI"; } }

        protected override void OnExecute() {
            BehaviourTreeOwnerUtil.AllAIActive(toActive);
            EndAction(true);
        }
    }
}
