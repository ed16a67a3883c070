/*
 * The menu-facing show/hide action. It takes all of its behaviour from the base class and adds a
 * serialized targetType that defaults to Custom.
 */
using NodeCanvas;
using NodeCanvas.Variables;
using UnityEngine;

namespace valriren {

    [Category("#Siege.Level/GameObject")]
    [Name("Show(Hide) GameObject")]
    public class Action_SetGameObjectActive : Action_SetGameObjectActiveBase {

        /// <summary> 隐藏控制类型 </summary>
        [SerializeField]
        protected ActionTargetType targetType = ActionTargetType.Custom;

        public Action_SetGameObjectActive() { }

        /// <summary>
        /// Same precedence as the base: the direct reference first, then a non-null blackboard
        /// value, and otherwise a red not-set message.
        /// </summary>
        protected override string info { get { return targetGameObject ? (!toActive ? "<color=#ff0000ff>Disable" : "<color=#00ff00ff>Enable") + "</color> GameObject: " + targetGameObject.name : (targetBBGameObject != null && targetBBGameObject.value ? (!toActive ? "<color=#ff0000ff>Disable" : "<color=#00ff00ff>Enable") + "</color> GameObject: " + targetBBGameObject.value.name : "<color=#ff0000ff>GameObject Not Set</color>"); } }
    }
}
