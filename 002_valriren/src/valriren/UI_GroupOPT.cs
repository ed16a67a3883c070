/*
 * Edits the unit makeup of one team leader for PvP preparation. On enable it refills a private
 * working TeamLeader from the leader UI_PvpPrepare chose, keeping only members with a positive
 * count. It then redraws the unit slots and the used/capacity population text. Numbered button
 * handlers add a unit by catalogue sprite or subtract one from a member slot, checking the
 * population cap and the limit of two unit types and keeping the running population in step. OnOk
 * hands the working team back to the prepare screen to save and returns to commander selection.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    public class UI_GroupOPT : MonoBehaviour
    {
        public UI_PvpPrepare m_coreConfig;

        /// <summary>
        /// Maximum number of distinct unit types in the working team; checked only when a new type
        /// is added.
        /// </summary>
        public const int MAX_UNIT_TYPE = 2;
        /// <summary>
        /// Maximum number of member slots RefreshTeamUI fills.
        /// </summary>
        private const int MAX_UNIT = 2;
        public UISprite m_commander;
        public UILabel m_comTitle;
        public UILabel m_comPopu;

        public UISprite[] m_allunitlist;
        public UISprite[] m_units;
        public UILabel[] m_unit_nums;

        /// <summary>
        /// Population of the shown members; RefreshTeamUI recomputes it, and UnitSeleted adds to it
        /// when it increments an existing member.
        /// </summary>
        int population;

        TeamLeader CurrentTeamLeader;

        void Awake()
        {
            // The working object is created once and refilled on each enable rather than replaced.
            CurrentTeamLeader = new TeamLeader(TeamLeaderID.Undefine, false);
        }

        void Start()
        {
            InitUnitPopulation();
        }

        void OnEnable()
        {
            RefreshTeam();
            RefreshTeamUI();
        }

        void CleanMembers()
        {
            List<TeamMemberInfo> memberList = CurrentTeamLeader.members;
            for (int i = 0; i < memberList.Count; i++)
            {
                // Steps i back after RemoveAt so the element that shifted into this index is
                // checked too; with counts [0,0,3], both zeros are removed.
                if (memberList[i].currentNumber <= 0)
                {
                    memberList.RemoveAt(i);
                    i--;
                }
            }
        }

        void GetTeamInfo(TeamLeader inTL)
        {
            TeamLeader outTL = CurrentTeamLeader;

            outTL.exp = inTL.exp;
            outTL.icon = inTL.icon;
            outTL.name = inTL.name;
            outTL.Level = inTL.Level;
            outTL.teamLeaderID = inTL.teamLeaderID;
            outTL.color = inTL.color;

            outTL.members.Clear();
            for (int i = 0; i < inTL.members.Count; i++)
            {
                // Members with a zero or negative count are not carried into the working team.
                if (inTL.members[i].currentNumber > 0)
                {
                    outTL.CloneUnit(inTL.members[i]);
                }
            }
        }

        void RefreshTeam()
        {
            TeamLeader inTL = null;
            if (UI_PvpPrepare.Instance)
            {
                inTL = UI_PvpPrepare.Instance.GetOPTTeamLeader();
            }
            GetTeamInfo(inTL);
            CleanMembers();
        }

        void RefreshTeamUI()
        {
            this.population = 0;
            int i = 0;
            int j = 0;
            List<TeamMemberInfo> members = CurrentTeamLeader.members;
            for (; i < members.Count; i++)
            {
                if (members[i].currentNumber <= 0)
                {
                    continue;
                }
                this.population += members[i].currentPopulation;
                this.m_units[j].gameObject.SetActive(true);
                m_units[j].spriteName = members[i].unitID.ToString();
                m_unit_nums[j].text = "x" + members[i].currentNumber;
                j++;

                if (j >= MAX_UNIT)
                {
                    break;
                }
            }

            i = j;
            // Hides the slots from the first unfilled one through index 4.
            for (; i < 5; i++)
            {
                this.m_units[i].gameObject.SetActive(false);
            }

            this.m_commander.spriteName = CurrentTeamLeader.icon;
            this.m_comTitle.text = CurrentTeamLeader.name;
            this.m_comPopu.text = population + "/" + CurrentTeamLeader.Population;
        }

        void InitUnitPopulation()
        {
            if (m_allunitlist == null || m_allunitlist.Length == 0)
                return;
            foreach (UISprite sp in m_allunitlist)
            {
                if (sp == null)
                    continue;
                string name = sp.spriteName;
                // Each catalogue sprite's name is read as a unit ID, and that unit's population
                // cost is written into the sprite's child label.
                UnitIDEnum id = UtilConvert.ToEnum<UnitIDEnum>(name);

                int population = UnitManager.GetUnitPopulation(id);

                UILabel label = sp.GetComponentInChildren<UILabel>();
                if (label)
                {
                    label.text = population.ToString();
                }
            }
        }

        void UnitSeleted(int idx)
        {
            string name = m_allunitlist[idx].spriteName;
            int i = 0;
            // The catalogue sprite name must parse as a UnitIDEnum name, or Enum.Parse throws.
            UnitIDEnum id = (UnitIDEnum)System.Enum.Parse(typeof(UnitIDEnum), name);
            int unitPopu = UnitManager.GetUnitPopulation(id);

            // Refuses the add if it would exceed capacity. For example, with 18 used and a
            // capacity of 20, a cost-3 unit is refused and a cost-2 unit brings the total to 20.
            if (this.population + unitPopu > CurrentTeamLeader.Population)
            {
                return;
            }

            for (; i < CurrentTeamLeader.members.Count; i++)
            {
                // An existing member matches when its unit ID name contains the sprite name; its
                // count is bumped and initNumber is raised to at least the new count.
                if (CurrentTeamLeader.members[i].unitID.ToString().Contains(name))
                {
                    CurrentTeamLeader.members[i].currentNumber++;
                    if (CurrentTeamLeader.members[i].currentNumber > CurrentTeamLeader.members[i].initNumber)
                    {
                        CurrentTeamLeader.members[i].initNumber = CurrentTeamLeader.members[i].currentNumber;
                    }
                    this.population += unitPopu;
                    // Updates only this slot's label instead of redrawing; the slot index is
                    // assumed equal to the member index.
                    m_unit_nums[i].text = "x" + CurrentTeamLeader.members[i].currentNumber;
                    m_comPopu.text = population + "/" + CurrentTeamLeader.Population;
                    break;
                }
            }

            // With no match, the unit joins as a new type with count 1, and the redraw recomputes
            // population from all members.
            if (i >= CurrentTeamLeader.members.Count)
            {
                if (CurrentTeamLeader.members.Count >= MAX_UNIT_TYPE)
                {
                    UniLog.Log("OUT OF MAX_UNIT");
                    return;
                }
                CurrentTeamLeader.AddUnit(id);
                CurrentTeamLeader.GetMemberInfo(id).initNumber = 1;
                CurrentTeamLeader.GetMemberInfo(id).currentNumber = 1;
                this.RefreshTeamUI();
            }
        }

        void SubUnitSlot(int idx)
        {
            TeamMemberInfo tm = CurrentTeamLeader.members[idx];
            tm.currentNumber--;
            // At zero the member is removed and the slots redrawn, so later members shift down one
            // slot.
            if (tm.currentNumber <= 0)
            {
                CurrentTeamLeader.RemoveUnit(tm.unitID);
                this.RefreshTeamUI();
            }
            else
            {
                // The redraw recomputes population before the count and population labels are
                // rewritten.
                this.RefreshTeamUI();
                m_unit_nums[idx].text = "x" + tm.currentNumber;
                m_comPopu.text = population + "/" + CurrentTeamLeader.Population;
            }
        }

        void ToggleSlot(int idx)
        {

        }

        /// <summary>
        /// The working team is saved and the view switched only while a prepare screen exists.
        /// </summary>
        public void OnOk()
        {
            if (UI_PvpPrepare.Instance)
            {
                UI_PvpPrepare.Instance.SetAndSaveOPTTeamLeader(CurrentTeamLeader);
                UI_PvpPrepare.Instance.OnBackToComdSelect();
            }
        }

        /// <summary>
        /// Select handlers 0 to 9 index the catalogue sprites in m_allunitlist.
        /// </summary>
        public void OnSelect0()
        {
            this.UnitSeleted(0);
        }

        public void OnSelect1()
        {
            this.UnitSeleted(1);
        }

        public void OnSelect2()
        {
            this.UnitSeleted(2);
        }

        public void OnSelect3()
        {
            this.UnitSeleted(3);
        }

        public void OnSelect4()
        {
            this.UnitSeleted(4);
        }

        public void OnSelect5()
        {
            this.UnitSeleted(5);
        }

        public void OnSelect6()
        {
            this.UnitSeleted(6);
        }

        public void OnSelect7()
        {
            this.UnitSeleted(7);
        }

        public void OnSelect8()
        {
            this.UnitSeleted(8);
        }

        public void OnSelect9()
        {
            this.UnitSeleted(9);
        }

        /// <summary>
        /// Sub handlers 0 to 4 index member slots, which match positions in the working team's
        /// member list.
        /// </summary>
        public void OnSub0()
        {
            this.SubUnitSlot(0);
        }

        public void OnSub1()
        {
            this.SubUnitSlot(1);
        }

        public void OnSub2()
        {
            this.SubUnitSlot(2);
        }

        public void OnSub3()
        {
            this.SubUnitSlot(3);
        }

        public void OnSub4()
        {
            this.SubUnitSlot(4);
        }

        public void OnToggle0()
        {
            this.ToggleSlot(0);
        }

        public void OnToggle1()
        {
            this.ToggleSlot(1);
        }

        public void OnToggle2()
        {
            this.ToggleSlot(2);
        }

        public void OnToggle3()
        {
            this.ToggleSlot(3);
        }

        public void OnToggle4()
        {
            this.ToggleSlot(4);
        }
    }
}
