/*
 * A NodeCanvas condition that is true while a SpaceTrigger's began event has fired and no end,
 * disable or destroy event has come since. OnInit subscribes four handlers to the trigger's
 * callbacks. Began stores the entering object's game object in a blackboard variable and sets the
 * flag that OnCheck returns; the other three events clear both. Destroy also unsubscribes and
 * drops the trigger, as OnDisable does.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using NodeCanvas.Variables;
using valriren;

namespace NodeCanvas.Conditions {
	[Name("Check Repeat Trigger")]
	[Category("#Siege.Trigger")]
	public class CheckOrganTrigger : ConditionTask {
		
		public SpaceTrigger trigger;
		public BBGameObject triggerObjectSaveAs = new BBGameObject();

		bool m_actived = false;
		
		protected override string OnInit() {
			Init();
			return base.OnInit();
		}

		protected override string info{
			get
			{
				return "<color=#008080ff><b>Repeat Trigger</b></color>[<color=#ffa500ff><i>" + (trigger != null  ? trigger.name + "</i></color>]": "trigger not set</i></color>]");
			}
		}
		
		protected void OnDisable() {
			Terminate();
		}

		protected override bool OnCheck() {
			return m_actived;
		}

		void Init() {
			if(trigger) {
				trigger.OnTriggerDisableCallback += OnTriggerDisable;
				trigger.OnTriggerDestroyCallback += OnTriggerDestroy;
				trigger.OnTriggerBeganCallback += OnTriggerBegan;
				trigger.OnTriggerEndCallback += OnTriggerEnd;
			}
		}

		void Terminate() {
			if(trigger) {
				trigger.OnTriggerDisableCallback -= OnTriggerDisable;
				trigger.OnTriggerDestroyCallback -= OnTriggerDestroy;
				trigger.OnTriggerBeganCallback -= OnTriggerBegan;
				trigger.OnTriggerEndCallback -= OnTriggerEnd;
			}
			// Because the reference is cleared, a second Terminate, such as OnDisable after a
			// destroy, skips the unsubscribe block.
			trigger = null;
		}

		void OnTriggerBegan(GridsTrigger other) {
			triggerObjectSaveAs.value = other.gameObject;
			m_actived = true;
		}

		void OnTriggerEnd(GridsTrigger other) {
			// End, disable and destroy all null the saved object, so the variable is empty
			// whenever one of them has just cleared the flag.
			triggerObjectSaveAs.value = null;
			m_actived = false;
		}

		void OnTriggerDestroy(SpaceTrigger t) {
			triggerObjectSaveAs.value = null;
			m_actived = false;
			Terminate();
		}

		void OnTriggerDisable(SpaceTrigger t) {
			triggerObjectSaveAs.value = null;
			m_actived = false;
		}
	}
}
