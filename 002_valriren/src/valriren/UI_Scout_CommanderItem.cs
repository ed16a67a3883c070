/*
 * Builds one cell of the scout commander list, together with the data object it shows.
 * CommanderListItemData flattens a TeamLeader into sprite names, rank, state, experience, skill
 * and one unit group. Lock and rescue entries keep only the id, the name and an icon. BindData
 * fills the cell and, if ScoutData already lists the leader as selected, claims a slot from
 * UI_Scout_CommanderPanel. Clicks toggle the pick: SetCheck keeps the tick mark and ScoutData's
 * selected leaders in step, and the stored slot index lets the leader be removed from the panel
 * again.
 */
using System.Collections.Generic;
using UnityEngine;
using valriren.UI;
using valriren.Guide;

namespace valriren
{
	public class UI_Scout_CommanderItem : UI_PickItem
	{
        public UISprite m_commanderIconSprite;
        public UILabel m_commanderNameLable;
        public UILabel m_commanderStateLable;
        public UISprite m_commanderRankSprite;
        public UISprite m_unitIconSprite;
        public UILabel m_unitNumLable;
        public UISprite m_skillIconSprite;
        public UIButton m_infoButtom;
        private CommanderListItemData m_data;
        public UIProgressBar m_expProgressBar;
        public UIButton m_commanderPanelButtom;
        public UISprite m_checkPanel;
        public UISprite m_warrningFullPanel;
        private bool m_isSelect;
        /// <summary>
        /// Slot index from the panel's AddCommander. It is -1 until a slot is claimed, and a
        /// negative result from a click means no slot was given.
        /// </summary>
        private int m_commanderPostion = -1;
        private UI_Scout_CommanderList m_commanderList;
        private UI_Scout_CommanderPanel m_commanderBtnPanel;
        private UIToggle m_infoTouggle = null;

		protected override void OnAwake()
		{
			EventDelegate.Add(m_commanderPanelButtom.onClick, onPanelClock);
            SetCheck(false);
            // The full warning starts hidden; it appears only after an add that gets no slot.
            m_warrningFullPanel.gameObject.transform.gameObject.SetActive(false);
            m_infoTouggle = m_infoButtom.GetComponent<UIToggle>();
		}

		protected override void Terminate()
		{
			EventDelegate.Remove(m_commanderPanelButtom.onClick, onPanelClock);
		}
		
		public static GameObject Prefab
		{
			get{ return AssetsMgr.Load(SiegeConfig.UIPrefab_Scout_CommanderListItem) as GameObject; }
		}

		public static int Width
		{
			get{ return 279; }
		}
		
		public static int Height
		{
			get{ return 196; }
		}

		public override void BindData(object data, UI_PickList pickList, int realIndex)
		{
			base.BindData(data, pickList, realIndex);
			m_data = data as CommanderListItemData;
            m_commanderIconSprite.spriteName = m_data.CommanderIcon;
            m_commanderNameLable.text = UtilLocalization.GetContent("txt_ui_" + m_data.CommanderName);
			m_commanderRankSprite.spriteName = "LeaderRank_" + m_data.CommanderRank;
            m_commanderStateLable.text = UtilLocalization.GetContent(m_data.CommanderState);
            // Float division gives the bar's fill: 300 of 1200 exp gives 0.25. Lock and rescue
            // entries hide the bar further down.
            m_expProgressBar.value = (float)m_data.CommanderCurExp / (float)m_data.CommanderTotalExp;
            // An empty UnitIcon means there is no unit group to show, so both unit widgets are
            // hidden.
            if (m_data.UnitIcon != string.Empty)
            {

                m_unitIconSprite.gameObject.SetActive(true);
                m_unitNumLable.gameObject.SetActive(true);
                m_unitIconSprite.spriteName = m_data.UnitIcon;
                m_unitNumLable.text = m_data.UnitNum.ToString();
                
            }
            else
            {
                m_unitIconSprite.gameObject.SetActive(false);
                m_unitNumLable.gameObject.SetActive(false);
            }

            if (m_data.SkillIcon != string.Empty)
            {
                m_skillIconSprite.transform.gameObject.SetActive(true);
                m_skillIconSprite.spriteName = m_data.SkillIcon;
            }
            else
            {
                m_skillIconSprite.transform.gameObject.SetActive(false);
            }
		    // The list and its button panel are taken from the first pickList bound, and later
		    // binds reuse them.
		    if(!m_commanderBtnPanel)
		    {
		        m_commanderList = pickList as UI_Scout_CommanderList;
		        m_commanderBtnPanel = m_commanderList.m_commanderBtnPanel;
		    }
            bool isContain = LevelSingleton<ScoutData>.Instance.IsLeaderSelected(m_data.CommanderID);
            // Only a cell with no slot yet claims one, so binding a selected leader again does not
            // add it to the panel twice.
            if (isContain && m_commanderPostion == -1)
            {
                m_commanderPostion = m_commanderBtnPanel.AddCommander(m_data);
                SetCheck(true);
            }
            else
            {
                // A rebound cell keeps its panel slot, so the leader that holds it finds it again.
                SetCheck(isContain);
            }

            // Lock and rescue entries tint the check panel black and hide the rank, the state text
            // and the exp bar. Other entries show them together with the info button.
            if (m_data.IsLock || m_data.IsRescue)
            {
                m_checkPanel.color = Color.black;
                m_commanderRankSprite.gameObject.SetActive(false);
                m_commanderStateLable.text = string.Empty;
                m_expProgressBar.gameObject.SetActive(false);
            }
            else
            {
                m_commanderRankSprite.gameObject.SetActive(true);
                m_expProgressBar.gameObject.SetActive(true);
                m_infoButtom.gameObject.SetActive(true);
            }

            if (m_data.IsRescue)
            {
                m_commanderNameLable.text = string.Empty;
            }

            // Lock and rescue entries turn the info toggle off and hide its button, so no skill
            // info can be opened for them.
            if (m_data.IsLock || m_data.IsRescue)
            {
                m_infoTouggle.Set(false);
                m_infoButtom.gameObject.SetActive(false);
            }

            // Forbidden leaders show the check panel with the locker sprite instead of a tick;
            // onPanelClock refuses them, so they can't be picked.
            if(m_data.IsForbid)
            {
                m_checkPanel.gameObject.SetActive(true);
                m_checkPanel.spriteName = "locker";
            }
		}

        public CommanderListItemData data
        {
            get { return m_data; }
        }
		
        /// <summary>
        /// Clicks on unbound, lock, rescue or forbidden entries are ignored. Deselecting frees the
        /// stored slot, clears warnings on every cell and closes the info panel. Selecting asks the
        /// panel for a slot and opens the info panel for this leader even when no slot is free. In
        /// that case every cell's warning is cleared first, then shown on this cell alone.
        /// </summary>
        private void onPanelClock()
        {
            if (m_data == null || m_data.IsLock || m_data.IsRescue || m_data.IsForbid)
            {
                return;
            }
            if (m_isSelect)
            {
                if (m_commanderPostion >= 0)
                {
                    SetCheck(false);
                    m_commanderBtnPanel.RemoveCommander(m_commanderPostion);
                    RemoveWarrningFull();
                }
                else
                {
                    UniLog.Log("warrning 删除指挥官的索引错误");
                }
                m_infoTouggle.value = false;
                m_commanderList.m_commanderinfoPanel.SetActive(false);
                
            }
            else
            {
                m_warrningFullPanel.gameObject.transform.gameObject.SetActive(false);
                m_commanderPostion = m_commanderBtnPanel.AddCommander(m_data);
                if (m_commanderPostion >= 0)
                {
                    SetCheck(true);
                }
                else
                {
                    RemoveWarrningFull();
                    m_warrningFullPanel.gameObject.transform.gameObject.SetActive(true);
                }
                m_infoTouggle.value = true;
                m_commanderList.m_commanderinfoPanel.SetActive(true);

                m_commanderList.ShowInfo(this);
            }
        }

        /// <summary>
        /// Every tick change goes to ScoutData.SelectLeader, so the selected list there follows the
        /// cells. The null checks let OnAwake call this before any data is bound.
        /// </summary>
        private void SetCheck(bool value)
        {
            m_isSelect = value;
            this.m_checkPanel.gameObject.transform.gameObject.SetActive(value);
            if(LevelSingleton<ScoutData>.Instance != null && m_data != null)
            {
                LevelSingleton<ScoutData>.Instance.SelectLeader(m_data.CommanderID, m_isSelect);
            }
        }

        /// <summary>
        /// Walks every item under the list, inactive ones included, hiding its full warning and
        /// switching its info toggle off.
        /// </summary>
        private void RemoveWarrningFull()
        {
            UI_Scout_CommanderItem[] UIItems = m_commanderList.GetComponentsInChildren<UI_Scout_CommanderItem>(true);
            foreach (var UIItem in UIItems)
            {
                UIItem.m_warrningFullPanel.gameObject.transform.gameObject.SetActive(false);
                UIItem.m_infoTouggle.value = false;
            }
        }
	}

    public class CommanderListItemData
    {
        public string CommanderIcon = string.Empty;
        public TeamLeaderID CommanderID;
        public string CommanderName = string.Empty;
        public int CommanderRank;
        /// <summary>
        /// Localisation key that BindData looks up; only a leader that is neither locked nor rescue
        /// switches it to txt_ui_Defend while defending.
        /// </summary>
        public string CommanderState = "txt_ui_Free";
        public int CommanderCurExp;
        public int CommanderTotalExp;
        public string UnitIcon = string.Empty;
        public string SkillIcon = string.Empty;
        public int UnitNum;
        public bool IsLock;
        public bool IsRescue;
        public bool IsForbid;
        /// <summary>
        /// 指挥官的技能名字
        /// </summary>
        public string SkillName = string.Empty;
        /// <summary>
        /// 指挥官的技能的介绍
        /// </summary>
        public string SkillInfo = string.Empty;
        /// <summary>
        /// A null leader leaves every field at its default: empty strings, zero numbers and the
        /// txt_ui_Free state. A rescue entry shows the silhouette sprite instead of the leader's
        /// own icon.
        /// </summary>
        public CommanderListItemData( TeamLeader leader, bool isLock = false, bool isRescue = false)
        {
            if (leader != null)
            {
                CommanderID = leader.teamLeaderID;
                CommanderName = leader.teamLeaderID.ToString();
                IsLock = isLock;
                IsRescue = isRescue;
                if (!isRescue)
                {
                    CommanderIcon = CommanderName;
                }
                else
                {
                    CommanderIcon = "silhouette";
                }
				// Rank, state, experience and skill come from the leader only when it is neither
				// locked nor rescue; those entries get empty skill fields.
				if(!isLock && !isRescue)
				{
	                CommanderRank = leader.Level;
	                CommanderState = !leader.isDefend ? "txt_ui_Free" : "txt_ui_Defend";
	                CommanderCurExp = leader.exp;
	                // The bar's total is the exp needed at the leader's current level, as given by
	                // LeaderStaticData.
	                LeaderLevelInfo leaderLevelInfo = LeaderStaticData.GetLeaderLevelInfo(leader.teamLeaderID,leader.Level);
	                CommanderTotalExp = leaderLevelInfo.m_needExp;
	
	                SkillName = leader.m_skill.Name;
	                // The skill icon sprite is named after the skill type's enum name.
	                SkillIcon = leader.m_skill.m_skillType.ToString();
	                SkillInfo = leader.m_skill.Description;
				}
				else
                {
					SkillName = string.Empty;
					SkillIcon = string.Empty;
					SkillInfo = string.Empty;
				}
                // At most one unit group is shown, and lock and rescue entries show none. For
                // example, groups with counts 0 and 12 display the second group with 12, while a
                // single group with 0 displays 0.
                if (leader.members.Count > 0 &&!isLock && !isRescue)
                {
                    TeamMemberInfo info = leader.members[0];
                    // If the first unit group is empty and a second one exists, the second is
                    // shown instead.
                    if (info.currentNumber == 0 && leader.members.Count > 1)
                    {
                        info = leader.members[1];
                    }
                    UnitIcon = info.unitID.ToString();
                    UnitNum = info.currentNumber;
                }
                else
                {
                    UnitIcon = string.Empty;
                    UnitNum = 0;
                }
            }
        }
	}
}
