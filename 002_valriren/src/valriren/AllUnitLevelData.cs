/*
 * Keeps one UnitLevelInfo per unit ID from UnitStaticData, so every listed unit has an entry from
 * construction on. LoadByServer resets the table and applies the server's unit rows, and
 * GetCurData polls each entry to finish timed upgrades and reports whether anything changed. The
 * remaining accessors treat level 0 as inactive and return 0 or null for unknown IDs.
 */
using System.Collections.Generic;

namespace valriren
{
	public class AllUnitLevelData
	{
		public Dictionary<UnitIDEnum, UnitLevelInfo> m_unitLevel;

		public AllUnitLevelData()
		{
			m_unitLevel = new Dictionary<UnitIDEnum, UnitLevelInfo>();
			List<UnitIDEnum> allUnits = UnitStaticData.GetAllUnits();
			for (int i = 0; i < allUnits.Count; ++i)
			{
				m_unitLevel.Add(allUnits[i], new UnitLevelInfo());
			}
		}

		public bool GetCurData()
		{
			bool needSave = false;
			foreach (UnitIDEnum id in m_unitLevel.Keys)
			{
				// Using |= rather than || keeps polling the remaining units after the first one
				// reports a change.
				needSave |= m_unitLevel[id].GetCurData(id);
			}
			return needSave;
		}

		public void LoadByServer(GameServer.Models.Player playerdata)
		{
			// Rebuilding from the static list resets units absent from the server data to level 0;
			// unknown server IDs are skipped below.
			m_unitLevel.Clear();
			List<UnitIDEnum> allUnits = UnitStaticData.GetAllUnits();
			for (int i = 0; i < allUnits.Count; ++i)
			{
				m_unitLevel.Add(allUnits[i], new UnitLevelInfo());
			}
			for (int i = 0; i < playerdata.units.Count; i++)
			{
				GameServer.Models.UnitInfo serverUnit = playerdata.units[i];
				if (m_unitLevel.ContainsKey((UnitIDEnum)serverUnit.id))
				{
					m_unitLevel[(UnitIDEnum)serverUnit.id].SetByServerData(serverUnit);
				}
			}

		}


		public void SetUnitLevelForGMTools(UnitIDEnum u, int level)
		{
			// The one-argument lookup supplies MaxLevel; if either this row or the unit's entry is
			// missing, nothing changes.
			UnitLevelData unitCfg = UnitLevelData.Get(u);
			if (m_unitLevel.ContainsKey(u) && unitCfg != null)
			{
				// Clamp keeps the level within 1..MaxLevel; with MaxLevel 10, a request of 0 gives
				// 1 and a request of 15 gives 10.
				m_unitLevel[u].m_level = UnityEngine.Mathf.Clamp(level, 1, unitCfg.MaxLevel);
			}
		}

		public void SetUnitActive(UnitIDEnum u, bool active)
		{
			if (active)
			{
				if (m_unitLevel.ContainsKey(u) && m_unitLevel[u].m_level <= 0)
				{
					m_unitLevel[u].m_level = 1;
				}
			}
			else
			{
				if (m_unitLevel.ContainsKey(u))
				{
					m_unitLevel[u].m_level = 0;
				}
			}
		}

		public bool GetUnitActive(UnitIDEnum u)
		{
			bool active = false;
			if (m_unitLevel.ContainsKey(u))
			{
				active = m_unitLevel[u].m_level > 0;
			}
			return active;
		}

		public UnitLevelInfo GetUnitLevelInfo(UnitIDEnum id)
		{
			if (m_unitLevel.ContainsKey(id))
			{
				return m_unitLevel[id];
			}
			return null;
		}

		/// <summary>
		/// An ID without an entry reads as 0, the same value that marks an inactive unit.
		/// </summary>
		public int GetUnitLevel(UnitIDEnum id)
		{
			UnitLevelInfo info = GetUnitLevelInfo(id);
			if (info != null)
			{
				return info.m_level;
			}
			return 0;
		}

	}
}
