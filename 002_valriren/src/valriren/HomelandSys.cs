/*
 * Runs the homeland mode. Enter marks the game as AsyncPVP_EditMode, pauses PvpEngine, loads
 * SiegeConfig.HomeLandScene, and rebuilds the military, leader level-up, tech and zeppelin
 * managers plus the AI team and area-group managers. GameUpdate ticks all six managers each frame.
 * Exit destroys them, saves GameMgr.Data and clears gameType. GameUpdate and Exit dereference the
 * fields Enter sets, so Enter must run first.
 */
using UnityEngine;
using valriren;

namespace valriren
{
    public class HomelandSysPara : SubSysPara
    {
        public HomelandSysPara()
            : base(SubSysType.Homeland)
        {
            ;
        }
    }
    public class HomelandSys : SubSys
    {
        private MilitaryAssignmentMgr m_militaryMgr;
        private TeamLeaderLevelUpMgr m_teamLeaderLevelMgr;
        private TechLevelUpMgr m_techLevelUpMgr;
        private ZeppelinLevelUpMgr m_zeppelinLevelUpMgr;
        private NotificationMgr	 m_notificationMgr;

        public HomelandSys(ISubSysMgr callBack)
            : base(SubSysType.Homeland, callBack)
        { ; }

        public override void Enter(float time, SubSysPara para)
        {
            base.Enter(time, para);
            GameMgr.gameType = GameType.AsyncPVP_EditMode;

            PvpEngine.State = PvpEngine.EngineState.PAUSE;            

            m_subSysMgr.GetLoadLevelMgr().LoadLevel(SiegeConfig.HomeLandScene, true);

            //各种管理器
            MilitaryAssignmentMgr.DestroyInstance(); 
            TeamLeaderLevelUpMgr.DestroyInstance();

            TechLevelUpMgr.DestroyInstance();
            ZeppelinLevelUpMgr.DestroyInstance();
            
            //mgr
            m_militaryMgr = MilitaryAssignmentMgr.GetInstance();
            m_teamLeaderLevelMgr = TeamLeaderLevelUpMgr.GetInstance();
            m_techLevelUpMgr = TechLevelUpMgr.GetInstance();
            m_zeppelinLevelUpMgr = ZeppelinLevelUpMgr.GetInstance();
            GameMgr.gameType = GameType.AsyncPVP_EditMode;
            // The AI managers are created here but not stored; GameUpdate fetches them through
            // GetInstance on each call.
            AIAreaGroupMgr.CreateInstance();
            AITeamMgr.CreateInstance();

            //通知系统
            m_notificationMgr = NotificationMgr.GetInstance();
        }
        public override void GameUpdate(float time)
        {
            base.GameUpdate(time);
            m_militaryMgr.Update();
            m_teamLeaderLevelMgr.Update();
            m_techLevelUpMgr.Update();
            m_zeppelinLevelUpMgr.Update();
            AITeamMgr.GetInstance().Update();
            AIAreaGroupMgr.GetInstance().Update();
        }

        public override void Exit()
        {
            // The held leader level-up manager gets its own Destroy call before its singleton is
            // dropped below.
            m_teamLeaderLevelMgr.Destroy();
            
            //销毁各种管理器
            AIAreaGroupMgr.DestroyInstance();
            AITeamMgr.DestroyInstance();
            MilitaryAssignmentMgr.DestroyInstance();
            TeamLeaderLevelUpMgr.DestroyInstance();
            TechLevelUpMgr.DestroyInstance();
            ZeppelinLevelUpMgr.DestroyInstance();

            // Current data is refreshed and then saved, after all managers are gone.
            GameMgr.Data.GetCurData();
            GlobalData.Save(GameMgr.Data);

            GameMgr.gameType = GameType.None;

            m_notificationMgr.Destroy();
            base.Exit();
        }
    }
}
