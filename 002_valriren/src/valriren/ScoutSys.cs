/*
 * Scouts in async PvP. ScoutSysPara reuses the async PvP battle para with gameType AsyncPVP_Scout,
 * and Enter loads its level. Exit destroys the AI managers and resets gameType to None.
 */
using UnityEngine;

namespace valriren{
    public class ScoutSysPara : ASyncPvPBattlePara {
        public ScoutSysPara(string levelName, PlayerBattleData pbd, AsyncPvpData apd)
            : base(levelName, pbd, apd)
        {
            // Overwrites the ASyncPVP set by the base constructor.
            gameType = GameType.AsyncPVP_Scout;
            foreach (var leader in playerData.leaders)
            {
                leader.GetCurSkillData();
            }
        }
    }

    public class ScoutSys : SubSys
    {
        ScoutSysPara m_para;

        public ScoutSys(ISubSysMgr callBack)
            : base(SubSysType.Scout, callBack)
        { }

        public override void Enter(float time, SubSysPara para)
        {
            base.Enter(time, para);
            //游戏类型
            GameMgr.gameType = GameType.AsyncPVP_Scout;

            m_para =  para as ScoutSysPara;
            if (m_para != null)
            {
                m_subSysMgr.GetLoadLevelMgr().LoadLevel(m_para.m_levelName, true, null);
            }
        }

        public override void GameUpdate(float time)
        {
            base.GameUpdate(time);
        }


        public override void Exit()
        {
            //添加销毁策略管理器
            AIAreaGroupMgr.DestroyInstance();
            AITeamMgr.DestroyInstance();
            GameMgr.gameType = GameType.None;
            base.Exit();
        }
    }
}
