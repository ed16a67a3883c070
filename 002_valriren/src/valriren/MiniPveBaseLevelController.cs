namespace valriren
{
    /// <summary>
    /// Generated mini level: the map is built from the level config by the scene's MiniLevelMgr,
    /// the battle is recorded, and the end saves the small level and shows the summary.
    /// </summary>
    public class MiniPveBaseLevelController : BaseLevelController
    {
        #region IBaseLevelLifeLoop

        protected override void Init_PreApplyData()
        {
            base.Init_PreApplyData();
            PvpDebug.EnablePvpDebug();
            CreateBattleGameObject();
            LevelSingleton<MissionController>.CreateInstance();
        }

        protected override void Init_ApplyData()
        {
            base.Init_ApplyData();
            var para = GameMgr.CurSysPara as MiniPveBattlePara;
            if (para != null)
            {
                // MiniLevelMgr builds the map in its Start from this config.
                MiniLevelMgr.SetLevelData(para.miniLvRslCfg);
                PlayerManager.localPlayer.LoadPlayerConfig(para);
                InitRecord(para);
            }
        }

        public override void OnLevelLoaded()
        {
            base.OnLevelLoaded();
            InitTeamPutIn();
        }

        public override void OnStart()
        {
            base.OnStart();
            LoadBattleUI();
        }

        protected override void OnGameOver()
        {
            base.OnGameOver();
            bool win = GameMgr.isWin;
            GameMgr.UploadRecord(win, PlayerManager.localPlayer.ResourceLootStat);
            LevelManager.Instance.MiniLevelSave(win, () =>
            {
                LevelManager.Instance.LevelCompleteMiniPVE(win);
            });
        }

        #endregion

        /// <summary>
        /// Slot order matches ReplayManager.PlayRecord: the player's battle data first, then the
        /// mini level config.
        /// </summary>
        private void InitRecord(MiniPveBattlePara para)
        {
            ReplayManager.IsRecording = true;
            var p1Json = ZenneRex.EasyJson.EasyJson.ToJson(para.playerData);
            var p2Json = ZenneRex.EasyJson.EasyJson.ToJson(para.miniLvRslCfg);
            ReplayManager.InitMiniPveRecord(para.m_levelName, GameMgr.GameVersion, new string[] { PlayerManager.localPlayer.id.ToString(), PlayerTag.PlayerAI.ToString() }, new string[] { p1Json, p2Json });
        }
    }
}
