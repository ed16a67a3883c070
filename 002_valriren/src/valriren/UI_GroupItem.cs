/*
 * Fills one team-leader entry in a list and passes its clicks to the PvP preparation screen.
 * InitItem stores the leader's ID and list index and shows up to five members with a positive
 * count as an icon plus an "x" count. It hides the remaining slots and writes the shown population
 * against the leader's capacity, along with the title and icon, then syncs the toggle with the
 * prepare screen's selection. OnSelect and OnGroupOPT send the stored ID or index back to
 * UI_PvpPrepare when it exists. CommanderInfoUI groups the three serialized widgets of the
 * commander display.
 */
using UnityEngine;

namespace valriren
{
    public class UI_GroupItem : MonoBehaviour
    {
        public UISprite[] m_units;
        public UILabel[] m_uniPopus;
        public UILabel m_groupcost;
        public CommanderInfoUI m_commander;
        public UISprite m_mask;
        public UIToggle selectToggle;

        private int m_teamIdx;
        public int teamIdx
        {
            get
            {
                return m_teamIdx;
            }
        }

        private TeamLeaderID m_teamLeaderID;
        

	    void Start () {
        
	    }

        void Update()
        {

        }

        public void OnSelect()
        {
            if (selectToggle == null)
            {
                return;
            }
            if(UI_PvpPrepare.Instance)
            {
                UI_PvpPrepare.Instance.SelectLeader(m_teamLeaderID, selectToggle.value);
            }
        }

        public void OnGroupOPT()
        {
            if (UI_PvpPrepare.Instance)
            {
                UI_PvpPrepare.Instance.OnOpenGroupOPT(m_teamIdx);
            }
        }

        public void InitItem(TeamLeader tl, int index)
        {
            gameObject.name = "TeamLeader_" + tl.teamLeaderID;

            this.m_teamIdx = index;
            this.m_teamLeaderID = tl.teamLeaderID;

            int i = 0;
            int unitPopuTotal = 0;
            int maxNum = 0;
            for (; i < tl.members.Count; i++)
            {
                TeamMemberInfo member = tl.members[i];
                if (member.currentNumber <= 0)
                {
                    continue;
                }

                // Slots are indexed by the member's position in tl.members, not by how many units
                // are shown, so a skipped empty member leaves its slot untouched.
                UISprite unitSprite = this.m_units[i];
                UILabel unitNum = this.m_uniPopus[i];

                unitSprite.gameObject.SetActive(true);
                unitSprite.spriteName = member.unitID.ToString();
                unitNum.text = "x" + member.currentNumber;
                // Population is summed only over shown members. For example, shown members
                // totalling 12 against a capacity of 20 display "12/20".
                unitPopuTotal += member.currentPopulation;

                maxNum++;
                if (maxNum >= 5)
                {
                    break;
                }
            }

            // Hides the slots from where the first loop stopped through index 4.
            for (; i < 5; i++)
            {
                this.m_units[i].gameObject.SetActive(false);
            }

            this.m_commander.m_population.text = unitPopuTotal + "/" + tl.Population;
            this.m_commander.m_title.text = tl.teamLeaderID.ToString();
            this.m_commander.m_icon.spriteName = "tl_" + tl.icon;

            if (UI_PvpPrepare.Instance && selectToggle)
            {
                selectToggle.value = UI_PvpPrepare.Instance.IsLeaderSelected(m_teamLeaderID);
            }
        }
    }

    public class CommanderInfo
    {
        private string m_iconname;
        private string title;
        private int population;
        private int population_base;
    }

    [System.Serializable]
    public class CommanderInfoUI
    {
        public UISprite m_icon;
        public UILabel m_population;
        public UILabel m_title;
    }
}
