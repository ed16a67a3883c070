/*
 * Sets up an asynchronous PvP battle level by overriding the base level lifecycle hooks. Before
 * data is applied, it turns on PvP debugging, creates the battle object and switches off fog of
 * war. When data is applied, it stores the battle parameters and starts recording a replay. After
 * loading, it places the teams, and on start it loads the battle UI. At game over, it uploads the
 * record and then saves the result for the opponent's land.
 */
using UnityEngine;
using UnityEngine.UI;

namespace valriren
{
    public class AsyncPvpBaseLevelController : BaseLevelController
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
            LevelSingleton<VictoryPointManager>.CreateInstance();
            // Loading the player config and storing the parameters both happen only when the
            // current parameters are async PvP ones.
            var pvpBattlePara = GameMgr.CurSysPara as ASyncPvPBattlePara;
            if (pvpBattlePara != null)
            {
                PlayerManager.localPlayer.LoadPlayerConfig(pvpBattlePara);
                GameMgr.Data.battleDataContainer.apvpPara = pvpBattlePara;
            }
            // Recording starts after the parameters are stored, and InitRecord reads them from
            // CurSysPara again.
            InitRecord();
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

        private static System.Action tb;

        protected override void OnGameOver()
        {
            base.OnGameOver();
            //收集战斗信息，去锁定资源
            GameMgr.UploadRecord(GameMgr.gameState == GameState.GameWin, PlayerManager.localPlayer.ResourceLootStat);
            ASyncPvPBattlePara apvpPara = GameMgr.CurSysPara as ASyncPvPBattlePara;
            if (apvpPara != null && apvpPara.pvpData != null )
            {
                // LevelCompleteAPVP runs only from the callback passed to LevelSave, so level
                // completion follows the save of the opponent land's result.
                LevelManager.Instance.LevelSave(apvpPara.pvpData.opponentLandId, GameMgr.isWin, () => {
                        LevelManager.Instance.LevelCompleteAPVP(GameMgr.isWin);
                });
            }
        }

        #endregion

        #region 录像相关

        /// <summary>
        /// 初始化录像
        /// </summary>
        private void InitRecord()
        {
            ReplayManager.IsRecording = true;
            var para = GameMgr.CurSysPara as ASyncPvPBattlePara;
            var levelName = para.m_levelName;
            var p1JsonQuad = ZenneRex.EasyJson.EasyJson.ToJson(para.playerData);
            var p2JsonQuad = ZenneRex.EasyJson.EasyJson.ToJson(para.pvpData);
            // The two arrays line up by index: slot 0 is the local player's id with its player
            // data as JSON, and slot 1 is the AI tag with the opponent's PvP data.
            ReplayManager.InitAsyncPvpRecord(levelName, GameMgr.GameVersion, new string[] { PlayerManager.localPlayer.id.ToString(), PlayerTag.PlayerAI.ToString() }, new string[] { p1JsonQuad, p2JsonQuad });
        }

        #endregion
    }
}
