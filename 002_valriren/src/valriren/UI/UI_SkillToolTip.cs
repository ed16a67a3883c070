/*
 * Shows a tooltip for the skill whose button is pressed, listening to
 * UI_SkillBtn.OnSkillButtonPressed from Start until OnDestroy. A press stores the skill and fills
 * the title and description with its localized name and text, and a release hides the tooltip.
 * Show and Hide are coroutines started by name, so the string form of StopCoroutine can cancel a
 * running one before the next starts.
 */
using UnityEngine;
using System.Collections;

namespace valriren.UI
{
	public class UI_SkillToolTip : MonoBehaviour
	{
		private PlayerSkill m_skill;

		public GameObject m_toolTip;
		public UILabel m_titleLabel;
		public UILabel m_descLabel;
		Transform mCacheTipTrans;
		void Awake()
		{
			if(m_toolTip)
			{
				mCacheTipTrans = m_toolTip.transform;
				m_toolTip.SetActive(false);
			}
		}
		// Use this for initialization
		void Start ()
		{
			UI_SkillBtn.OnSkillButtonPressed += HandleOnSkillButtonPressed;
		}

		void OnDestroy()
		{
			UI_SkillBtn.OnSkillButtonPressed -= HandleOnSkillButtonPressed;
			StopCoroutine("Show");
			StopCoroutine("Hide");
		}

        private void HandleOnSkillButtonPressed(PlayerSkill skill, bool toShow)
        {
            if (skill == null) return;

            if (toShow == false)
            {
                // A release for a skill other than the one shown is ignored, so releasing an old
                // button does not hide the tooltip of a newer press.
                if (m_skill != null && m_skill != skill)
                    return;
                else
                    m_skill = null;

                this.ShowToolTip(false);
            }
            else
            {
                m_skill = skill;
				ShowToolTip(true
				            , UtilLocalization.GetDisplayName(m_skill.id)
				            , UtilLocalization.GetDisplayDesc(m_skill.id));
            }
		}

		void ShowToolTip(bool toShow, string title = null, string desc = null)
		{
			// On hide, both labels are cleared to null, because title and desc default to null.
			m_titleLabel.text = title;
			m_descLabel.text = desc;
			if(toShow)
			{
				StopCoroutine("Show");
                StopCoroutine("Hide");
				StartCoroutine("Show");
			}
			else
			{
				StopCoroutine ("Show");
                StopCoroutine("Hide");
				StartCoroutine ("Hide");
			}
		}

        IEnumerator Hide()
        {
            iTween.ScaleTo(m_toolTip, UI_iTween.HashX(new object[] { "scale", Vector3.zero, "time", 0.2f }));
            yield return new WaitForSeconds(0.2f);
            m_toolTip.SetActive(false);
        }

        IEnumerator Show()
        {
            // Skills that target friends get a green title; all others get a red one.
            if (m_skill.targetCamp == CampRelationShip.Friend)
                m_titleLabel.color = Color.green;
            else
                m_titleLabel.color = Color.red;
            // If the tooltip is already open, it first shrinks for 0.1 s, then pops back open from
            // zero scale over 0.2 s.
            if (m_toolTip.activeSelf == true)
            {
                iTween.ScaleTo(m_toolTip, UI_iTween.HashX(new object[] { "scale", Vector3.zero, "time", 0.1f }));
                yield return new WaitForSeconds(0.1f);
            }
            mCacheTipTrans.localScale = Vector3.zero;
            m_toolTip.SetActive(true);
            iTween.ScaleTo(m_toolTip, UI_iTween.HashX(new object[] { "scale", Vector3.one, "time", 0.2f }));
        }
	}
}
