/*
 * Runs a battle session. Enter reads a BattleSysPara subtype, copies its gameType into GameMgr,
 * pauses PvpEngine and loads the battle scene. Exit writes results back, tears down the AI
 * managers, saves global data and resets gameType to None. The para classes below carry the level
 * name plus mode-specific data, and each constructor sets its own gameType; replay and scout
 * subclasses overwrite the value their base constructor set. Several constructors call
 * GetCurSkillData on every leader at construction time, so the player data must already be filled
 * when the para is built.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren{
    public class BattleSys : SubSys
    {
        /// <summary>
        /// Kept from Enter; Exit does not read it and branches on GameMgr.gameType, which Enter
        /// copied from this para.
        /// </summary>
        private BattleSysPara m_para;

        public BattleSys(ISubSysMgr callBack)
            : base(SubSysType.Battle, callBack)
        {
        }

        public override void Enter(float time, SubSysPara para)
        {
            base.Enter(time, para);
            // The spawn registry is cleared before the null check, so it is emptied even when no
            // para is given.
            SpawnUnitManager.Clear();
            // Explicit cast: a para that is not a BattleSysPara throws InvalidCastException here,
            // while null reaches the early return below and leaves gameType and the engine pause
            // untouched.
            m_para = (BattleSysPara)para;

            if (m_para == null) return;

            //游戏类型
            GameMgr.gameType = m_para.gameType;

            //开局时挂起物理引擎
            PvpEngine.Paused = true;

            // Every branch except SyncPVP and SandBox makes the same LoadLevel(name, true) call.
            // SyncPVP goes through LoadSyncPvpBattleLevel, and unlisted types such as
            // PVE_MiniLv_Replay fall to default.
            switch (m_para.gameType)
            {
                case GameType.PVE_MiniLv:
                case GameType.PVE_MiniLv_Scout:
                    m_subSysMgr.GetLoadLevelMgr().LoadLevel(m_para.m_levelName, true);
                    break;

                case GameType.PVE:
                case GameType.PVE_Scout:
                    m_subSysMgr.GetLoadLevelMgr().LoadLevel(m_para.m_levelName, true);
                    break;

                case GameType.ASyncPVP:
                case GameType.AsyncPVP_Scout:
                    m_subSysMgr.GetLoadLevelMgr().LoadLevel(m_para.m_levelName, true);
                    break;

                case GameType.AsyncPVP_Replay:
                    m_subSysMgr.GetLoadLevelMgr().LoadLevel(m_para.m_levelName, true);
                    break;

                case GameType.SyncPVP:
                    m_subSysMgr.GetLoadLevelMgr().LoadSyncPvpBattleLevel(m_para.m_levelName);
                    break;

                case GameType.SyncPVP_Replay:
                    m_subSysMgr.GetLoadLevelMgr().LoadLevel(m_para.m_levelName, true);
                    break;

                case GameType.SandBox:
                    // Sandbox reuses the open scene: when the sandbox scene is already loaded,
                    // nothing reloads and the existing scene state stays.
                    if (Application.loadedLevelName != m_para.m_levelName)
                    {
                        m_subSysMgr.GetLoadLevelMgr().LoadLevel(m_para.m_levelName, true);
                    }
                    break;

                default:
                    m_subSysMgr.GetLoadLevelMgr().LoadLevel(m_para.m_levelName, true);
                    break;
            }
        }

        public override void Exit()
        {
            // Must run before gameType is reset below, because SaveBattleResult switches on
            // GameMgr.gameType; after the reset it would match no case and save nothing.
            SaveBattleResult();

            //销毁AI策略管理器
            AIAreaGroupMgr.DestroyInstance();
            AITeamMgr.DestroyInstance();

            // Refreshes the aggregate data so GlobalData.Save writes the current values.
            GameMgr.Data.GetCurData();
            GlobalData.Save(GameMgr.Data);

            ReplayManager.IsRecording = false;

            PvpDebug.DisablePvpDebug();

            GameMgr.gameType = GameType.None;
            PoolUtil.ClearEvent();

            base.Exit();
        }

        /// <summary>
        /// Only ASyncPVP, PVE and PVE_MiniLv write anything; replays, scout modes and sync PvP
        /// leave data untouched. PVE also records the current Application.loadedLevelName as the
        /// playing level.
        /// </summary>
        private void SaveBattleResult()
        {
            switch (GameMgr.gameType)
            {
                case GameType.ASyncPVP:
                    ApplyTeamLeaderMemberLost();
                    break;

                case GameType.PVE:
                    ApplyTeamLeaderMemberLost();
                    LevelManager.Instance.ProgressInfo.SavePlayingLevel(Application.loadedLevelName, true);
                    break;

                case GameType.SyncPVP:
                    break;

                case GameType.SyncPVP_Replay:
                    break;

                case GameType.PVE_MiniLv:
                    ApplyTeamLeaderMemberLost();
                    break;
            }
        }

        /// <summary>
        /// 应用队长队员损失到游戏数据中。该函数在Exit中被调用。
        /// </summary>
        private void ApplyTeamLeaderMemberLost()
        {
            Player player = PlayerManager.localPlayer;
            // With no local player, neither the losses nor the leaderData refresh below are
            // applied.
            if (player == null) return;

            //更新Player中的队长、队员伤亡数据GlobalData.GameGlobalData中
            //备注：因为Player及其Leader的数量会一直保持不变，所以Apply对伤亡数据这类非保持不变的数据无效
            foreach (TeamLeader leader in player.teamLeaders)
            {
                // Leaders that are not the player's real leaders are skipped, so their losses
                // never reach game data.
                if (!leader.IsPlayerRealLeader()) continue;
                leader.ApplyMemberLost();
            }

            //更新表现层数据。因为游戏进行时，表现层的队长已经获得了队长受到伤害等设定。所以，这里也要应用到表现层
            GameMgr.Data.leaderData.GetCurData();
        }
    }

    /// <summary>
    /// Base for all battle paras. Subclass constructor bodies run after this one, so the gameType
    /// set by the most derived constructor is the one that stays.
    /// </summary>
    public abstract class BattleSysPara : SubSysPara {
        public string m_levelName;
        public GameType gameType;

        public BattleSysPara(string levelName)
            : base(SubSysType.Battle)
        {
            m_levelName = levelName;
        }
    }

    public class PveBattlePara : BattleSysPara
    {
        //游戏战斗双方数据
        public PlayerBattleData playerData;

        public PveBattlePara(string levelName, PlayerBattleData data)
            : base(levelName)
        {
            playerData = data;
            gameType = GameType.PVE;
        }
    }

    public class MiniPveBattlePara : BattleSysPara
    {
        /// <summary>
        /// Mini关卡设置
        /// </summary>
        public MiniLVResultConfig miniLvRslCfg;

        //游戏战斗双方数据
        public PlayerBattleData playerData;

        public MiniPveBattlePara(string levelName, MiniLVResultConfig lvdata, PlayerBattleData playerdata)
            : base(levelName)
        {
            playerData = playerdata;
            miniLvRslCfg = lvdata;
            gameType = GameType.PVE_MiniLv;
        }
    }

    public class MiniPveReplayBattlePara : MiniPveBattlePara
    {
        //回放数据
        public ReplayManager.GameRecord gameRecord;

        public MiniPveReplayBattlePara(string levelName, MiniLVResultConfig lvdata, PlayerBattleData playerdata, ReplayManager.GameRecord _record) : base(levelName, lvdata, playerdata)
        {
            gameRecord = _record;
            // Overwrites the PVE_MiniLv set by MiniPveBattlePara. This type has no case in
            // BattleSys.Enter, so it loads through default, and it has none in SaveBattleResult,
            // so it saves nothing.
            gameType = GameType.PVE_MiniLv_Replay;

            foreach (var leader in playerData.leaders)
            {
                leader.GetCurSkillData();
            }
        }
    }

    public class ASyncPvPBattlePara : BattleSysPara
    {
        //玩家的战斗数据
        public PlayerBattleData playerData;

        //防守方数据
        public AsyncPvpData pvpData;

        public ASyncPvPBattlePara(string levelName, PlayerBattleData data, AsyncPvpData map)
            : base(levelName)
        {
            playerData = data;
            pvpData = map;
            gameType = GameType.ASyncPVP;
        }

        /// <summary>
        /// Unit levels come from the player's data here and from the defending AsyncPvpData in
        /// GetDefenseUnitLevel.
        /// </summary>
        public int GetPlayerUnitLevel(UnitIDEnum id)
        {
            return playerData.GetLevel(id);
        }

        public int GetDefenseUnitLevel(UnitIDEnum id)
        {
            return pvpData.GetLevel(id);
        }
    }

    public class ASyncPvPReplayBattlePara : ASyncPvPBattlePara
    {
        //回放数据
        public ReplayManager.GameRecord gameRecord;

        public ASyncPvPReplayBattlePara(string levelName, PlayerBattleData data, AsyncPvpData map, ReplayManager.GameRecord _record) : base(levelName, data, map)
        {
            gameRecord = _record;
            // Replaces the ASyncPVP set by the base constructor, so SaveBattleResult does not
            // apply member losses for replays.
            gameType = GameType.AsyncPVP_Replay;
            foreach (var leader in playerData.leaders)
            {
                leader.GetCurSkillData();
            }
        }
    }

    public class SyncPvPBattlePara : BattleSysPara
    {
        //游戏战斗双方数据
        public Dictionary<int, PlayerBattleData> playersData;

        public SyncPvPBattlePara(string levelName, Dictionary<int, PlayerBattleData> data)
            : base(levelName)
        {
            playersData = data;
            gameType = GameType.SyncPVP;
            // Each participant's leaders refresh their skill data, across every entry of the
            // int-keyed dictionary; the replay subclass inherits this loop.
            foreach (var _data in data.Values)
            {
                foreach (var leader in _data.leaders)
                {
                    leader.GetCurSkillData();
                }
            }
        }
    }

    public class SyncPvPReplayBattlePara : SyncPvPBattlePara
    {
        //回放数据
        public ReplayManager.GameRecord gameRecord;

        public SyncPvPReplayBattlePara(string levelName, Dictionary<int, PlayerBattleData> data, ReplayManager.GameRecord record)
            : base(levelName, data)
        {
            gameRecord = record;
            // Overwrites SyncPVP, so Enter loads a replay with LoadLevel rather than
            // LoadSyncPvpBattleLevel.
            gameType = GameType.SyncPVP_Replay;
        }
    }

    public class SandBoxBattlePara : BattleSysPara
    {
        /// <summary>
        /// The level name is fixed to SiegeConfig.SandBoxScene, which Enter compares with the open
        /// scene to skip reloading.
        /// </summary>
        public SandBoxBattlePara()
            : base(SiegeConfig.SandBoxScene)
        {
            gameType = GameType.SandBox;
        }
    }
}
