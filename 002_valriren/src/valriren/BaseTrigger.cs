/*
 * An abstract trigger base that routes PvpBehaviour's awake and update steps and Unity's Start to
 * overridable hooks. It also holds the shared switch and fire-once state.
 */
using UnityEngine;

namespace valriren {
	public abstract class BaseTrigger : PvpBehaviour {

		public bool triggerOnce = false;
		public bool triggerEnabled = true;
		protected GameObject mTriggerObject;
		protected bool triggered = false;
		
		protected BaseTrigger() {
			
		}
		
		public bool isTriggered {
			get {
				// False unless a subclass overrides CheckTrigger.
				return CheckTrigger();
			}
		}
		
		public GameObject triggerObject {
			get {
				return mTriggerObject;
			}
		}
		
		protected override void RealAwake() {
			OnAwake();
		}
		
		void Start() {
			OnStart();
		}
		
		protected override void RealUpdate() {
			base.RealUpdate();
			OnUpdate();
		}
		
		protected virtual void OnAwake() {}
		protected virtual void OnStart() {}
		protected virtual void OnUpdate() {}
		
		protected bool triggerAvailable {
			get {
				// False when switched off, or when a fire-once trigger has already fired. Reset
				// clears triggered, so such a trigger can fire again.
				return triggerEnabled && !(triggerOnce && triggered);
			}
		}
		
		public virtual void On() {
			triggerEnabled = true;
		}
		
		public virtual void Off() {
			triggerEnabled = false;
		}
		
		public virtual void Reset() {
			triggered = false;
		}
		
		public virtual bool CheckTrigger() {
			return false;
		}
		
		
	}
}
