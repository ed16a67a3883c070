/*
 * Builds once, in the static constructor, a sorted list of open non-trap unit IDs from UnitData,
 * for listing and membership tests.
 */
using System.Collections.Generic;

namespace valriren
{
	public static class UnitStaticData
	{
		private static List<UnitIDEnum> m_allUnits;

		static UnitStaticData()
		{
			m_allUnits = new List<UnitIDEnum>();
			foreach (UnitData data in UnitData.GetAll(false).Values)
			{
				if (!m_allUnits.Contains(data.ID) && (data.ID != UnitIDEnum.Initial)
					&& (data.Trap == 0) && (data.Race == 0) && (data.IsOpen == 1))
				{
					m_allUnits.Add(data.ID);
				}
			}
			m_allUnits.Sort();
		}

		public static List<UnitIDEnum> GetAllUnits()
		{
			// Returns the shared list itself, so changes made by a caller are seen by all users.
			return m_allUnits;
		}

		public static bool IsUnit(UnitIDEnum id)
		{
			return m_allUnits.Contains(id);
		}
	}
}
