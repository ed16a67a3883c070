/*
 * Builds its own friendly trigger at runtime: a child TrapTrigger parented to the owner at its
 * local origin, with a trigger sphere collider of m_radius. The inherited trigger logic then runs
 * the owner's Execute when a friend enters.
 */
using UnityEngine;
namespace valriren
{
	[System.Serializable]
	public class UnitExtraCondition_FriendInRange : UnitExtraCondition_ByTrigger
	{
		[SerializeField]
		protected Vector2 m_center;

		[SerializeField]
		protected float m_radius = 200f;

		public override void OnStart ()
		{
			// The base OnStart registers on any trigger assigned in the inspector, before
			// AddTrigger replaces m_trigger.
			base.OnStart();
			AddTrigger();
			// Registers on the trigger that AddTrigger just created.
			RegisterEvent();
		}

		public override void OnDestroy ()
		{
			UnregisterEvent();
			// The base OnDestroy calls UnregisterEvent again, which does nothing because m_trigger
			// is already null.
			base.OnDestroy ();
		}

		void AddTrigger()
		{
			// Without an owner there is nothing to parent to, so no trigger is made.
			if(m_owner == null)
				return;

			GameObject go = new GameObject();
			m_trigger = go.AddComponent<TrapTrigger>();
			if(m_trigger)
			{
				m_trigger.name = "FriendRangeTrigger";
				m_trigger.QuickTransform.parent = m_owner.QuickTransform;
				m_trigger.QuickTransform.localPosition = Vector3.zero;

				m_trigger.m_relation = CampRelationShip.Friend;
				m_trigger.m_autoDestroy = false;

				var c = m_trigger.GetComponent<SphereCollider>();
				if(c == null)
				{
					c = go.AddComponent<SphereCollider>();
				}
				if(c)
				{
					c.isTrigger = true;
					c.radius = this.m_radius;
					c.center = (Vector3)Vector2.zero + Vector3.zero;
				}
			}
		}
	}
}
