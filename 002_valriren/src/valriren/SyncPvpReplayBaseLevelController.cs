using valriren.UI;

namespace valriren
{
    /// <summary>
    /// Replays a stored sync PvP recording: the sides get the recorded battle data in the same
    /// order as in the live battle, the recorded commands drive it, and nothing is uploaded at the
    /// end.
    /// </summary>
    public class SyncPvpReplayBaseLevelController : BaseLevelController
    {
        #region IBaseLevelLifeLoop

        protected override void Init_PreApplyData()
        {
            base.Init_PreApplyData();
            PvpDebug.EnablePvpDebug();
            CreateBattleGameObject();
        }

        protected override void Init_ApplyData()
        {
            base.Init_ApplyData();
            var para = GameMgr.CurSysPara as SyncPvPReplayBattlePara;
            SyncPvpBaseLevelController.ApplyPlayersData(para.playersData);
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
