using valriren.UI;

namespace valriren
{
    /// <summary>
    /// Replays a stored mini level recording: the map is built from the recorded config and the
    /// recorded commands drive the battle; nothing is saved at the end.
    /// </summary>
    public class MiniPveReplayBaseLevelController : BaseLevelController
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
            var para = GameMgr.CurSysPara as MiniPveReplayBattlePara;
            MiniLevelMgr.SetLevelData(para.miniLvRslCfg);
            PlayerManager.localPlayer.LoadPlayerConfig(para);
            ReplayManager.LoadGameRecord(para.gameRecord);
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
            UI_ReplaySummary.Show();
        }

        #endregion
    }
}
