/*
 * A settings panel with group and skill sub-panels. Both are hidden each time it is enabled,
 * OpenGroupSetting opens one of them by flag, and onBack returns to PvP command selection.
 */
using UnityEngine;

namespace valriren
{
    public class UI_DemoOpts : MonoBehaviour
    {

        public GameObject m_skill;
        public GameObject m_group;


        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void OnEnable()
        {
            m_group.SetActive(false);
            m_skill.SetActive(false);
        }

        /// <summary>
        /// True opens the group panel and false opens the skill panel; the other panel is left as
        /// it is.
        /// </summary>
        public void OpenGroupSetting(bool val)
        {
            if (val)
            {
                m_group.SetActive(true);
            }
            else
            {
                m_skill.SetActive(true);
            }
        }

        public void onBack() {
            // Acts only while the PvP preparation screen exists.
            if (UI_PvpPrepare.Instance) {//回到pvp
                UI_PvpPrepare.Instance.OnBackToComdSelect();
            }
        }
    }
}
