namespace valriren
{
    /// <summary>
    /// Scouting a PvE or mini level before the battle (PVE_Scout and PVE_MiniLv_Scout): the scout
    /// screen picks the commanders into ScoutData, and the scene never ends by itself.
    /// </summary>
    public class MiniPveBaseLevelScoutController : BaseLevelController
    {
        #region IBaseLevelLifeLoop

        protected override void Init_PreApplyData()
        {
            base.Init_PreApplyData();
            CreateBattleGameObject();
        }

        protected override void Init_ApplyData()
        {
            base.Init_ApplyData();
            LevelSingleton<ScoutData>.CreateInstance();
            // ScoutMiniPveSysPara has already handed the mini level config to MiniLevelMgr.
            var para = GameMgr.CurSysPara as ScoutMiniPveSysPara;
            if (para != null)
            {
                ScoutData scoutData = LevelSingleton<ScoutData>.Instance;
                scoutData.battleData = para.m_playerData;
                scoutData.LevelId = para.m_levelId;
                scoutData.MiniLVRusultConfig = para.m_miniLvRslCfg;
                scoutData.PveLevel = para.m_pveLevel;
            }
        }

        public override void OnStart()
        {
            base.OnStart();
            UtilGO.Load("UI/Scout/UIScout");
        }

        /// <summary>
        /// Left empty: scouting is left through the scout screen, never by a win or loss.
        /// </summary>
        protected override void CheckGameOver()
        {
        }

        #endregion
    }
}
