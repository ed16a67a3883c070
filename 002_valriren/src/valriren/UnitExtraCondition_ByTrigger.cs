/*
 * Fires the owner's Execute the first time a SpaceTrigger reports a trigger from an object outside
 * the owner unit's hierarchy. It then unsubscribes and destroys the trigger's GameObject, so it
 * fires only once.
 */
using UnityEngine;
namespace valriren
{
	[System.Serializable]
	public class UnitExtraCondition_ByTrigger : UnitExtraCondition
	{
		[SerializeField]
		protected SpaceTrigger m_trigger;
		
		public override void OnStart ()
		{
			base.OnStart();
			RegisterEvent();
		}
		
		public override void OnDestroy ()
		{
			UnregisterEvent();
			base.OnDestroy ();
		}
		
		protected void RegisterEvent()
		{
			if(m_trigger)
			{
				m_trigger.OnTriggerBeganCallback += OnTriggerBegan;
			}
		}
		
		protected void UnregisterEvent()
		{
			if(m_trigger)
			{
				m_trigger.OnTriggerBeganCallback -= OnTriggerBegan;
				// The trigger object is destroyed together with the unsubscription, and the null
				// reference makes later calls do nothing.
				Object.Destroy(m_trigger.gameObject);
				m_trigger = null;
			}
		}
		
		void OnTriggerBegan(GridsTrigger other)
		{
			if(other == null || m_owner == null || m_owner.Unit == null)
				return;
			
			// Triggers raised by the unit's own child objects are ignored.
			if(other.transform.IsChildOf(m_owner.Unit.unitTransform))
				return;
			
			m_owner.Execute();
			UnregisterEvent();
		}
	}
}
