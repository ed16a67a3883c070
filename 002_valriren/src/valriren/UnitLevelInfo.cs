/*
 * Tracks one unit's level and upgrade state, set from server data. GetCurData finishes a running
 * upgrade once server time exceeds its start plus UpTime, then sends a notice and adds experience;
 * FinishLevelUp raises the level immediately, with no time check or side effects.
 */
using UnityEngine;

namespace valriren
{ 
	public class UnitLevelInfo
	{
		public int m_level;
		public UnitLevelUpState m_state;
		public float m_startLevelUpTime = -1;

		public UnitLevelInfo()
		{
		}

		public void SetByServerData(GameServer.Models.UnitInfo serverUnit)
		{
			m_level = serverUnit.level;
			m_state = (UnitLevelUpState)serverUnit.state;
			m_startLevelUpTime = ServerTimeMgr.GetServerTime(serverUnit.upgradeStartedAt);
		}

		public bool GetCurData(UnitIDEnum u)
		{
			bool needSave = false;
			UnitLevelData curData = UnitLevelData.Get(u, m_level);
			// For example, with a start of 200 and an UpTime of 30, the first poll after server
			// time 230 completes the upgrade; units at MaxLevel stay unchanged.
			if (m_state == UnitLevelUpState.LevelUp && curData != null && m_level < curData.MaxLevel
				&& ServerTimeMgr.GetServerTime() > m_startLevelUpTime + curData.UpTime)
			{//升级成功
				m_state = UnitLevelUpState.None;
				// Clamping to at least 1 turns a level-0 unit into level 1.
				m_level = Mathf.Clamp(m_level + 1, 1, curData.MaxLevel);
				m_startLevelUpTime = -1;
				needSave = true;

				//notify server
				GameServer.NoticeUpgradeUnitRequest req = new GameServer.NoticeUpgradeUnitRequest();
				req.id = (int)u;
				req.time = UtilTime.Now;
				SendNoticeUpgradeUnitRequest(req);

				// The experience comes from the row for the level before the increment, because
				// curData was fetched first.
				GameMgr.Data.userAsset.AddExp(curData.Exp);
			}
			return needSave;
		}


		public void FinishLevelUp(UnitIDEnum u)
		{
			UnitLevelData curData = UnitLevelData.Get(u, m_level);
			if (m_state == UnitLevelUpState.LevelUp && curData != null && m_level < curData.MaxLevel)
			{//升级成功
				m_state = UnitLevelUpState.None;
				m_level = Mathf.Clamp(m_level + 1, 1, curData.MaxLevel);
				m_startLevelUpTime = -1;
			}
		}

		private void SendNoticeUpgradeUnitRequest(GameServer.NoticeUpgradeUnitRequest req)
		{
			ZenneRex.GameServerSDK.GameServerAPI.Client.Game<GameServer.NoticeUpgradeUnitResponse>(
				req,
				null,
				null
			);
		}
	}
}
