using System.Collections.Generic;
using UnityEngine;
using valriren.UI;

namespace valriren
{
    /// <summary>
    /// Runs the military academy screens: the commander list, a commander's upgrade screen and
    /// detail screen. TeamLeaderLevelUpMgr hands it the data and the callback, and answers each
    /// level-up request through LeaderLevelUpResult. Instance creates the controller on first use.
    /// </summary>
    public class MilitaryAcademyCtrller : MonoBehaviour
    {
        private static MilitaryAcademyCtrller m_instance;

        public TeamLeaderLevelUpUICallBack m_callBack;
        public TeamLeadersLevelUpData m_data;

        public UI_MilitaryAcademy m_ui_militaryAcademy;
        public UI_TeamLeaderUpgrade m_ui_teamLeaderUpgrade;
        public UI_TeamLeaderDetail m_ui_teamLeaderDetail;

        public static MilitaryAcademyCtrller Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = UtilGO.NewGameObject("MilitaryAcademyCtrller").AddComponent<MilitaryAcademyCtrller>();
                }
                return m_instance;
            }
        }

        public void SetCallBack(TeamLeaderLevelUpUICallBack callBack)
        {
            m_callBack = callBack;
        }

        public void SetData(TeamLeadersLevelUpData data)
        {
            m_data = data;
        }

        /// <summary>
        /// Loads the screens under the home land UI (the list closes itself by destroying the list
        /// and detail screens) and opens the commander list.
        /// </summary>
        public void InitUI()
        {
            Transform parent = UI_Defense.Instance.transform;
            if (m_ui_militaryAcademy == null)
            {
                m_ui_militaryAcademy = UtilUI.AddChild<UI_MilitaryAcademy>(parent, "UI/Defense/MilitaryAcademy/UI_MilitaryAcademy");
            }
            if (m_ui_teamLeaderUpgrade == null)
            {
                m_ui_teamLeaderUpgrade = UtilUI.AddChild<UI_TeamLeaderUpgrade>(parent, "UI/Defense/MilitaryAcademy/UI_TeamLeaderUpgrade");
            }
            if (m_ui_teamLeaderDetail == null)
            {
                m_ui_teamLeaderDetail = UtilUI.AddChild<UI_TeamLeaderDetail>(parent, "UI/Defense/MilitaryAcademy/UI_TeamLeaderDetail");
            }
            m_ui_teamLeaderUpgrade.Show(false);
            m_ui_teamLeaderDetail.Show(false);
            m_ui_militaryAcademy.Show(true);
        }

        /// <summary>
        /// The list is shown again after every request; after a level-up its last pressed cell
        /// plays the rank animation. Short resources are offered for diamonds through that cell.
        /// </summary>
        public void LeaderLevelUpResult(TeamLeaderLevelUpResult result, List<BuyResourceItem> lackResources)
        {
            switch (result)
            {
                case TeamLeaderLevelUpResult.Success:
                    m_ui_militaryAcademy.Show(true, true);
                    break;
                case TeamLeaderLevelUpResult.NotEnoughResource:
                    m_ui_militaryAcademy.Show(true);
                    UI_AlertBuy.ShowNotCharge(UtilLocalization.GetDisplayDesc("BuyRes"), lackResources, m_ui_militaryAcademy.m_lastPressedTeamLeaderCell.UpgradeByDiamond);
                    break;
                default:
                    m_ui_militaryAcademy.Show(true);
                    UI.Framework.UIAlert.ShowTip(string.Empty, UtilLocalization.GetDisplayName(result.ToString()), UI.Framework.AlertStyle.Normal);
                    break;
            }
        }
    }
}
