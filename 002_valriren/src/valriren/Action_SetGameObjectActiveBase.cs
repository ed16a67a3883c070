/*
 * Base action that sets one GameObject active or inactive, then always ends with success, even
 * when no target is set. The target comes from the direct reference when one is present and
 * otherwise from a blackboard variable. Subclasses can fill targetGameObject themselves and reuse
 * OnExecute.
 */
using NodeCanvas;
using NodeCanvas.Variables;
using UnityEngine;

namespace valriren {
    [Category("")]
    [Name("")]
    public class Action_SetGameObjectActiveBase : ActionTask {

        [SerializeField]
        protected GameObject targetGameObject;

        [SerializeField]
        protected BBGameObject targetBBGameObject = new BBGameObject();

        public bool toActive = true;

        public Action_SetGameObjectActiveBase() { }

        protected override string info { get { return targetGameObject ? (!toActive ? "<color=#ff0000ff>Disable" : "<color=#00ff00ff>Enable") + "</color> GameObject: " + targetGameObject.name : (targetBBGameObject != null && targetBBGameObject.value ? (!toActive ? "<color=#ff0000ff>Disable" : "<color=#00ff00ff>Enable") + "</color> GameObject: " + targetBBGameObject.value.name : "<color=#ff0000ff>GameObject Not Set</color>"); } }

        protected override string OnInit() {
            return base.OnInit();
        }

        protected override void OnExecute() {
            // The direct reference wins. The blackboard value is used only when targetGameObject
            // is unset or destroyed, since Unity's bool check treats both as false.
            if (targetGameObject) {
                targetGameObject.SetActive(toActive);
            }
            else if (targetBBGameObject != null && targetBBGameObject.value) {
                targetBBGameObject.value.SetActive(toActive);
            }
            EndAction(true);
        }
    }
}
