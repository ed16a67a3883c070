/*
 * Builds once, in the static constructor, a sorted list of open trap unit IDs from UnitData, and
 * exposes it for listing and membership tests.
 */
using System.Collections.Generic;

namespace valriren
{
	public static class TrapStaticData
	{
		private static List<UnitIDEnum> m_allTraps;

		static TrapStaticData()
		{
			m_allTraps = new List<UnitIDEnum>();
			foreach (UnitData data in UnitData.GetAll(false).Values)
			{
				if (!m_allTraps.Contains(data.ID) && (data.ID != UnitIDEnum.Initial)
					&& (data.Trap == 1) && (data.Race == 0) && (data.IsOpen == 1))
				{
					m_allTraps.Add(data.ID);
				}
			}
			m_allTraps.Sort();
		}

		public static List<UnitIDEnum> GetAllTraps()
		{
			// Returns the shared list itself, so a caller that modifies it changes it for every
			// other user.
			return m_allTraps;
		}

		public static bool IsTrap(UnitIDEnum id)
		{
			return m_allTraps.Contains(id);
		}
	}
}
