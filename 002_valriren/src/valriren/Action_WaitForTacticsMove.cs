/*
 * Reuses the touch-waiting action unchanged under its own category and menu name.
 */
using UnityEngine;
using NodeCanvas;

namespace valriren {
    [Category("#Siege.Level/UI")]
    [Name("Wait For Tactics Move")]
    public class Action_WaitForTacticsMove : Action_WaitForTouch {

        public Action_WaitForTacticsMove() { }


    }
}
