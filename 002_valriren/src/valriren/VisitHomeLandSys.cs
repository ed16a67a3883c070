/*
 * Shows a homeland level. Enter sets gameType to VisitHomeland, loads the para's level and creates
 * the AI team and area-group managers, which GameUpdate ticks. Exit destroys those managers along
 * with the PlayerSetting level singleton and resets gameType.
 */
using UnityEngine;
using valriren;
namespace valriren{
    public class VisitHomeLandSysPara : SubSysPara{
        public string m_levelName;
        public AsyncPvpData m_pvpData;

        public VisitHomeLandSysPara(string levelName, AsyncPvpData pvpData):base(SubSysType.VisitHomeland){
            m_levelName = levelName;
            m_pvpData = pvpData;
        }

    }

    public class VisitHomeLandSys : SubSys{
        VisitHomeLandSysPara m_para;
        public VisitHomeLandSys(ISubSysMgr callBack)
            : base(SubSysType.VisitHomeland, callBack)
        { }

        public override void Enter(float time, SubSysPara para){
            base.Enter(time, para);
            GameMgr.gameType = GameType.VisitHomeland;         
            m_para = para as VisitHomeLandSysPara;
            //加载关卡地图
            if (m_para != null){
                m_subSysMgr.GetLoadLevelMgr().LoadLevel(m_para.m_levelName, true, null);
            }

            //敌军阵形管理
            AIAreaGroupMgr.CreateInstance();
            AITeamMgr.CreateInstance();
        }

        public override void GameUpdate(float time){
            base.GameUpdate(time);
            AITeamMgr.GetInstance().Update();
            AIAreaGroupMgr.GetInstance().Update();
        }

        public override void Exit(){
            AIAreaGroupMgr.DestroyInstance();
            AITeamMgr.DestroyInstance();
            LevelSingleton<PlayerSetting>.DestroyInstance();

            GameMgr.gameType = GameType.None;
            base.Exit();
        }
    }
}
