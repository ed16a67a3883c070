/*
 * A base for contested triggers, synced through PvpSyncBehaviour. It exposes callbacks for strive
 * results, grid enter and exit, and range display, plus a pause flag that Pause sets and Resume
 * clears.
 */
using UnityEngine;

namespace valriren {
	public class StriveTrigger : PvpSyncBehaviour {
		
		private GridsTrigger m_trigger;
		protected bool m_pause = false;
		protected string layerName = "Trigger";
		public System.Action<string, bool> OnStrivedCallback = delegate(string a, bool b){};

		public System.Action<GridsTrigger> OnTriggerEnterGTCallback = delegate(GridsTrigger a){};
		public System.Action<GridsTrigger> OnTriggerExitGTCallback = delegate(GridsTrigger a){};
		public System.Action<bool> OnShowRangeRenderCallback = delegate(bool a){};
		
		public virtual void InitCollider() {
			m_trigger = GetComponent<GridsTrigger>();
			if(m_trigger) {
				m_trigger.gameObject.layer = LayerMask.NameToLayer(layerName);
				// Hides the range display once the GridsTrigger's object is on the Trigger layer.
				// Without a GridsTrigger, neither step happens.
				OnShowRangeRenderCallback(false);
			}
		}


		public virtual void SetActive(bool toActive) {

		}
		
		public virtual bool ShouldPlayerCapture {
			get {
				return false;
			}
		}

		public virtual void Pause() {
			m_pause = true;
		}

		public virtual void Resume() {
			m_pause = false;
		}
	}
}
