/*
 * Stays running until an assigned space trigger raises its began callback. Execution subscribes,
 * the first callback ends the action, and stopping unsubscribes. With no trigger set, it never
 * subscribes and so never ends by itself.
 */
using NodeCanvas;
using UnityEngine;

namespace valriren {
    [Category("#Siege.Level/UI")]
    [Name("Wait For Trigger")]
    public class Action_WaitForTrigger : ActionTask {

        public SpaceTrigger trigger;

        public Action_WaitForTrigger() { }

        protected override string info { get { return "<color=#008080ff><b>Wait Trigger</b></color>[<color=#ffa500ff><i>" + (trigger == null ? "trigger not set</i></color>]" : trigger.name + "</i></color>]"); } }

        protected override void OnStop() {
            // Unsubscribing here stops a later trigger event from ending a task that is no longer
            // running.
            Terminate();
        }
        protected override void OnExecute() {
            Init();
        }

        void Terminate() {
            if (trigger) {
                trigger.OnTriggerBeganCallback -= OnTriggerBegan;
            }
        }

        void Init() {
            if (trigger) {
                trigger.OnTriggerBeganCallback += OnTriggerBegan;
            }
        }

        void OnTriggerBegan(GridsTrigger other) {
            EndAction();
        }
    }
}
