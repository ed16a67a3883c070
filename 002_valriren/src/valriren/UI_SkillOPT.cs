/*
 * Lets the player pick up to four skills for a PvP match. OnEnable draws the slots from
 * UI_PvpPrepare.Instance.selectedSkills and pads the rest with the blank icon. Each list button
 * calls SelectSkillIndex with a fixed index, which turns the clicked icon's sprite name back into
 * a SkillIDEnum and asks UI_PvpPrepare to store it. Sprite names and enum names are linked by
 * convention: the icon is "icon_" plus the part of the enum name after its first underscore.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    public class UI_SkillOPT : MonoBehaviour
    {
        const int MAX_SKILLSLOT = 4;
        const string BLANK = "icon_blank";
        public valriren.UI_PvpPrepare m_coreConfig;
        public UILabel m_uimp;
        public UISprite[] m_skillslot;
        public UISprite[] m_skilllist;

        /// <summary>
        /// The slot to fill, chosen by UI_PvpPrepare.SetSkillSelect through its ref argument.
        /// </summary>
        private int skillslotIndex;

        /// <summary>
        /// Gives the slot and its first child the same sprite name, then switches the slot's
        /// UIToggle on.
        /// </summary>
        void SetSlotSprite(string picname, int idx)
        {
            m_skillslot[idx].spriteName = picname;
            Transform skillicon = m_skillslot[idx].transform.GetChild(0);
            if (skillicon)
            {
                UISprite spr = skillicon.GetComponent<UISprite>();
                spr.spriteName = picname;
            }
            m_skillslot[idx].GetComponent<UIToggle>().value = true;
        }

        void OnEnable()
        {
            // If UI_PvpPrepare.Instance is absent, skills stays null and every slot is reset to
            // the blank icon.
            List<SkillIDEnum> skills = null;
            if (valriren.UI_PvpPrepare.Instance)       
                skills = valriren.UI_PvpPrepare.Instance.selectedSkills;

            // The number of slots drawn from the list, at most MAX_SKILLSLOT: seven selected
            // skills draw four slots, while two draw two slots and blank the other two.
            int n = (skills == null) ? 0 : ((skills.Count >= MAX_SKILLSLOT) ? MAX_SKILLSLOT : skills.Count);
            int k = 0;
            for (; k < n; ++k)
            {
                // A zero id becomes "blank", giving "icon_blank", the same as BLANK. An enum name
                // "Skill_X" yields "X" and the sprite "icon_X". A name without an underscore is
                // kept whole, because IndexOf returns -1 and Substring(0) is the full string.
                string spr = ((int)skills[k] != 0) ? ((SkillIDEnum)skills[k]).ToString() : "blank";
                int sc = spr.IndexOf("_");
                string pic = spr.Substring(sc + 1);
                SetSlotSprite("icon_" + pic, k);
            }

            for (; k < MAX_SKILLSLOT; ++k)          
                SetSlotSprite(BLANK, k);
        }

        void Start () {
        }

        void Update () {

        }

        void SelectSkillIndex(int idx)
        {
            // Reverses the OnEnable mapping: sprite "icon_X" gives "X" and parses as "Skill_X".
            // Enum.Parse throws if no such member exists.
            string spr = m_skilllist[idx].spriteName;
            int sc = spr.IndexOf("_");
            string nam = spr.Substring(sc + 1);
            SkillIDEnum skill = (SkillIDEnum)System.Enum.Parse(typeof(SkillIDEnum), "Skill_" + nam);
            // trigger a event to core game or core UI
            if (valriren.UI_PvpPrepare.Instance && valriren.UI_PvpPrepare.Instance.SetSkillSelect(ref skill, ref skillslotIndex))  // new selection
            {
                // A None result from the prepare screen redraws every slot from selectedSkills;
                // otherwise only the slot it chose gets the clicked sprite.
                if ((int)skill == (int)SkillIDEnum.None)    // toggle the none button to reset current skill setting.
                {
                    OnEnable();
                }
                else
                {
                    SetSlotSprite(spr, skillslotIndex);
                }
            }
        }

        void SelectSkillSlotIndex(int idx)
        {
        }

        /// <summary>
        /// Handlers for the ten list buttons; each index must fall within m_skilllist.
        /// </summary>
        public void OnSelSkill0()
        {
            SelectSkillIndex(0);
        }
        public void OnSelSkill1()
        {
            SelectSkillIndex(1);
        }
        public void OnSelSkill2()
        {
            SelectSkillIndex(2);
        }
        public void OnSelSkill3()
        {
            SelectSkillIndex(3);
        }
        public void OnSelSkill4()
        {
            SelectSkillIndex(4);
        }
        public void OnSelSkill5()
        {
            SelectSkillIndex(5);
        }
        public void OnSelSkill6()
        {
            SelectSkillIndex(6);
        }
        public void OnSelSkill7()
        {
            SelectSkillIndex(7);
        }
        public void OnSelSkill8()
        {
            SelectSkillIndex(8);
        }
        public void OnSelSkill9()
        {
            SelectSkillIndex(9);
        }

        // skillslot
        public void OnSelSkillSlot0()
        {
            SelectSkillSlotIndex(0);
        }
        public void OnSelSkillSlot1()
        {
            SelectSkillSlotIndex(1);
        }
        public void OnSelSkillSlot2()
        {
            SelectSkillSlotIndex(2);
        }
        public void OnSelSkillSlot3()
        {
            SelectSkillSlotIndex(3);
        }

        // confirm
        public void OnSkillOk()
        {
            // trigger a event to core game or UI
            if (valriren.UI_PvpPrepare.Instance)
                valriren.UI_PvpPrepare.Instance.OnBackToComdSelect();
        }
    }
}
