/*
 * Listens to the owner unit's events. On every UnitOutSight event it checks whether any enemy is
 * still in sight; once none is, it runs the owner's Execute and unsubscribes.
 */
using UnityEngine;
namespace valriren
{
	[System.Serializable]
	public class UnitExtraCondition_NoEnemyNearby : UnitExtraCondition
	{
		public override void OnStart()
		{
			base.OnStart();
			RegisterEvent();
		}
		
		public override void OnDestroy ()
		{
			UnregisterEvent();
			base.OnDestroy ();
		}

		void RegisterEvent()
		{
			// This relies on Unit already being set, which the behaviour's Start ensures by
			// finding components before the condition starts.
			if(m_owner == null || m_owner.Unit == null)
				return;
			m_owner.Unit.UnitEventCallback += OnUnitEvent;
		}

		void UnregisterEvent()
		{
			if(m_owner == null || m_owner.Unit == null)
				return;
			m_owner.Unit.UnitEventCallback -= OnUnitEvent;
		}

		void OnUnitEvent(UnitEventInfo info)
		{
			if(info.unitEvent == UnitEvent.UnitOutSight)
			{
				OnUnitExitRangeCallback();
			}
		}

		void OnUnitExitRangeCallback()
		{
			UniLog.Log("---------------------------- UnitExtraCondition_NoEnemyNearby.OnUnitExitRangeCallback");
			if(m_owner == null || m_owner.Unit == null)
				return;
			// Leaving sight alone is not enough; the condition fires only when no enemy is left in
			// sight.
			if(!m_owner.Unit.hasEnemyUnitInSight)
			{
				m_owner.Execute();
				UnregisterEvent();
			}
		}
	}
}
