/*
 * At init, finds the first object among the agent and its children whose name contains "tip" and
 * stores it as the direct target. Execution then shows or hides that object through the base
 * behaviour.
 */
using NodeCanvas;
using NodeCanvas.Variables;
using UnityEngine;

namespace valriren {

    [Category("#Siege.Level/Guide")]
    [Name("Show(Hide) Guide Tip")]
    public class Action_SetGuideTipActive : Action_SetGameObjectActiveBase {

        public Action_SetGuideTipActive() { }

        protected override string info { get { return (!toActive ? "<color=#ff0000ff>Hide" : "<color=#00ff00ff>Show") + "</color> Guide Tip"; } }

        protected override string OnInit() {
            // Passing true includes inactive children, so a tip hidden earlier can still be found
            // and shown again. The array also contains the agent itself, which is checked first.
            Transform[] tips = agent.GetComponentsInChildren<Transform>(true);
            foreach (var tip in tips) {
                if (tip.gameObject == null) { continue; }
                if (tip.gameObject.name == null) { continue; }
                if (tip.gameObject.name.Contains("tip")) {
                    targetGameObject = tip.gameObject;
                    break;
                }
            }
            return base.OnInit();
        }

        protected override void OnExecute() {
            base.OnExecute();
        }
    }
}
