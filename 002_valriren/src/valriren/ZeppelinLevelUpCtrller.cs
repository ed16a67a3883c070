using UnityEngine;

namespace valriren
{
    /// <summary>
    /// The airship screen: shows the airship's level and what it allows, the number of teams and
    /// player skills taken into battle and the energy a battle starts with.
    /// </summary>
    public class ZeppelinLevelUpCtrller : MonoBehaviour
    {
        public UILabel m_levelLabel;
        public UILabel m_teamCountLabel;
        public UILabel m_skillCountLabel;
        public UILabel m_energyLabel;

        public ZeppelinLevelUpData m_data;

        public void SetData(ZeppelinLevelUpData data)
        {
            m_data = data;
            m_levelLabel.text = UtilLocalization.GetDisplayName("Level") + ' ' + data.CurLevel;
            m_teamCountLabel.text = data.MaxTeamCount.ToString();
            m_skillCountLabel.text = data.MaxPlayerSkillCount.ToString();
            m_energyLabel.text = data.InitEnergy.ToString();
        }
    }
}
