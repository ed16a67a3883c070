/*
 * Enters the earth view: Enter pauses PvpEngine through its State and loads
 * SiegeConfig.EarthScene. The load callback then creates the level-scoped NodeCanvas MonoManager
 * and AsyncPVPManager singletons.
 */
using UnityEngine;

namespace valriren
{
    public class EarthSysPara : SubSysPara
    {
        public EarthSysPara()
            : base(SubSysType.Earth)
        {
            ;
        }
    }
    
    public class EarthSys : SubSys
    {
        public EarthSys(ISubSysMgr callBack)
            : base(SubSysType.Earth, callBack)
        { }

        public override void Enter(float time, SubSysPara para)
        {
            base.Enter(time, para);
            
            PvpEngine.State = PvpEngine.EngineState.PAUSE;

            m_subSysMgr.GetLoadLevelMgr().LoadLevel(SiegeConfig.EarthScene, true, OnLevelWasLoaded);
        }

        public override void GameUpdate(float time)
        {
            base.GameUpdate(time);
        }

        /// <summary>
        /// Runs only as the LoadLevel callback handed over in Enter, never directly.
        /// </summary>
        private void OnLevelWasLoaded()
        {
            LevelSingleton<NodeCanvas.MonoManager>.CreateInstance();
            LevelSingleton<AsyncPVPManager>.CreateInstance();
        }
    }
}
