using System;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// The details of one unit, mine or skill at its current level. It is opened from the tech
    /// center and from the barracks; the opener sets m_backShow to the Show of the screen that the
    /// back button returns to.
    /// </summary>
    public class UI_UnitDetail : MonoBehaviour
    {
        public UISprite m_unitIcon;
        public UILabel m_nameLabel;
        public UILabel m_levelLabel;
        public UILabel m_descriptionLabel;
        public UI_Specification m_spec;
        public UIButton m_backButton;

        public Action<bool> m_backShow;

        void Awake()
        {
            UIEventListener.Get(m_backButton.gameObject).onClick = OnBackButton;
        }

        public void Show(bool isShow, UI_UnitType unitType, ILevelUpInfo unitInfo)
        {
            gameObject.SetActive(isShow);
            if (!isShow)
            {
                return;
            }
            UI_SetUnitSprite.SetUnitIcon(m_unitIcon, unitType, unitInfo.UnitID, false);
            m_nameLabel.text = unitInfo.Name;
            m_levelLabel.text = UtilLocalization.GetDisplayName("Level") + ' ' + unitInfo.CurLevel;
            m_descriptionLabel.text = unitInfo.Description;
            m_spec.Show(true, UI_Specification.GenerateSpecificationDate(unitType, unitInfo, UIInfoType.Detail));
        }

        private void OnBackButton(GameObject go)
        {
            Show(false, UI_UnitType.None, null);
            if (m_backShow != null)
            {
                m_backShow(true);
            }
        }
    }
}
