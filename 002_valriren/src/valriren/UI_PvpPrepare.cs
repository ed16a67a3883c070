using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    /// <summary>
    /// Army setup before a PvP match: the commander list (UI_GroupList), the editor of one
    /// commander's troops (UI_GroupOPT) and the skill picker (UI_SkillOPT) all work on one copy of
    /// the player's battle data, which is sent to the room once confirmed.
    /// </summary>
    public class UI_PvpPrepare : MonoBehaviour
    {
        private const int MAX_SKILLSLOT = 4;

        public GameObject m_comdSelect;
        public GameObject m_groupOPT;
        public GameObject m_skillOPT;

        private static UI_PvpPrepare s_instance;

        private PlayerBattleData m_preBattleData;
        private int m_optTeamIdx;

        public static UI_PvpPrepare Instance
        {
            get { return s_instance; }
        }

        public PlayerBattleData preBattleData
        {
            get { return m_preBattleData; }
        }

        public List<TeamLeader> leaders
        {
            get { return m_preBattleData.leaders; }
        }

        public List<SkillIDEnum> selectedSkills
        {
            get { return m_preBattleData.skills; }
        }

        /// <summary>
        /// The battle data is built once from the player's current data; edits here never touch
        /// the saved leaders.
        /// </summary>
        void Awake()
        {
            s_instance = this;
            m_preBattleData = GameMgr.Data.playerBattleData;
        }

        void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }

        void OnEnable()
        {
            OnBackToComdSelect();
        }

        public void SelectLeader(TeamLeaderID leaderID, bool selected)
        {
            List<TeamLeaderID> selectedLeaders = m_preBattleData.selectedLeaders;
            if (!selected)
            {
                selectedLeaders.Remove(leaderID);
            }
            else if (!selectedLeaders.Contains(leaderID))
            {
                selectedLeaders.Add(leaderID);
            }
        }

        public bool IsLeaderSelected(TeamLeaderID leaderID)
        {
            return m_preBattleData.selectedLeaders.Contains(leaderID);
        }

        /// <summary>
        /// teamIdx is the commander's position in leaders, as the commander list lays them out.
        /// </summary>
        public void OnOpenGroupOPT(int teamIdx)
        {
            m_optTeamIdx = teamIdx;
            ShowPanel(m_groupOPT);
        }

        public TeamLeader GetOPTTeamLeader()
        {
            return leaders[m_optTeamIdx];
        }

        /// <summary>
        /// Replaces the troops of the commander being edited with those of the edited copy.
        /// </summary>
        public void SetAndSaveOPTTeamLeader(TeamLeader teamLeader)
        {
            TeamLeader target = GetOPTTeamLeader();
            target.members.Clear();
            foreach (TeamMemberInfo member in teamLeader.members)
            {
                target.CloneUnit(member);
            }
        }

        public void OnOpenSkillOPT()
        {
            ShowPanel(m_skillOPT);
        }

        public void OnBackToComdSelect()
        {
            ShowPanel(m_comdSelect);
        }

        /// <summary>
        /// Picks a skill for the next slot and returns true when the selection changed, with
        /// slotIndex set to the slot that now holds it. None clears every slot. Once all slots are
        /// full the slot after slotIndex is replaced, so repeated picks cycle through the slots. A
        /// skill already picked changes nothing.
        /// </summary>
        public bool SetSkillSelect(ref SkillIDEnum skill, ref int slotIndex)
        {
            List<SkillIDEnum> skills = selectedSkills;
            if (skill == SkillIDEnum.None)
            {
                skills.Clear();
                slotIndex = 0;
                return true;
            }
            if (skills.Contains(skill))
            {
                return false;
            }
            if (skills.Count < MAX_SKILLSLOT)
            {
                skills.Add(skill);
                slotIndex = skills.Count - 1;
            }
            else
            {
                slotIndex = (slotIndex + 1) % MAX_SKILLSLOT;
                skills[slotIndex] = skill;
            }
            return true;
        }

        /// <summary>
        /// Sends the finished army to the room and goes back to it.
        /// </summary>
        public void OnConfirm()
        {
            LevelSingleton<UI_SyncPVPMaster>.Instance.OnArmyConfiged(ZenneRex.EasyJson.EasyJson.ToJson(m_preBattleData));
        }

        public void OnExit()
        {
            LevelSingleton<UI_SyncPVPMaster>.Instance.OnArmyConfigExit();
        }

        private void ShowPanel(GameObject panel)
        {
            m_comdSelect.SetActive(m_comdSelect == panel);
            m_groupOPT.SetActive(m_groupOPT == panel);
            m_skillOPT.SetActive(m_skillOPT == panel);
        }
    }
}
