/*
 * Resets the unit handbook and then the skill handbook; both fields must be assigned.
 */
namespace valriren
{
    using UnityEngine;

    public class UI_PanelHandbook : MonoBehaviour
    {
        public UI_UnitHandbook m_unitHandbook;
        public UI_SkillHandbook m_skillHandbook;

        public void Reset()
        {
            this.m_unitHandbook.Reset();
            this.m_skillHandbook.Reset();
        }
    }
}
