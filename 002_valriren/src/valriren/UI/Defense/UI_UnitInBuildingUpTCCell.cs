using UnityEngine;

namespace valriren.UI.Defense
{
    /// <summary>
    /// One cell of the tech center's upgrade info: a unit, trap or skill that the next tech center
    /// level lets the player research.
    /// </summary>
    public class UI_UnitInBuildingUpTCCell : MonoBehaviour
    {
        public UISprite m_icon;
        public UILabel m_nameLabel;

        public void Show(bool isShow, UI_UnitTypeAndID item)
        {
            gameObject.SetActive(isShow);
            if (!isShow)
            {
                return;
            }
            UI_SetUnitSprite.SetUnitIcon(m_icon, item.type, item.id, false);
            if (item.type == UI_UnitType.Skill)
            {
                m_nameLabel.text = UtilLocalization.GetDisplayName((SkillIDEnum)item.id);
            }
            else
            {
                m_nameLabel.text = UtilLocalization.GetDisplayName((UnitIDEnum)item.id);
            }
        }
    }
}
