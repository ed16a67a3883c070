using UnityEngine;

namespace valriren
{
    /// <summary>
    /// The player skills offered on the scout screen: one toggle per skill, named after the
    /// SkillIDEnum it picks; turning a toggle on or off selects or drops that skill in ScoutData.
    /// </summary>
    public class UI_Scout_SkillPanel : MonoBehaviour
    {
        public UIToggle[] m_skillToggles;
        public GameObject m_infoPanel;

        void Awake()
        {
            foreach (UIToggle toggle in m_skillToggles)
            {
                EventDelegate.Add(toggle.onChange, OnSkillToggle);
            }
        }

        void Start()
        {
            ScoutData scoutData = LevelSingleton<ScoutData>.Instance;
            foreach (UIToggle toggle in m_skillToggles)
            {
                SkillIDEnum skill = SkillOf(toggle);
                // Skills the level locks cannot be taken.
                toggle.gameObject.SetActive(!scoutData.LevelLockSkills.Contains(skill));
                toggle.value = scoutData.IsSkillSelected(skill);
            }
        }

        void OnDestroy()
        {
            foreach (UIToggle toggle in m_skillToggles)
            {
                EventDelegate.Remove(toggle.onChange, OnSkillToggle);
            }
        }

        /// <summary>
        /// Closes the skill details that a toggle may have opened.
        /// </summary>
        public void CancelSelect()
        {
            if (m_infoPanel)
            {
                m_infoPanel.SetActive(false);
            }
        }

        /// <summary>
        /// ScoutData ignores a skill past maxSkillCount, so the toggle is turned back off then.
        /// </summary>
        private void OnSkillToggle()
        {
            UIToggle toggle = UIToggle.current;
            SkillIDEnum skill = SkillOf(toggle);
            ScoutData scoutData = LevelSingleton<ScoutData>.Instance;
            scoutData.SelectSkill(skill, toggle.value);
            if (toggle.value && !scoutData.IsSkillSelected(skill))
            {
                toggle.value = false;
            }
        }

        private static SkillIDEnum SkillOf(UIToggle toggle)
        {
            return UtilConvert.ToEnum<SkillIDEnum>(toggle.name);
        }
    }
}
