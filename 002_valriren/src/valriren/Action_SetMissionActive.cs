/*
 * Asks the mission controller, if one exists, to start the mission of the chosen type, then ends.
 * The info shows the type on a second line.
 */
using NodeCanvas;
using UnityEngine;

namespace valriren {

    [Category("#Siege.Level/Mission")]
    [Name("Set Active")]
    public class Action_SetMissionActive : ActionTask {

        public MissionType missionType;

        public Action_SetMissionActive() { }

        protected override string info { get { return "Set Mission Active:\n" + missionType; } }
        protected override string OnInit() {
            return base.OnInit();
        }

        protected override void OnExecute() {
            if (MissionController.Instance) {
                MissionController.Instance.StartMission(missionType);
            }
            EndAction();
        }

    }
}
