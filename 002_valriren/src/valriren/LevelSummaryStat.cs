/*
 * Collects one level's statistics and turns them into capped score components. Start and End must
 * be called as a pair. Start hooks BaseUnitStat.RecordEvent into BaseUnit events, creates the
 * AsyncPVPTimeStat object for the timed game types, and snapshots the player's assets. End clears
 * everything, destroys that object and unhooks the handler. The attack clock is static:
 * onTeamStart records the start time once, and attackTimeLen and attackTimeLeft are derived from
 * GameMgr.levelTime. AsyncPVPTimeStat reads these values each frame.
 */
using UnityEngine;
using System.Collections.Generic;
using valriren.GameServer.Models;

namespace valriren
{
    public class LevelSummaryStat
    {
        public BaseUnitStat BaseUnit { get; private set; }

        public Dictionary<SkillIDEnum, int> PlayerSkillUse { get; private set; }
        /// <summary>
        /// Counts each use per skill ID and adds its energy cost to the running total used by
        /// GetPlayerSkillScore.
        /// </summary>
        public void SampleSkillData(SkillIDEnum id, int skillLevel, int energyCost, int time = -1)
        {
            if (!PlayerSkillUse.ContainsKey(id))
            {
                PlayerSkillUse[id] = 1;
            }
            else PlayerSkillUse[id]++;
            m_SkillCount++;
            m_TotalSkillCost += 1 * energyCost;
        }

        /// <summary>
        /// Twice the total energy spent, capped at 1000. For example, a cost of 300 scores 600, and
        /// any cost from 500 up scores 1000.
        /// </summary>
        public int GetPlayerSkillScore()
        {
            if (m_TotalSkillCost >= 500)
                return 1000;
            return m_TotalSkillCost *2 ;
        }
        public int PlayerSkillUsedCount { get { return m_SkillCount; } }
        public int GameTime { get; set; }
        /// <summary>
        /// A negative value means the attack has not started. Clear sets it to -1, and onTeamStart
        /// sets it to the level time.
        /// </summary>
        public static float attackStartTime { get; set; }

        /// <summary>
        /// Static, so the most recently constructed instance sets it from
        /// SiegeConfig.AsyncPvpBattleTimeLimit.
        /// </summary>
        public static float levelLimitTime { get; set;}

        public static float attackTimeLen
        {
            get
            {
                // For example, a start at 20 with a level time of 95 gives 75. Before the start,
                // the value is 0.
                return attackStartTime >= 0.0f ? (GameMgr.levelTime - attackStartTime) :0.0f;
            }
        }
        public static float attackTimeLeft
        {
            get{
                // Becomes negative once the limit is passed, because nothing here clamps it.
                return levelLimitTime - attackTimeLen;
            }
        }
        public EconomyStat Economy { get; private set; }
        public int MP { get; set; }
        public int Chip { get; set; }

        /// <summary>
        /// These fields hold a copy of the player's assets, taken in Start when GameMgr.Data has
        /// user assets. Clear sets them to 0.
        /// </summary>
        public int m_exp = 0;//经验
        public int m_diamond = 0;//钻石
        public int m_titanium = 0;//钛
        public int m_iron = 0;//铁
        public int m_uranium = 0;//鈾
        public int m_crystal = 0;//矿石

        private Rewards m_rewards;

        private int m_TotalSkillCost;
        private int m_SkillCount;

        public bool isAttackStarted = false;

        protected GameObject TimeStat = null;

        public LevelSummaryStat()
        {
            BaseUnit = new BaseUnitStat();
            PlayerSkillUse = new Dictionary<SkillIDEnum, int>();
            // Starts at int.MaxValue, and Clear restores that value.
            GameTime = int.MaxValue;
            Economy = new EconomyStat();
            MP = 0;
            levelLimitTime = SiegeConfig.AsyncPvpBattleTimeLimit;
        }

        public void Start()
        {
            // From here on, every BaseUnit event also updates BaseUnit's tallies, until End
            // unregisters the handler.
            valriren.BaseUnit.RegisterEventHander(BaseUnit.RecordEvent);
            if (GameMgr.gameType == GameType.PVE_MiniLv
                 ||
                 GameMgr.gameType == GameType.ASyncPVP
                 ||
                 GameMgr.gameType == GameType.AsyncPVP_Replay)
                if (TimeStat == null)
                {
                    TimeStat = new GameObject("AsyncPVPTimeStat");
                    TimeStat.AddComponent<AsyncPVPTimeStat>();
                }
            if (GameMgr.Data != null && GameMgr.Data.userAsset != null)
            {
                m_exp = GameMgr.Data.userAsset.Exp;
                m_diamond = GameMgr.Data.userAsset.diamond;
                m_titanium = GameMgr.Data.userAsset.titanium;
                m_iron = GameMgr.Data.userAsset.iron;
                m_uranium = GameMgr.Data.userAsset.uranium;
                m_crystal = GameMgr.Data.userAsset.crystal;
            }
        }

        public void End()
        {
            // Clear runs first, so attackStartTime is -1 and isAttackStarted is false before the
            // timer object is destroyed.
            Clear();
            GameObject.Destroy(TimeStat);
            TimeStat = null;
            valriren.BaseUnit.UnregisterEventHander(BaseUnit.RecordEvent);
        }
        public void onTeamStart(TeamLeader tl)
        {
            // Only the first team start sets the attack start time. Later team starts are ignored
            // until Clear resets the flag.
            if (!isAttackStarted)
            {
                attackStartTime = GameMgr.levelTime;
                isAttackStarted = true;
            }
        }
        /// <summary>
        /// 计算杀敌数量
        /// </summary>
        /// <returns></returns>
        public int GetTotalKilled()
        {
            int killCount = 0;
            foreach (int value in BaseUnit.KillEnemy.Values)
            {
                killCount += value;
            }

            return killCount;
        }

        /// <summary>
        /// Twice the kill score, capped at 2000. For example, a kill score of 700 gives 1400.
        /// </summary>
        public int GetTotalKilledScore()
        {
            if (BaseUnit.KillEnemyScore >= 1000)
                return 2000;
            return BaseUnit.KillEnemyScore *2;
        }
        public int GetTimeScore()
        {
            // A base of 300, plus 2 points for each second under 600 of attack time. For example,
            // 250 seconds gives 300 + 700 = 1000, and 600 seconds or more gives 300.
            // Convert.ToInt32 rounds to the nearest integer.
            return 300 + Mathf.Max(0,(600 - System.Convert.ToInt32(attackTimeLen))*2);
        }
       /// <summary>
       /// 统计存活兵种个数
       /// </summary>
       /// <returns></returns>
        public Dictionary<UnitIDEnum, int> GetSurvival()
        {
            Dictionary<UnitIDEnum, int> dic = new Dictionary<UnitIDEnum, int>();

            Player player = PlayerManager.localPlayer;

            if (player.teamLeaders != null)
            {
                for (int i = 0; i < player.teamLeaders.Count; i++)
                {
                    List<TeamMemberInfo> list = player.teamLeaders[i].members;

                    if (list != null)
                    {
                        for (int j = 0; j < list.Count; j++)
                        {
                            TeamMemberInfo temp = list[j];
                            UnitIDEnum id = temp.unitID;
                            if (dic.ContainsKey(id))
                            {
                                dic[id] = dic[id] + temp.currentNumber;
                            }
                            else
                            {
                                dic.Add(id, temp.currentNumber);
                            }
                        }
                    }
                }
            }

            return dic;
        }
        /// <summary>
        /// 统计存活兵种值
        /// </summary>
        /// <param name="dic"></param>
        /// <returns></returns>
        public int GetSurvivalScore(Dictionary<UnitIDEnum, int> dic)
        {
            int Score = 0;
            foreach (var pair in dic)
            {
                // For example, 4 surviving units of population 3 add 60. The total is capped at
                // 2000.
                Score += pair.Value * UnitManager.GetUnitPopulation(pair.Key) * 5;
            }
            if (Score >= 2000)
                return 2000;
            return Score;
        }
        public int GetRes(ResourceType type)
        {
            return PlayerManager.localPlayer.GetResourceLootStat(type);
        }
        public int Diamond()
        {
            return PlayerManager.localPlayer.GetDiamondLootStat();
        }

        public Rewards rewards
        {
            get { return m_rewards; }
            set {
                m_rewards = value;
            }
        }
        
        /// <summary>
        /// Resets the per-level counters, the asset snapshot and the attack clock, but leaves
        /// levelLimitTime and rewards untouched.
        /// </summary>
        public void Clear()
        {
          
            isAttackStarted = false;
            attackStartTime = -1.0f;
            BaseUnit.Clear();
            PlayerSkillUse.Clear();
            GameTime = int.MaxValue;
            Economy.Clear();
            MP = 0;
            Chip = 0;

            m_exp = 0;
            m_diamond = 0;
            m_titanium = 0;
            m_iron = 0;
            m_uranium = 0;
            m_crystal = 0;

            m_SkillCount = 0;
            m_TotalSkillCost = 0;
        }
    }
}
