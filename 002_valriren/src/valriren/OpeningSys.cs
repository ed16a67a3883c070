/*
 * Plays the opening. Enter sets gameType to Opening and loads SiegeConfig.OpeningScene with an
 * empty load callback, and Exit sets gameType back to None.
 */
using UnityEngine;

namespace valriren
{
    public class OpeningSysPara : SubSysPara
    {
        public OpeningSysPara()
            : base(SubSysType.Opening)
        {
            ;
        }
    }
    
    public class OpeningSys : SubSys
    {
        private VisitHomeLandSysPara m_para;

        public OpeningSys(ISubSysMgr callBack)
            : base(SubSysType.Opening, callBack)
        { }

        public override void Enter(float time, SubSysPara para)
        {
            base.Enter(time, para);

            GameMgr.gameType = GameType.Opening;

            m_subSysMgr.GetLoadLevelMgr().LoadLevel(SiegeConfig.OpeningScene, true, OnLevelWasLoaded);
        }

        public override void GameUpdate(float time)
        {
            base.GameUpdate(time);
        }

        private void OnLevelWasLoaded()
        {

        }

        public override void Exit()
        {
            // Reset before base.Exit, so the next system starts from GameType.None.
            GameMgr.gameType = GameType.None;
            base.Exit();
        }
    }
}
