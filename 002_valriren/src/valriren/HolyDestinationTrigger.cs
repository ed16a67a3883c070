/*
 * A SpaceTrigger whose Init turns stay messages off. Its enter and exit handlers are empty, and
 * destroying it raises the destroy callback.
 */
using UnityEngine;

namespace valriren {
	[RequireComponent(typeof(SphereCollider))]
	public class HolyDestinationTrigger : SpaceTrigger {
		
		void Start() {
			Init();
			if(mCacheGT) {
				mCacheGT.SendStayMessage = false;
			}
		}

		void OnDestroy() {
			DestroyTrigger();
		}

		void OnTriggerEnterGT(GridsTrigger other) {
		}
		
		void OnTriggerExitGT(GridsTrigger other) {

		}
	}
}
