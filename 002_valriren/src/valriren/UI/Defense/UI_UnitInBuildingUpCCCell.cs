using UnityEngine;

namespace valriren.UI.Defense
{
    /// <summary>
    /// One cell of the command center's upgrade info: a building that the next level unlocks and
    /// how many of it may be built.
    /// </summary>
    public class UI_UnitInBuildingUpCCCell : MonoBehaviour
    {
        public UISprite m_icon;
        public UILabel m_nameLabel;
        public UILabel m_countLabel;

        public void Show(bool isShow, BuildingUnlockItem item)
        {
            gameObject.SetActive(isShow);
            if (!isShow)
            {
                return;
            }
            UI_SetUnitSprite.SetUnitIcon(m_icon, UI_UnitType.Building, (int)item.ID, false);
            m_nameLabel.text = UtilLocalization.GetDisplayName(item.ID);
            m_countLabel.text = "x" + item.Count;
        }
    }
}
