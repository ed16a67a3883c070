/*
 * Keeps one TrapLevelInfo per trap ID listed by TrapStaticData, created up front so every listed
 * trap has an entry. LoadByServer rebuilds that table and applies the server's trap rows,
 * GetCurData polls the entries for finished upgrades, and the remaining accessors treat level 0 as
 * inactive.
 */
using System.Collections.Generic;

namespace valriren
{
	public class AllTrapLevelData
	{
		public Dictionary<UnitIDEnum, TrapLevelInfo> m_trapLevel;

		public AllTrapLevelData()
		{
			m_trapLevel = new Dictionary<UnitIDEnum, TrapLevelInfo>();
			List<UnitIDEnum> allTraps = TrapStaticData.GetAllTraps();
			for (int i = 0; i < allTraps.Count; ++i)
			{
				m_trapLevel.Add(allTraps[i], new TrapLevelInfo());
			}
		}

		public void LoadByServer(GameServer.Models.Player playerdata)
		{
			// Clearing and re-adding resets traps missing from the server data to level 0; server
			// rows whose IDs are not in the static trap list are ignored.
			m_trapLevel.Clear();
			List<UnitIDEnum> allTraps = TrapStaticData.GetAllTraps();
			for (int i = 0; i < allTraps.Count; ++i)
			{
				m_trapLevel.Add(allTraps[i], new TrapLevelInfo());
			}

			if (playerdata.traps != null)
			{
				for (int i = 0; i < playerdata.traps.Count; i++)
				{
					GameServer.Models.TrapInfo serverUnit = playerdata.traps[i];
					if (m_trapLevel.ContainsKey((UnitIDEnum)serverUnit.id))
					{
						m_trapLevel[(UnitIDEnum)serverUnit.id].SetByServerData(serverUnit);
					}
				}
			}
		}

		public bool GetCurData()
		{
			bool needSave = false;
			foreach (UnitIDEnum id in m_trapLevel.Keys)
			{
				// The compound |= still calls GetCurData on each entry after one returns true, so
				// every finished upgrade is applied in the same pass.
				needSave |= m_trapLevel[id].GetCurData(id);
			}

			return needSave;
		}

		public void SetTrapActive(UnitIDEnum u, bool active)
		{
			if (active)
			{
				// Activating only raises a level of 0 or less to 1, so a trap that already has a
				// level keeps it.
				if (m_trapLevel.ContainsKey(u) && m_trapLevel[u].m_level <= 0)
				{
					m_trapLevel[u].m_level = 1;
				}
			}
			else
			{
				if (m_trapLevel.ContainsKey(u))
				{
					m_trapLevel[u].m_level = 0;
				}

			}
		}

		public bool GetTrapActive(UnitIDEnum u)
		{
			bool active = false;
			if (m_trapLevel.ContainsKey(u))
			{
				active = m_trapLevel[u].m_level > 0;
			}
			return active;
		}

		public int GetTrapLevel(UnitIDEnum u)
		{
			int level = 0;
			if (m_trapLevel.ContainsKey(u))
			{
				level = m_trapLevel[u].m_level;
			}
			return level;
		}

	}
}
