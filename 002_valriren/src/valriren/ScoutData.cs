/*
 * Holds the pre-battle selection state for the scout screens: chosen skills and leaders, the level
 * id, and the per-level restrictions. The selected skills, selected leaders and all leaders have
 * no fields of their own. They read straight through to the lists inside m_battleData, so
 * assigning battleData swaps the whole selection at once. SelectSkill and SelectLeader cap their
 * lists and ignore duplicates, while the IsSelected methods only test membership. The scout UI
 * fills the lock and rescue lists and the PVE limits when the scene wakes, and the panels read
 * them back when the battle starts.
 */
using System.Collections.Generic;
using valriren.GameServer.Models;

namespace valriren
{
    public class ScoutData : LevelSingleton<ScoutData>
    {
        protected PlayerInfo m_playerInfo;
        protected Rewards m_rewards;
        protected MiniLVResultConfig m_miniLVRusultConfig;
        private int m_pveLevel = 0;
        private int m_pveLimitUnitType;

		protected PlayerBattleData m_battleData = new PlayerBattleData();
        /// <summary>
        /// Starts at -1 and changes only through LevelId, which must be set before the PVE scout
        /// scene wakes.
        /// </summary>
        protected int m_levelId = -1;

        protected List<TeamLeaderID> m_levelLockLeader = new List<TeamLeaderID>();
        protected List<TeamLeaderID> m_levelRescueLeader = new List<TeamLeaderID>();
        protected List<SkillIDEnum> m_levelLockSkill = new List<SkillIDEnum>();

        //PVE指挥官最大数量
        private int m_pveMaxLeaderCount = 2;
        public readonly List<TeamLeaderID> availableLeaders = new List<TeamLeaderID>
		{
			TeamLeaderID.Amelia,
			TeamLeaderID.Morrison,
			TeamLeaderID.Victor
		};

        public int maxLeaderCount
        {
            get
            {
                // The zeppelin's team count is the base cap and is read on every access, so a
                // later change takes effect on the next SelectLeader call.
                int maxLeaderCount = GameMgr.Data.zeppelinData.MaxTeamCount;
                if (GameMgr.gameType == GameType.PVE_Scout)
                {
                    // PVE_Scout keeps the smaller of the two: MaxTeamCount 4 with
                    // PveMaxLeaderCount 2 gives 2, while 4 with 5 gives 4.
                    maxLeaderCount = (PveMaxLeaderCount >= maxLeaderCount) ? maxLeaderCount : PveMaxLeaderCount;
                }
                return maxLeaderCount;
            }
        }

        public int maxSkillCount
        {
            get{return GameMgr.Data.zeppelinData.MaxPlayerSkillCount;}
        }

        public int PveLevel
        {
            get { return m_pveLevel; }
            set
            {
                m_pveLevel = value;
            }
        }

		public PlayerBattleData battleData
		{
			get { return m_battleData; }
			set 
			{
				m_battleData = value;
			}
		}

        public MiniLVResultConfig MiniLVRusultConfig
        {
            get { return m_miniLVRusultConfig; }
            set { m_miniLVRusultConfig = value; }
        }

        public int LevelId
        {
            get { return m_levelId; }
            set { m_levelId = value; }
        }

        public PlayerInfo playerInfo
        {
            get { return  m_playerInfo; }
            set { m_playerInfo = value; }
        }

        public Rewards rewards
        {
            get { return m_rewards; }
            set { m_rewards = value; }
        }

        /// <summary>
        /// Returns the live list owned by m_battleData, so adding or removing through it edits the
        /// battle data directly.
        /// </summary>
        public List<SkillIDEnum> playerSkills
        {
            get { return m_battleData.skills; }
        }

        public List<TeamLeaderID> selectedLeaders
        {
			get { return m_battleData.selectedLeaders; }
        }

        public List<TeamLeader> allLeaders
        {
            get { return m_battleData.leaders; }
        }

        public List<TeamLeaderID> LevelLockLeaders
        {
            get { return m_levelLockLeader; }
            set { m_levelLockLeader = value; }
        }

        public List<TeamLeaderID> LevelRescueLeaders
        {
            get { return m_levelRescueLeader; }
            set { m_levelRescueLeader = value; }
        }

        public List<SkillIDEnum> LevelLockSkills
        {
            get { return m_levelLockSkill; }
            set { m_levelLockSkill = value; }
        }

        public int PveMaxLeaderCount
        {
            get { return m_pveMaxLeaderCount; }
            set { m_pveMaxLeaderCount = value; }
        }

        public int PveLimitUnitType
        {
            get { return m_pveLimitUnitType; }
            set { m_pveLimitUnitType = value; }
        }

        /// <summary>
        /// Selecting adds the skill only while the list is below maxSkillCount and the skill is
        /// absent, so a full list or a duplicate leaves it unchanged. Deselecting a skill that is
        /// absent does nothing.
        /// </summary>
        public void SelectSkill(SkillIDEnum skillID, bool selected)
        {
            if(selected)
            {
                if(playerSkills.Count < maxSkillCount && !playerSkills.Contains(skillID))
                {
                    playerSkills.Add(skillID);
                }
            }
            else
            {
                playerSkills.Remove(skillID);
            }
        }

        public bool IsSkillSelected(SkillIDEnum skillID)
        {
            bool isContain = playerSkills.Contains(skillID);
            return isContain;
        }

        /// <summary>
        /// Works like SelectSkill but uses maxLeaderCount. With the cap at 2 and two leaders
        /// already picked, a third call with selected true changes nothing.
        /// </summary>
        public void SelectLeader(TeamLeaderID leaderID, bool selected)
        {
            if (selected)
            {
                if (selectedLeaders.Count < maxLeaderCount && !selectedLeaders.Contains(leaderID))
                {
                    selectedLeaders.Add(leaderID);
                }
            }
            else
            {
                selectedLeaders.Remove(leaderID);
            }
        }

        /// <summary>
        /// Empties the list inside m_battleData, which is the same list the enter panel later hands
        /// to the battle.
        /// </summary>
        public void ClearSelectLeaders()
        {
            selectedLeaders.Clear();
        }

        public bool IsLeaderSelected(TeamLeaderID leaderID)
        {
            bool isContain = selectedLeaders.Contains(leaderID);
            return isContain;
        }
    }
}
