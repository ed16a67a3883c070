/*
 * Draws a coloured mask over a unit while a player skill that can target it is being aimed.
 * BindUnit parents the tip to the unit, caches the unit's GameObject and MeshRenderer through
 * AutoFit, then ShowMask colours and reveals the mask and records the skill that owns it. The Hide
 * overloads detach the tip and clear unit.skillTipUI, and the pooling manager checks that field to
 * decide whether to recycle the tip.
 */
using UnityEngine;

namespace valriren.UI
{
    public class UI_UnitSkillTip : MonoBehaviour
    {
        BaseUnit m_unit;
        Transform mCacheMaskTrans;
        PlayerSkill m_skill;
        GameObject m_unitGO;
        MeshRenderer m_render; 

        GameObject m_maskGO;
        tk2dSprite m_SelectMask;
		

        void Awake()
        {
            // Caching in Awake means the mask is found and hidden before any BindUnit call can
            // show it.
            CheckSelectMask();
        }

        public void Hide()
        {
            HideMask();

            if(m_unit)
            {
                m_unit.skillTipUI = null;
				transform.parent = null;
                m_unit = null;
            }
        }

        public void Hide(PlayerSkill skill)
        {
            // A tip owned by another skill is left untouched, so releasing one skill cannot clear
            // a mask shown for a different one; a null owner always passes.
            if (m_skill != null && m_skill != skill)
                return;

			HideMask();

            if (m_unit)
            {
                m_unit.skillTipUI = null;
				transform.parent = null;
				m_unit = null;
            }
        }

        void HandleOnSkillButtonPressed(PlayerSkill skill, bool toShow)
        {
            if (m_unit == null || skill == null)
                return;

            if (!toShow)
            {
                if (m_skill != null && m_skill != skill)
                    return;

                HideMask();
                return;
            }

            if (skill.IsTarget(m_unit.playerOwner))
            {
                ShowMask(skill);
            }
            else
            {
                HideMask();
            }
        }

        void SetSelectMask(Color c)
        { 			 
            if (m_SelectMask)
                m_SelectMask.color = c;
        }

        void ShowMask(PlayerSkill skill)
        {
			// These checks use the references cached by AutoFit; when the unit is inactive or not
			// rendered, the mask stays as it was and m_skill keeps its old value.
			if(m_unitGO==null || !m_unitGO.activeInHierarchy)
                return;

            if(m_render==null || !m_render.enabled)
                return;

            if (skill.IsFriend(m_unit.playerOwner))
            {
                SetSelectMask(Color.green);
            }
            else
            {
                SetSelectMask(Color.red);
            }

            if(m_maskGO)
                m_maskGO.SetActive(true);
			 
			m_skill = skill;
        }

        void HideMask()
        {
            if (m_maskGO)
                m_maskGO.SetActive(false);

            m_skill = null;
        }

        void CheckSelectMask()
        {
			if (m_SelectMask != null)
                return;

            m_SelectMask = UtilGO.GetComponentInChildren<tk2dSprite>(gameObject, "SkillTip");
            if (m_SelectMask)
            {
				mCacheMaskTrans = m_SelectMask.transform;
				m_maskGO =  m_SelectMask.gameObject;
			}
            HideMask();
        }

		void AutoFit(BaseUnit unit)
		{
			if(unit==null)
                return;

			if(m_SelectMask == null)
                return;

			m_unit = unit;
			if(m_unit)
			{
				m_unitGO = m_unit.gameObject;
			}
			if(m_unitGO)
                m_render = m_unitGO.GetComponent<MeshRenderer>();
			// Puts the mask back at zero relative to its parent, so the mask sits exactly where
			// BindUnit placed the tip.
			mCacheMaskTrans.localPosition = Vector2.zero;
		}

        public void BindUnit(BaseUnit unit, PlayerSkill skill)
        {
            m_unit = unit;
            if (unit)
            {
                transform.parent = unit.unitTransform;
                transform.localPosition = UnityEngine.Vector3.zero;

                // AutoFit must run before ShowMask, which returns early unless m_unitGO and
                // m_render have been set.
                AutoFit(unit);
                ShowMask(skill);

                // Set last; the manager rebinds this tip on the next show and checks this field
                // after Hide(skill).
                unit.skillTipUI = this;
            } 
        }
    }
}
