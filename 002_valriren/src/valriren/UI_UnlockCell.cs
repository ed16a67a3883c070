/*
 * Shows one unit's icon: Show passes the sprite, unit type and id to UI_SetUnitSprite.SetUnitIcon,
 * with its last argument set to true.
 */
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// UnlockMsgBox 中的建筑的信息
    /// 图标
    /// </summary>
    public class UI_UnlockCell : MonoBehaviour
    {
        public UISprite m_icon;

        public UI_UnlockCell()
        { 
        }

        public void Show(UI_UnitType unitType, int id)
        {
            // 根据ID加载图标
            UI_SetUnitSprite.SetUnitIcon(m_icon, unitType, id, true);
        }
    }
}
