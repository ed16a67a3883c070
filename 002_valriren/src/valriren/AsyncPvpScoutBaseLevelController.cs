namespace valriren
{
    /// <summary>
    /// Scouting an opponent's base before an async PvP attack: the base is shown without fog, the
    /// scout screen picks the commanders into ScoutData, and the scene never ends by itself.
    /// </summary>
    public class AsyncPvpScoutBaseLevelController : BaseLevelController
    {
        #region IBaseLevelLifeLoop

        protected override void Init_PreApplyData()
        {
            base.Init_PreApplyData();
            CreateBattleGameObject();
            LevelSingleton<FOWSystem>.Instance.isActive = false;
        }

        protected override void Init_ApplyData()
        {
            base.Init_ApplyData();
            LevelSingleton<ScoutData>.CreateInstance();
            var para = GameMgr.CurSysPara as ASyncPvPBattlePara;
            if (para != null)
            {
                GameMgr.Data.battleDataContainer.apvpPara = para;
                LevelSingleton<ScoutData>.Instance.battleData = para.playerData;
                LevelSingleton<ScoutData>.Instance.LevelId = para.pvpData.opponentLandId;
                LevelSingleton<ScoutData>.Instance.playerInfo = para.pvpData.playerInfo;
                LevelSingleton<ScoutData>.Instance.rewards = para.pvpData.rewards;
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
