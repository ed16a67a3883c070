/*
 * Shows one unit entry in the UI: Show sets the icon and count label and then activates the
 * object, while Hide deactivates it.
 */
using UnityEngine;

namespace valriren
{
    public class UI_DB_OutpostUnitItem : MonoBehaviour
    {
        //==================== Declaration
        #region param

        public UISprite m_iconSprite;
        public UILabel m_valueLabel;

        #endregion


        //==================== Method
        #region core

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        //显示
        public void Show(UnitIDEnum id, int i)
        {
            // ToString gives the enum member's name, so the atlas needs a sprite with exactly that
            // name.
            m_iconSprite.spriteName = id.ToString();
            m_valueLabel.text = i.ToString();

            gameObject.SetActive(true);
        }

        #endregion
    }
}
