using System.Collections.Generic;

namespace valriren
{
    /// <summary>
    /// Live sync PvP battle over TNet: each network player takes one side of the map in the order
    /// of the network ids, the battle is recorded, and the end uploads the record and shows the
    /// sync summary.
    /// </summary>
    public class SyncPvpBaseLevelController : BaseLevelController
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
            var para = GameMgr.CurSysPara as SyncPvPBattlePara;
            if (para != null)
            {
                List<int> netIds = ApplyPlayersData(para.playersData);
                InitRecord(para, netIds);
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
            GameMgr.UploadRecord(GameMgr.isWin, PlayerManager.localPlayer.ResourceLootStat);
            LevelManager.Instance.LevelCompleteSPVP(GameMgr.isWin);
        }

        #endregion

        /// <summary>
        /// The lowest network id plays the side tagged Player0, the next Player1, and so on; every
        /// side gets its player's battle data, then the local player is picked again by network id.
        /// Returns the network ids in side order.
        /// </summary>
        public static List<int> ApplyPlayersData(Dictionary<int, PlayerBattleData> playersData)
        {
            List<int> netIds = new List<int>(playersData.Keys);
            netIds.Sort();
            for (int i = 0; i < netIds.Count; i++)
            {
                Player p = PlayerManager.GetPlayer((PlayerTag)((int)PlayerTag.Player0 + i));
                if (p == null)
                {
                    continue;
                }
                p.netId = netIds[i];
                p.LoadPlayerConfig(playersData[netIds[i]]);
            }
            LevelSingleton<PlayerManager>.Instance.InitLocalPlayer();
            return netIds;
        }

        /// <summary>
        /// The record keeps the network ids and battle data in side order, so a replay gives each
        /// side the same data again.
        /// </summary>
        private void InitRecord(SyncPvPBattlePara para, List<int> netIds)
        {
            ReplayManager.IsRecording = true;
            string[] playerIds = new string[netIds.Count];
            string[] playerDatas = new string[netIds.Count];
            for (int i = 0; i < netIds.Count; i++)
            {
                playerIds[i] = netIds[i].ToString();
                playerDatas[i] = ZenneRex.EasyJson.EasyJson.ToJson(para.playersData[netIds[i]]);
            }
            ReplayManager.InitSyncPvpRecord(para.m_levelName, GameMgr.GameVersion, playerIds, playerDatas);
        }
    }
}
