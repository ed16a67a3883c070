/*
 * Exposes zeppelin level data and a lazily created singleton manager that hands that data to a
 * level-up UI. The data object keeps the zeppelinData reference taken at construction and reads
 * its values live. DestroyInstance drops the manager, so the next GetInstance builds a new one
 * with a freshly read reference.
 */
using valriren.UI;
using UnityEngine;

namespace valriren
{
	public class ZeppelinLevelUpData
	{
		private ZeppelinData m_data;

		/// <summary>
		/// Captures GameMgr.Data.zeppelinData once. If that reference is later replaced, this
		/// object keeps the old one.
		/// </summary>
		public ZeppelinLevelUpData()
		{
			m_data = GameMgr.Data.zeppelinData;
		}

		public int CurLevel { get { return m_data.Level; } }
		public int MaxTeamCount { get { return m_data.MaxTeamCount; } }
		public int MaxPlayerSkillCount { get { return m_data.MaxPlayerSkillCount; } }
		public int InitEnergy { get { return m_data.InitEnergy; } }
	}

	public class ZeppelinLevelUpMgr
	{
		private ZeppelinLevelUpData m_data;
		private ZeppelinLevelUpCtrller m_ui;

		private static ZeppelinLevelUpMgr m_instance;

		private ZeppelinLevelUpMgr() 
		{
			m_data = new ZeppelinLevelUpData();
		}

		/// <summary>
		/// Creates the instance on first call and returns the same one until DestroyInstance runs.
		/// </summary>
		public static ZeppelinLevelUpMgr GetInstance()
		{
			if (m_instance == null)
			{
				m_instance = new ZeppelinLevelUpMgr();
			}

			return m_instance;
		}

		/// <summary>
		/// Passes the stored data to the UI straight away, so the UI must be ready to receive it
		/// when this is called.
		/// </summary>
		public void SetUI(ZeppelinLevelUpCtrller ui)
		{
			m_ui = ui;
			m_ui.SetData(m_data);
		}

		public void Update ()
		{
		}

		public static void DestroyInstance()
		{
			m_instance = null;
		}
	}
}
