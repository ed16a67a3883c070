/*
 * Asks the mission controller, when one exists, to clear its missions, then ends successfully.
 */
using NodeCanvas;
using NodeCanvas.BehaviourTrees;
using UnityEngine;

namespace valriren {


    [Name("")]
    [Category("")]
    public class Action_StopBranchMissions : ActionTask {

        public Action_StopBranchMissions() { }

        protected override void OnExecute() {
            if (MissionController.Instance) {
                MissionController.Instance.ClearMissions();
            }
            EndAction(true);
        }
    }
}
