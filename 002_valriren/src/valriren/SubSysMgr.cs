/*
 * Runs one subsystem at a time. The constructor adds a LoadLevelMgr component to the given
 * GameObject, registers one subsystem per type, each holding this manager as its ISubSysMgr, and
 * enters a starting subsystem chosen from the loaded scene's name. Unity callbacks are forwarded
 * only to the current subsystem. Subsystems switch through SwitchSubSys, where a SubSysPara's
 * target type picks the next subsystem, which enters with the time from the last GameUpdate.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{

	public class SubSysPara
	{
		public readonly SubSysType m_targetSubSysType;
		public SubSysPara(SubSysType target)
		{
			m_targetSubSysType = target;
		}
	}

	public class SubSysMgr : ISubSysMgr
	{
		SubSys m_curSubSys;
		Dictionary<SubSysType, SubSys> m_subSysList;
		float m_time;
		private LoadLevelMgr m_levelMgr;

		public SubSysMgr(GameObject go)
		{
			m_levelMgr = go.AddComponent<LoadLevelMgr>();
			m_subSysList = new Dictionary<SubSysType, SubSys>();
			// ChangeSubSys can switch only to the types registered here.
			m_subSysList.Add(SubSysType.Update, new UpdateSys(this));
			m_subSysList.Add(SubSysType.Login, new LoginSys(this));
			m_subSysList.Add(SubSysType.Earth, new EarthSys(this));
			m_subSysList.Add(SubSysType.Homeland, new HomelandSys(this));
			m_subSysList.Add(SubSysType.Prepare, new PrepareSys(this));
			m_subSysList.Add(SubSysType.Battle, new BattleSys(this));
			m_subSysList.Add(SubSysType.Scout, new ScoutSys(this));
			m_subSysList.Add(SubSysType.ScoutMiniPve, new ScoutMiniPveSys(this));
			m_subSysList.Add(SubSysType.VisitHomeland, new VisitHomeLandSys(this));
			m_subSysList.Add(SubSysType.Opening, new OpeningSys(this));

			InitSubSys();
		}

		LoadLevelMgr ISubSysMgr.GetLoadLevelMgr()
		{
			return m_levelMgr;
		}

		void ISubSysMgr.SwitchSubSys(SubSysPara sysPara)
		{
			ChangeSubSys(sysPara);
		}

		public SubSysType SubSysType
		{
			get
			{
				SubSysType type = SubSysType.None;
				if (m_curSubSys != null)
				{
					type = m_curSubSys.m_subSysType;
				}

				return type;
			}
		}

		public SubSysPara CurSysPara
		{
			get
			{
				SubSysPara para = null;
				if (m_curSubSys != null)
				{
					para = m_curSubSys.CurSysPara;
				}
				return para;
			}
		}

		public void InitSubSys()
		{
			// Branches are checked in order against the lower-cased scene name, so a name
			// containing both "pvp" and "pve" starts a PvP battle, and any unmatched scene falls
			// back to a PvE battle.
			string levelname = Application.loadedLevelName;
			if (levelname == SiegeConfig.StartScene)
			{
				// Every branch sets m_curSubSys, which lets the forwarding methods below use it
				// without a null check.
				m_curSubSys = m_subSysList[SubSysType.Login];
				m_curSubSys.Enter(Time.time, new LoginSysPara());
			}
			else if (levelname == SiegeConfig.SyncPvpMenuScene)
			{
				m_curSubSys = m_subSysList[SubSysType.Prepare];
				m_curSubSys.Enter(Time.time, new PrepareSysPara(null));
			}
			else if (levelname.ToLower().Contains("pvp"))
			{
				m_curSubSys = m_subSysList[SubSysType.Battle];
				m_curSubSys.Enter(Time.time, new ASyncPvPBattlePara(null, null,null));
			}
			else if (levelname.ToLower().Contains("pve"))
			{
				m_curSubSys = m_subSysList[SubSysType.Battle];
				m_curSubSys.Enter(Time.time, new PveBattlePara(null, null));
			}
			else if (levelname.ToLower().Contains("sandbox"))
			{
				m_curSubSys = m_subSysList[SubSysType.Battle];
				m_curSubSys.Enter(Time.time, new SandBoxBattlePara());
			}
			else
			{
				m_curSubSys = m_subSysList[SubSysType.Battle];
				m_curSubSys.Enter(Time.time, new PveBattlePara(null, null));
			}
		}

		public void GameUpdate(float time)
		{
			// m_time becomes the enter time that ChangeSubSys passes on; before the first update
			// it is 0.
			m_time = time;
			m_curSubSys.GameUpdate(time);
		}

		public void FixedUpdate()
		{
			m_curSubSys.FixedUpdate();
		}

		public void ChangeSubSys(SubSysPara sysPara)
		{
			// A null para or an unregistered target only logs an error and keeps the current
			// subsystem; otherwise the old subsystem exits before the new one enters.
			if (sysPara != null && m_subSysList.ContainsKey(sysPara.m_targetSubSysType))
			{
				m_curSubSys.Exit();
				m_curSubSys = m_subSysList[sysPara.m_targetSubSysType];
				m_curSubSys.Enter(m_time, sysPara);
			}
			else
			{
				UniLog.LogError("ChangeSubSys para invalid!");
			}
		}

		public void OnGUI()
		{
			m_curSubSys.OnGUI();
		}

		public void OnDestroy()
		{
			m_curSubSys.OnDestroy();
		}

		public void OnApplicationPause(bool isFocus)
		{
			m_curSubSys.OnApplicationPause(isFocus);
		}

		public void OnApplicationQuit()
		{
			m_curSubSys.OnApplicationQuit();
		}

	}
}
