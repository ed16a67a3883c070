/*
 * Reports whether an assigned BaseTrigger has fired. On success it copies the trigger's
 * triggerObject into a blackboard GameObject variable, so later tasks can use the object that set
 * it off.
 */
using NodeCanvas;
using UnityEngine;
using valriren;
using NodeCanvas.Variables;

namespace NodeCanvas.Conditions
{
    [Name("Check a Custom Trigger")]
    [Category("#Siege.Condition")]
    public class CheckCustomTrigger : ConditionTask
    {

        public BaseTrigger trigger;

        public NodeCanvas.Variables.BBGameObject triggerObjectSaveAs = new NodeCanvas.Variables.BBGameObject();

        override protected string info {
            get {
                if (trigger != null) {
                    return "Check " + trigger.name;
                }
                return "Trigger == null";
            }
        }

        override protected bool OnCheck () {
            if (trigger == null) {
                return false;
            }
            bool value = trigger.isTriggered;
            // The blackboard is written only on a true result, so a false check leaves the last
            // saved object in place.
            if (value && triggerObjectSaveAs != null) {
                triggerObjectSaveAs.value = trigger.triggerObject;
            }
            return value;
        }
    }
}
