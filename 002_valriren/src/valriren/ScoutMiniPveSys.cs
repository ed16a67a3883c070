/*
 * Scouts a PVE level. The para constructors gather the level name, id and player battle data,
 * refresh each leader's skill data and set GameMgr.gameType as soon as the para is built, before
 * any system switch. ScoutMiniPveSys.Enter only loads the named level.
 */
using UnityEngine;

namespace valriren{
    public class ScoutMiniPveSysPara : SubSysPara
    {
        public string m_levelName;
        public PlayerBattleData m_playerData;
        public MiniLVResultConfig m_miniLvRslCfg;
        public int m_levelId;
        public int m_pveLevel;

        /// <summary>
        /// Mini-level variant: sets PVE_MiniLv_Scout, copies lvdata.Lv into m_pveLevel and
        /// registers lvdata with MiniLevelMgr, so lvdata must not be null.
        /// </summary>
        public ScoutMiniPveSysPara(string levelName, MiniLVResultConfig lvdata, PlayerBattleData pbd, int levelId)
            : base(SubSysType.ScoutMiniPve)
        {
            GameMgr.gameType = GameType.PVE_MiniLv_Scout;
            m_levelName = levelName;
            m_miniLvRslCfg = lvdata;
            m_playerData = pbd;
            m_levelId = levelId;
            m_pveLevel = lvdata.Lv;
            MiniLevelMgr.SetLevelData(lvdata);
            foreach (var leader in m_playerData.leaders)
            {
                leader.GetCurSkillData();
            }
        }

        /// <summary>
        /// Regular PVE variant: sets PVE_Scout and takes the player's battle data from
        /// GameMgr.Data, while m_miniLvRslCfg stays null and m_pveLevel stays 0.
        /// </summary>
        public ScoutMiniPveSysPara(string levelName, int levelId) : base(SubSysType.ScoutMiniPve)
        {
            GameMgr.gameType = GameType.PVE_Scout;
            m_levelName = levelName;
            m_levelId = levelId;
            m_playerData = GameMgr.Data.playerBattleData;
            foreach (var leader in m_playerData.leaders)
            {
                leader.GetCurSkillData();
            }
        }

    }

    public class ScoutMiniPveSys : SubSys
    {
        ScoutMiniPveSysPara m_para;
        public ScoutMiniPveSys(ISubSysMgr callBack)
            : base(SubSysType.Scout, callBack)
        { }

        public override void Enter(float time, SubSysPara para)
        {
            base.Enter(time, para);

            // A para of any other type leaves m_para null and loads nothing.
            m_para =  para as ScoutMiniPveSysPara;
            if (m_para != null)
            {
                m_subSysMgr.GetLoadLevelMgr().LoadLevel(m_para.m_levelName, true);
            }
        }

        public override void GameUpdate(float time)
        {
            base.GameUpdate(time);
        }

    }
}
