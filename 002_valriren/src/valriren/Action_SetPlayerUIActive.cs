/*
 * Passes a show or hide flag and a player UI kind to the static UI_Battle.SetPlayerUI, then ends
 * successfully. The info names only show or hide, not the kind.
 */
using NodeCanvas;
using UnityEngine;

namespace valriren {

    [Category("#Siege.Level/UI")]
    [Name("Show(Hide) Player UI")]
    public class Action_SetPlayerUIActive : ActionTask {

        public PlayerUIEnum uiType;

        public bool toActive = true;

        public Action_SetPlayerUIActive() { }

        protected override string info { get { return (!toActive ? "<color=#ff0000ff>Hide" : "<color=#00ff00ff>Show") + "</color> Player UI"; } }

        protected override void OnExecute() {
            UI_Battle.SetPlayerUI(toActive, uiType);
            EndAction(true);
        }
    }
}
