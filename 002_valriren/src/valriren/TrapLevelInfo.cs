/*
 * Tracks one trap's level and upgrade state, filled from server data by SetByServerData.
 * GetCurData, polled by the owning collection, completes a timed upgrade once server time passes
 * its start plus the config's UpTime, then notifies the server and grants experience.
 * FinishLevelUp completes it at once, without the time check, notice or experience.
 */
using UnityEngine;

namespace valriren
{
	public class TrapLevelInfo
	{
		public int m_level;
		public TrapLevelUpState m_state;
		public float m_startLevelUpTime = -1;
		public TrapLevelInfo()
		{
		}
		public bool GetCurData(UnitIDEnum u)
		{
			bool needSave = false;
			BuildingTrapLevelData curData = BuildingTrapLevelData.Get(u, m_level);
			// For example, a start time of 100 and an UpTime of 60 complete the upgrade on the
			// first poll after server time exceeds 160; at MaxLevel nothing happens.
			if (m_state == TrapLevelUpState.LevelUp && curData != null && m_level < curData.MaxLevel
				&& ServerTimeMgr.GetServerTime() > m_startLevelUpTime + curData.UpTime)
			{//升级成功
				m_state = TrapLevelUpState.None;
				// The lower bound of 1 means a level-0 entry becomes level 1.
				m_level = Mathf.Clamp(m_level + 1, 1, curData.MaxLevel);
				m_startLevelUpTime = -1;
				needSave = true;

				//notify server
				GameServer.NoticeUpgradeTrapRequest req = new GameServer.NoticeUpgradeTrapRequest();
				req.id = (int)u;
				req.time = UtilTime.Now;
				SendNoticeUpgradeTrapRequest(req);

				//加等级经验
				GameMgr.Data.userAsset.AddExp(curData.Exp);
			}
			return needSave;
		}
		public void SetByServerData(GameServer.Models.TrapInfo serverUnit)
		{
			m_level = serverUnit.level;
			m_state = (TrapLevelUpState)serverUnit.state;
			m_startLevelUpTime = ServerTimeMgr.GetServerTime(serverUnit.upgradeStartedAt);
		}

		public void FinishLevelUp(UnitIDEnum u)
		{
			BuildingTrapLevelData curData = BuildingTrapLevelData.Get(u, m_level);
			if (m_state == TrapLevelUpState.LevelUp && curData != null && m_level < curData.MaxLevel)
			{//升级成功
				m_state = TrapLevelUpState.None;
				m_level = Mathf.Clamp(m_level + 1, 1, curData.MaxLevel);
				m_startLevelUpTime = -1;
			}
		}

		private void SendNoticeUpgradeTrapRequest(GameServer.NoticeUpgradeTrapRequest req)
		{
			// Both callbacks are null, so the response is not handled here.
			ZenneRex.GameServerSDK.GameServerAPI.Client.Game<GameServer.NoticeUpgradeTrapResponse>(
				req,
				null,
				null
			);
		}

	}
}
