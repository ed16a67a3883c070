/*
 * Finds every active object tagged with the guide tag and hides each descendant whose name
 * contains "tip". It then hides the guide object itself and reports success within the same call.
 */
using NodeCanvas;
using UnityEngine;

namespace valriren {

    [Category("#Siege.Level/Guide")]
    [Name("Hide All Guides")]
    public class Action_HideAllGuides : ActionTask {

        public Action_HideAllGuides() { }

        protected override string info { get { return "Hide All Guides"; } }

        protected override void OnExecute() {
            // FindGameObjectsWithTag returns only active objects, so guides that are already
            // hidden are skipped.
            GameObject[] guides = GameObject.FindGameObjectsWithTag(SiegeConfig.tagOfGuide);
            foreach (var g in guides) {
                if (g == null) { continue; }
                //所有tip
                Transform[] tips = g.GetComponentsInChildren<Transform>();
                foreach (var tip in tips) {
                    if (tip.gameObject == null) { continue; }
                    if (tip.gameObject.name == null) { continue; }
                    // The test is a case-sensitive substring match, so "tip_arrow" matches and
                    // "Tip" does not.
                    if (tip.gameObject.name.Contains("tip")) {
                        tip.gameObject.SetActive(false);
                    }
                }
                g.SetActive(false);
            }
            EndAction(true);
        }
    }
}
