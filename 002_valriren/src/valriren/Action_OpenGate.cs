/*
 * Calls Open on an assigned gate with the toOpen flag and then ends. With no gate set, it only
 * ends.
 */
using NodeCanvas;
using UnityEngine;

namespace valriren {
    [Category("#Siege.Level/Game")]
    [Name("OpenGate")]
    public class Action_OpenGate : ActionTask {

        public LevelElement_Gate gate;

        /// <summary>
        /// Passed straight to Open; false asks the gate to close.
        /// </summary>
        public bool toOpen = true;

        public Action_OpenGate() { }

        protected override string info { get { return "Open Gate [" + (!gate ? "not set" : gate.name) + "]"; } }
        protected override string OnInit() {
            return base.OnInit();
        }

        protected override void OnExecute() {
            if (gate) {
                gate.Open(toOpen);
            }
            EndAction();
        }

    }
}
