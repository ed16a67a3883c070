/*
 * Each frame, sizes two box colliders to the number of UI_SkillBtn and UI_UnitBtn children,
 * picking preset bounds for each count. The class is marked obsolete as an error, so any code that
 * references it fails to compile.
 */
using UnityEngine;

namespace valriren.UI
{
    [System.Obsolete("Player's buttons area Collider has been deprecated", true)]
    public class UI_SkillUnitPanel : MonoBehaviour
    {

        public BoxColliderItem m_skill;
        public BoxColliderItem m_unit;
		
        void Start()
        {
        }
	
        void Update()
        {
            UI_SkillBtn[] skillBtns = this.GetComponentsInChildren<UI_SkillBtn>();
            m_skill.Fit(skillBtns != null ? skillBtns.Length : 0);

            UI_UnitBtn[] unitBtns = this.GetComponentsInChildren<UI_UnitBtn>();
            m_unit.Fit(unitBtns != null ? unitBtns.Length : 0);
        }
    }

    [System.Serializable]
    public class BoxColliderItem
    {
        public BoxCollider m_BoxCollider;
        public BoxColliderBounds[] m_bounds;

        public void Fit(int n)
        {
            if (n <= 0)
            {
                m_BoxCollider.center = Vector3.zero;
                m_BoxCollider.size = Vector3.zero;
                return;
            }
            // The bounds index is the count minus one, clamped to the array: with two presets,
            // three buttons use index 1. A count of zero collapses the collider to zero size.
            int k = Mathf.Clamp(n - 1, 0, m_bounds.Length - 1);
            m_BoxCollider.center = m_bounds[k].center;
            m_BoxCollider.size = m_bounds[k].size;
        }
    }

}
