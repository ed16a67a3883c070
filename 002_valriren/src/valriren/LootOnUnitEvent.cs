/*
 * Drops LootComponet's loot when the sibling BaseUnit raises m_eventType, death by default.
 * OnDestroy runs the base handler first and then unsubscribes.
 */
using UnityEngine;

namespace valriren
{
	public class LootOnUnitEvent : LootComponet
	{
		BaseUnit m_unit;

		public UnitEvent m_eventType = UnitEvent.UnitDead;
		
		private void Start()
		{
			m_unit = GetComponent<BaseUnit>();
			
			// Without a BaseUnit nothing subscribes, so this component never drops loot.
			if ( m_unit )
			{
				m_unit.UnitEventCallback += OnUnitEventCallback;
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			if ( m_unit )
			{
				m_unit.UnitEventCallback -= OnUnitEventCallback;
			}
		}

		private void OnUnitEventCallback( UnitEventInfo info )
		{
			if ( info.unitEvent == m_eventType )
			{
				CreateLoot();
			}
		}
	}
}
