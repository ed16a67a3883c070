using UnityEngine;
using valriren.UI;

namespace valriren
{
    /// <summary>
    /// The commander pick list of the scout screen: one cell per leader of the battle data, then
    /// the leaders the level locks in and the ones it offers for rescue. Picking a cell fills the
    /// commander panel and shows the commander's skill in the info panel.
    /// </summary>
    public class UI_Scout_CommanderList : UI_PickList
    {
        public GameObject m_commanderinfoPanel;
        public UI_Scout_CommanderPanel m_commanderBtnPanel;
        public UILabel m_skillNameLabel;
        public UILabel m_skillInfoLabel;

        public override int CellNumber()
        {
            return 1;
        }

        public override GameObject ItemPrefab()
        {
            return UI_Scout_CommanderItem.Prefab;
        }

        public override int ItemWidth()
        {
            return UI_Scout_CommanderItem.Width;
        }

        public override int ItemHeight()
        {
            return UI_Scout_CommanderItem.Height;
        }

        /// <summary>
        /// Filled on Start, after UI_Scout has read the level's locked and rescue leaders.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            m_commanderinfoPanel.SetActive(false);
            ScoutData scoutData = LevelSingleton<ScoutData>.Instance;
            mDataList.Clear();
            foreach (TeamLeader leader in scoutData.allLeaders)
            {
                mDataList.Add(new CommanderListItemData(leader, scoutData.LevelLockLeaders.Contains(leader.teamLeaderID)));
            }
            foreach (TeamLeaderID id in scoutData.LevelLockLeaders)
            {
                if (scoutData.battleData.GetTeamLeaderByID(id) == null)
                {
                    mDataList.Add(new CommanderListItemData(new TeamLeader(id, false), true));
                }
            }
            foreach (TeamLeaderID id in scoutData.LevelRescueLeaders)
            {
                mDataList.Add(new CommanderListItemData(new TeamLeader(id, false), false, true));
            }
            ReloadData();
        }

        public void ShowInfo(UI_Scout_CommanderItem item)
        {
            m_skillNameLabel.text = item.data.SkillName;
            m_skillInfoLabel.text = item.data.SkillInfo;
        }
    }
}
