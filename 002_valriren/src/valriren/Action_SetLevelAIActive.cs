/*
 * Forwards the toActive flag to the mission controller's SetLevelAI when a controller instance
 * exists, then ends successfully. Without a controller, it only ends.
 */
using NodeCanvas;
using NodeCanvas.BehaviourTrees;
using UnityEngine;

namespace valriren {

    [Category("#Siege.Level/AI")]
    [Name("Enable(Disable) Level AI")]
    public class Action_SetLevelAIActive : ActionTask {

        public bool toActive = true;

        public Action_SetLevelAIActive() { }

        protected override string info {
            get {
                return (!toActive ? "<color=#ff0000ff>Disable" : "<color=#00ff00ff>Enable") + "</color> Level AI";
            }
        }
        protected override string OnInit() {
            return base.OnInit();
        }

        protected override void OnExecute() {
            // Unity's bool check treats a destroyed controller the same as a missing one.
            if (MissionController.Instance) {
                MissionController.Instance.SetLevelAI(toActive);
            }
            EndAction(true);
        }
    }
}
