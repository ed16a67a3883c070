/*
 * Reports success as soon as it runs. Its info line is a fixed red "unit Not Set" message.
 */
using NodeCanvas.BehaviourTrees;
using NodeCanvas;
using NodeCanvas.Variables;
using UnityEngine;

namespace valriren {
    [Category("#Siege.Level/UI")]
    [Name("Enable(Disable) Unit OnTouch")]
    public class Action_SetUnitTouchActive : ActionTask {
        public bool toActive = true;

        public Action_SetUnitTouchActive() { }

        protected override string info { get { return "<color=#ff0000ff>unit Not Set</color>"; } }

        protected override void OnExecute() {
            EndAction(true);
        }
    }
}
