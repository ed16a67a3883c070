/*
 * Turns touch response for units on or off through the static UI_Battle.SetTouchRespond, then ends
 * successfully. The info shows Enable in green or Disable in red.
 */
using NodeCanvas.BehaviourTrees;
using NodeCanvas;
using NodeCanvas.Variables;
using UnityEngine;

namespace valriren {
    [Category("#Siege.Level/UI")]
    [Name("Enable(Disable) All Units On Touch")]
    public class Action_SetTouchUnitActive : ActionTask {

        public bool toActive = true;

        public Action_SetTouchUnitActive() { }

        protected override string info { get { return (!toActive ? "<color=#ff0000ff>Disable" : "<color=#00ff00ff>Enable") + "</color> All Units On Touch"; } }

        protected override void OnExecute() {
            UI_Battle.SetTouchRespond(toActive);
            EndAction(true);
        }
    }
}
