/*
 * Fires LootFlexibleComponent's drop when the sibling BaseUnit raises m_eventType (death by
 * default), with that unit as loot host. Start subscribes and OnDestroy unsubscribes.
 */
namespace valriren
{
	public class LootFlexibleOnUnitEvent : LootFlexibleComponent
	{
		BaseUnit m_unit;

		public UnitEvent m_eventType = UnitEvent.UnitDead;
		
		private void Start()
		{
			m_unit = GetComponent<BaseUnit>();
			
			if (m_unit)
			{
				m_unit.UnitEventCallback += OnUnitEventCallback;
			}
		}

		private void OnDestroy()
		{
			if (m_unit)
			{
				m_unit.UnitEventCallback -= OnUnitEventCallback;
			}
		}

		private void OnUnitEventCallback(UnitEventInfo info)
		{
			if (info.unitEvent == m_eventType)
			{
				CreateLoot(m_unit);
			}
		}
	}
}
