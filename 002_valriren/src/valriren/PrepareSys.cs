/*
 * Opens the sync PvP lobby. Enter loads the level named in PrepareSysPara, or
 * SiegeConfig.SyncPvpMenuScene when that name is null or empty. Once the level is loaded, the
 * callback switches UI_SyncPVPMaster to its rooms panel.
 */
using UnityEngine;

namespace valriren{
    public class PrepareSysPara : SubSysPara
    {
        public string m_levelName;
        
        public PrepareSysPara(string levelName = null)
            : base(SubSysType.Prepare)
        {
            m_levelName = levelName;
        }
    }

    public class PrepareSys : SubSys
    {
        private PrepareSysPara m_para;

        public PrepareSys(ISubSysMgr callBack)
            : base(SubSysType.Prepare, callBack)
        { }

        public override void Enter(float time, SubSysPara para)
        {
            base.Enter(time, para);

            // A null para, or one that is not a PrepareSysPara, loads nothing, so the rooms panel
            // is never switched to.
            if (para != null && para is PrepareSysPara)
            {
                m_para = (PrepareSysPara)para;
                if (string.IsNullOrEmpty(m_para.m_levelName))
                {
                    m_subSysMgr.GetLoadLevelMgr().LoadLevel(SiegeConfig.SyncPvpMenuScene, true, OnLevelWasLoaded);
                }
                else
                {
                    m_subSysMgr.GetLoadLevelMgr().LoadLevel(m_para.m_levelName, true, OnLevelWasLoaded);
                }
                
            }
        }

        private void OnLevelWasLoaded()
        {
            LevelSingleton<UI_SyncPVPMaster>.Instance.SwitchUI(LevelSingleton<UI_SyncPVPMaster>.Instance.m_UI_SyncPVPRooms);
        }
    }
}
