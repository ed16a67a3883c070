using System.Collections.Generic;
using UnityEngine;
using valriren.UI;

namespace valriren
{
    /// <summary>
    /// Runs the tech center screens: the research list, the research screen of one entry and the
    /// detail screen. TechLevelUpMgr hands it the data and the callback, and answers each request
    /// through LevelUpResult. Instance creates the controller on first use.
    /// </summary>
    public class TechCenterCtrller : MonoBehaviour
    {
        private static TechCenterCtrller m_instance;

        public ITechCenterCtrllerCallBack m_callback;
        public TechLevelUpData m_data;

        public UI_TechCenter m_ui_techCenter;
        public UI_UnitLevelUp m_ui_unitLvUp;
        public UI_UnitDetail m_ui_unitDetail;

        public List<ILevelUpInfo> m_unitLevelUpInfos = new List<ILevelUpInfo>();
        public List<ILevelUpInfo> m_trapLevelUpInfos = new List<ILevelUpInfo>();
        public List<ILevelUpInfo> m_skillLevelUpInfos = new List<ILevelUpInfo>();

        public static TechCenterCtrller Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = UtilGO.NewGameObject("TechCenterCtrller").AddComponent<TechCenterCtrller>();
                }
                return m_instance;
            }
        }

        public void SetCallBack(ITechCenterCtrllerCallBack callBack)
        {
            m_callback = callBack;
        }

        /// <summary>
        /// The lists hold the data's own entries, so they follow the upgrades as they run.
        /// </summary>
        public void SetData(TechLevelUpData data)
        {
            m_data = data;
            m_unitLevelUpInfos.Clear();
            m_unitLevelUpInfos.AddRange(data.m_units.Values);
            m_trapLevelUpInfos.Clear();
            m_trapLevelUpInfos.AddRange(data.m_traps.Values);
            m_skillLevelUpInfos.Clear();
            m_skillLevelUpInfos.AddRange(data.m_skills.Values);
        }

        public List<ILevelUpInfo> GetLevelUpInfos(UI_UnitType type)
        {
            switch (type)
            {
                case UI_UnitType.Mine:
                    return m_trapLevelUpInfos;
                case UI_UnitType.Skill:
                    return m_skillLevelUpInfos;
                default:
                    return m_unitLevelUpInfos;
            }
        }

        /// <summary>
        /// Loads the three screens under the home land UI and opens the list on the units tab.
        /// </summary>
        public void InitUI()
        {
            Transform parent = UI_Defense.Instance.transform;
            if (m_ui_techCenter == null)
            {
                m_ui_techCenter = UtilUI.AddChild<UI_TechCenter>(parent, "UI/Defense/TechCenter/UI_TechCenter");
            }
            if (m_ui_unitLvUp == null)
            {
                m_ui_unitLvUp = UtilUI.AddChild<UI_UnitLevelUp>(parent, "UI/Defense/TechCenter/UI_UnitLevelUp");
            }
            if (m_ui_unitDetail == null)
            {
                m_ui_unitDetail = UtilUI.AddChild<UI_UnitDetail>(parent, "UI/Defense/TechCenter/UI_UnitDetail");
            }
            m_ui_unitDetail.Show(false, UI_UnitType.None, null);
            m_ui_unitLvUp.Show(false, null, null);
            m_ui_techCenter.Show(true, m_ui_techCenter.m_tabs[0], m_unitLevelUpInfos);
        }

        /// <summary>
        /// A started research goes back to the list, which then shows it running. Short resources
        /// are offered for diamonds, and buying them asks again with diamonds.
        /// </summary>
        public void LevelUpResult(TechLevelUpResult result, List<BuyResourceItem> lackResources)
        {
            switch (result)
            {
                case TechLevelUpResult.Success:
                    m_ui_unitLvUp.Show(false, null, null);
                    m_ui_techCenter.Show(true);
                    TaskProgressCtrller.AddProgress(UnitIDEnum.US_TechCenter);
                    break;
                case TechLevelUpResult.NotEnoughResource:
                    UI_AlertBuy.ShowNotCharge(UtilLocalization.GetDisplayDesc("BuyRes"), lackResources, OnBuyResources);
                    break;
                default:
                    UI.Framework.UIAlert.ShowTip(string.Empty, UtilLocalization.GetDisplayName(result.ToString()), UI.Framework.AlertStyle.Normal);
                    break;
            }
        }

        /// <summary>
        /// Closes every tech center screen and tells TechLevelUpMgr, which then raises OnClosed.
        /// </summary>
        public void Close()
        {
            Destroy(m_ui_techCenter.gameObject);
            Destroy(m_ui_unitLvUp.gameObject);
            Destroy(m_ui_unitDetail.gameObject);
            m_callback.ReturnRequest();
            Destroy(gameObject);
        }

        private void OnBuyResources(int diamond)
        {
            m_ui_unitLvUp.LevelUp(true);
        }
    }
}
