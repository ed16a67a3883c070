/*
 * A base for grid-based area triggers. It exposes began, cancel, end, destroy and disable
 * callbacks, which subclasses raise through protected helpers. It filters entering objects by the
 * camp relation between the trigger's player and the unit's owner. Subclasses call Init from
 * Start. Init sets the GridsTrigger up as a detector that sends enter, exit and stay messages,
 * finds the owning player from the object's tag or a parent unit's tag, and moves the object to
 * the Trigger layer.
 */
using UnityEngine;
 
using System;

namespace valriren {
	[RequireComponent(typeof(GridsTrigger))]
	public class SpaceTrigger : MonoBehaviour {

		/// <summary>
		/// Each callback starts as an empty delegate, so it can be invoked without a null check
		/// even after all subscribers remove themselves.
		/// </summary>
		public Action<GridsTrigger> OnTriggerBeganCallback = delegate(GridsTrigger a){};
		public Action<GridsTrigger> OnTriggerCancelCallback = delegate(GridsTrigger a){};
		public Action<GridsTrigger> OnTriggerEndCallback = delegate(GridsTrigger a){};
		public Action<SpaceTrigger> OnTriggerDestroyCallback = delegate(SpaceTrigger a){};
		public Action<SpaceTrigger> OnTriggerDisableCallback = delegate(SpaceTrigger a){};


		public bool m_autoDestroy = false;
		public CampRelationShip m_relation;

		private Player mPlayer;
		public BaseUnit m_certainUnit;
		protected string layerName = "Trigger";
		protected GridsTrigger mCacheGT;
		private Transform mCacheTrans;

		private void OnDisable() {
			// Raised whenever Unity disables this component, before any subclass reacts.
			OnTriggerDisableCallback(this);
		}

		protected void DestroyTrigger() {
			OnTriggerDestroyCallback(this);
		}

		protected void StartTrigger(GridsTrigger other) {
			OnTriggerBeganCallback(other);
		}

		protected void CancelTrigger(GridsTrigger other) {
			OnTriggerCancelCallback(other);
		}

		protected void StopTrigger(GridsTrigger other) {
			OnTriggerEndCallback(other);
		}

		protected bool IsInvalidTrigger(GridsTrigger other) {
			if(other == null) {
				return true;
			}
			BaseUnit u = other.GetComponent<BaseUnit>();
			if(u == null) {
				return true;
			}
			if(CheckCampOfUnit(u)) {
				return false;
			}
			return true;
		}
		protected bool CheckCampOfUnit(BaseUnit u) {
			// If Init found no player, mPlayer stays null and every unit is rejected, even under
			// Any.
			if(u == null || u.playerOwner == null || mPlayer == null) {
				return false;
			}
			if((m_relation == CampRelationShip.Enemy && mPlayer.IsEnemy(u.playerOwner))	//e
				||(m_relation == CampRelationShip.Friend && mPlayer.IsFriend(u.playerOwner))	//f
				||(m_relation == CampRelationShip.Self && mPlayer == u.playerOwner)		//s
				||(m_relation == CampRelationShip.Any)	//e|f|s
				||(m_relation == CampRelationShip.SceneUnit && u == m_certainUnit)) {
				return true;
			}
			return false;
		}
		protected virtual void Init() {
			mCacheGT = GetComponent<GridsTrigger>();
			if(mCacheGT) {
				mCacheGT.IsDetector = true;
				mCacheGT.IsDetected = false;
				mCacheGT.SendEnterMessage = true;
				mCacheGT.SendExitMessage = true;
				mCacheGT.SendStayMessage = true;
				mCacheGT.OnlyCheckContained = false;
			}
			
			// The object's own tag is tried first; a parent BaseUnit's Tag is the fallback.
			mPlayer = PlayerManager.GetPlayer(tag);
			if(mPlayer == null) {
				BaseUnit bu = GetComponentInParent<BaseUnit>();
				if(bu) {
					mPlayer = PlayerManager.GetPlayer(bu.Tag);
				}
			}
			

			gameObject.layer = LayerMask.NameToLayer(layerName);
		}
		public Transform QuickTransform {
			get {
				if(mCacheTrans == null) {
					mCacheTrans = transform;
				}
				return mCacheTrans;
			}
		}
		
		
	}
}
