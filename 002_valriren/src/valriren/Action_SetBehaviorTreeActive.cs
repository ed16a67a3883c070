/*
 * Passes one assigned behaviour-tree owner and the toActive flag to
 * BehaviourTreeOwnerUtil.SetActive, then ends successfully. The info line names the target object,
 * or says it is not set.
 */
using NodeCanvas;
using NodeCanvas.BehaviourTrees;
using UnityEngine;

namespace valriren {

    [Category("#Siege.Level/BehaviourTree")]
    [Name("Enable(Disable) AI(BehaviorTree)")]
    public class Action_SetBehaviorTreeActive : ActionTask {

        public BehaviourTreeOwner AIObject;

        public bool toActive = true;

        public Action_SetBehaviorTreeActive() { }

        protected override string info { get { return AIObject ? (!toActive ? "<color=#ff0000ff>Disable" : "<color=#00ff00ff>Enable") + "</color> AI:" + AIObject.gameObject.name : "AI Object Not Set"; } }

        protected override void OnExecute() {
            // No null check is made here, so an unassigned AIObject reaches the utility as is.
            BehaviourTreeOwnerUtil.SetActive(AIObject, toActive);
            EndAction(true);
        }
    }
}
