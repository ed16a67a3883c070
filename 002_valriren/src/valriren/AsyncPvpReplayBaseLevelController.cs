/*
 * Replays a recorded asynchronous PvP battle through the same lifecycle hooks as a live battle. In
 * place of recording, it loads the stored game record once the parameters are applied. At game
 * over, it shows a replay summary.
 */
using valriren.UI;
using UnityEngine;

namespace valriren
{
    public class AsyncPvpReplayBaseLevelController : BaseLevelController
    {
        #region IBaseLevelLifeLoop

        protected override void Init_PreApplyData()
        {
            base.Init_PreApplyData();
            PvpDebug.EnablePvpDebug();
            CreateBattleGameObject();
            LevelSingleton<FOWSystem>.Instance.isActive = false;
        }

        protected override void Init_ApplyData()
        {
            base.Init_ApplyData();
            var pvpBattlePara = GameMgr.CurSysPara as ASyncPvPBattlePara;
            if (pvpBattlePara != null)
            {
                GameMgr.Data.battleDataContainer.apvpPara = pvpBattlePara;
                PlayerManager.localPlayer.LoadPlayerConfig(pvpBattlePara);
            }
            // LoadRecord runs after the battle parameters are stored and the player config is
            // loaded.
            LoadRecord();
        }

        protected override void Init_PostApplyData()
        {
            base.Init_PostApplyData();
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
            // Base game-over handling is not called, so no record is uploaded and no level is
            // saved; only the summary appears.
            UI_ReplaySummary.Show();
        }

        #endregion

        private void LoadRecord()
        {
            ASyncPvPReplayBattlePara para = GameMgr.CurSysPara as ASyncPvPReplayBattlePara;
            ReplayManager.LoadGameRecord(para.gameRecord);
            // The fog object at this scene path is also hidden when present; if it is missing,
            // this step is skipped.
            var fow = GameObject.Find("/LandLogic/Fog of War");
            if (fow != null)
            {
                fow.SetActive(false);
            }
        }
    }
}
