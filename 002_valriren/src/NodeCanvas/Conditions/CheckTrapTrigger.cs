/*
 * A NodeCanvas condition that latches on a SpaceTrigger's began event. OnInit subscribes four
 * handlers. The first began event stores the entering object's game object in a blackboard
 * variable and sets the flag OnCheck returns. The end and disable handlers do nothing, so the flag
 * stays true after the object leaves. Destroy only unsubscribes and drops the trigger, leaving the
 * flag and saved object as they were.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using NodeCanvas.Variables;
using valriren;

namespace NodeCanvas.Conditions {
	[Name("Check Disposible Trigger")]
	[Category("#Siege.Trigger")]
	public class CheckTrapTrigger : ConditionTask {
		
		public SpaceTrigger trigger;
		public BBGameObject triggerObjectSaveAs = new BBGameObject();
		
		bool m_actived = false;
		
		protected override string OnInit() {
			Init();
			return base.OnInit();
		}

		protected override string info {
			get {
				return "<color=#008080ff><b>Disposible Trigger</b></color>[<color=#ffa500ff><i>" + (trigger != null  ? trigger.name + "</i></color>]": "trigger not set</i></color>]");
			}
		}
		
		protected void OnDisable() {
			if(trigger) {
				trigger.OnTriggerDestroyCallback -= OnTriggerDestroy;
				trigger.OnTriggerBeganCallback -= OnTriggerBegan;
				trigger.OnTriggerEndCallback -= OnTriggerEnd;
			}
			// Clearing the reference makes a later Terminate skip its unsubscribe block.
			trigger = null;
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
			trigger = null;
		}
		
		void OnTriggerBegan(GridsTrigger other) {
			triggerObjectSaveAs.value = other.gameObject;
			m_actived = true;
		}
		
		/// <summary>
		/// Empty: leaving the trigger does not clear m_actived, so the condition stays true.
		/// </summary>
		void OnTriggerEnd(GridsTrigger other) {
		}
		
		/// <summary>
		/// Unsubscribes but keeps m_actived and the saved object unchanged.
		/// </summary>
		void OnTriggerDestroy(SpaceTrigger t) {
			Terminate();
		}
		
		void OnTriggerDisable(SpaceTrigger t) {
		}
	}
}
