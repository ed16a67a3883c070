using UnityEngine;

namespace valriren
{
    /// <summary>
    /// The research screen of one unit, mine or skill in the tech center: what the next level
    /// brings, its crystal cost and time, and the button that starts it. The tech center's answer
    /// comes back through TechCenterCtrller.LevelUpResult.
    /// </summary>
    public class UI_UnitLevelUp : MonoBehaviour
    {
        public UISprite m_unitIcon;
        public UILabel m_nameLabel;
        public UILabel m_levelLabel;
        public UILabel m_costLabel;
        public UILabel m_timeLabel;
        public UI_Specification m_spec;
        public UIButton m_upgradeButton;
        public UIButton m_exitButton;

        private UI_TechCenterTab m_tab;
        private ILevelUpInfo m_unitInfo;

        void Awake()
        {
            UIEventListener.Get(m_upgradeButton.gameObject).onClick = OnUpgradeButton;
            UIEventListener.Get(m_exitButton.gameObject).onClick = OnExitButton;
        }

        public void Show(bool isShow, UI_TechCenterTab tab, ILevelUpInfo unitInfo)
        {
            gameObject.SetActive(isShow);
            if (!isShow)
            {
                return;
            }
            m_tab = tab;
            m_unitInfo = unitInfo;
            UI_SetUnitSprite.SetUnitIcon(m_unitIcon, tab.Type, unitInfo.UnitID, false);
            m_nameLabel.text = unitInfo.Name;
            m_levelLabel.text = UtilLocalization.GetDisplayName("Level") + ' ' + unitInfo.CurLevel;
            m_costLabel.text = unitInfo.NeedCrystal.ToString();
            m_timeLabel.text = UtilConvert.ToTimeString(unitInfo.LevelUpWholeTime);
            m_spec.Show(true, UI_Specification.GenerateSpecificationDate(tab.Type, unitInfo, UIInfoType.Upgrade));
        }

        /// <summary>
        /// With useDiamond the resources that are short are bought with diamonds.
        /// </summary>
        public void LevelUp(bool useDiamond)
        {
            ITechCenterCtrllerCallBack callback = TechCenterCtrller.Instance.m_callback;
            switch (m_tab.Type)
            {
                case UI_UnitType.Unit:
                    callback.UnitLevelUpRequest((UnitIDEnum)m_unitInfo.UnitID, useDiamond);
                    break;
                case UI_UnitType.Mine:
                    callback.TrapLevelUpRequest((UnitIDEnum)m_unitInfo.UnitID, useDiamond);
                    break;
                case UI_UnitType.Skill:
                    callback.SkillLevelUpRequest((SkillIDEnum)m_unitInfo.UnitID, useDiamond);
                    break;
            }
        }

        private void OnUpgradeButton(GameObject go)
        {
            LevelUp(false);
        }

        private void OnExitButton(GameObject go)
        {
            Show(false, null, null);
            TechCenterCtrller.Instance.m_ui_techCenter.Show(true);
        }
    }
}
