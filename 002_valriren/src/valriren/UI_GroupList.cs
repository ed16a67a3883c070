/*
 * Rebuilds the team-leader grid and the skill-slot row of the PvP preparation screen each time it
 * is enabled. Leaders from UI_PvpPrepare are written into existing grid children, and new children
 * are made from a prefab loaded once and shared across instances. Children beyond the list are
 * hidden and the table is repositioned. Skill icons come from the selected skill list, capped at
 * four slots with blanks filling the rest. OnGo passes the prepare screen's battle data and the
 * stored async PvP data to GameMgr to enter the battle on the main base defense map.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    public class UI_GroupList : MonoBehaviour
    {
        private const int MAX_SKILLSLOT = 4;
        public UITable m_grid;
        public UISprite[] m_skills;
        public GameObject m_TechR;
        public GameObject m_GoR;
            
        /// <summary>
        /// Static, so the asset load happens once and every list shares the result.
        /// </summary>
        private static GameObject m_Item_Prefab = null;
        private string Item_prefix = "Item_";


        void OnEnable()
        {
            InitUI();
        }

        public void InitUI()
        {
            InitLeaders();
            InitSkills();
        }

        public void OnSkillOPT()
        {
            if(UI_PvpPrepare.Instance)
            {
                UI_PvpPrepare.Instance.OnOpenSkillOPT();
            }
        }

        public void InitLeaders()
        {
            // Warms the shared prefab cache; the return value is not needed here.
            GetItemPrefab();
            int index = 0;
            if (UI_PvpPrepare.Instance)
            {
                AddItemsToGridUI(ref index, UI_PvpPrepare.Instance.leaders);
            }
        }

        public void InitSkills()
        {
            List<SkillIDEnum> skillList = null;
            if(UI_PvpPrepare.Instance)
            {
                skillList = UI_PvpPrepare.Instance.selectedSkills;
            }
            else
            {
                return;
            }

            int max = (skillList.Count >= MAX_SKILLSLOT) ? MAX_SKILLSLOT : skillList.Count;
            int i = 0;
            for (; i < max; i++)
            {
                // The icon name is the text after the first underscore of the enum name, so a name
                // "X_Y" maps to "icon_Y". With no underscore, IndexOf gives -1 and the whole name
                // is kept, so an empty entry becomes "icon_blank".
                string idStr = (skillList[i] != SkillIDEnum.empty) ? skillList[i].ToString() : "blank";
                int index = idStr.IndexOf("_");
                string iconStr = idStr.Substring(index + 1);
                this.m_skills[i].spriteName = "icon_" + iconStr;
            }

            for (; i < MAX_SKILLSLOT; i++)
            {
                this.m_skills[i].spriteName = "icon_blank";
            }
        }


        static GameObject GetItemPrefab()
        {
            if (m_Item_Prefab == null)
            {
                m_Item_Prefab = AssetsMgr.Load("UI/TeamItem") as GameObject;
            }
            return m_Item_Prefab;
        }
        void AddItemsToGridUI(ref int index, List<TeamLeader> list)
        {
            int i = 0;

            List<Transform> arr = this.m_grid.GetChildList();

            for (; i < list.Count; i++)
            {
                GameObject child = null;
                // Existing children are reused by position and reactivated, so reopening the
                // screen does not keep adding objects.
                if (index < arr.Count)
                {
                    child = arr[index].gameObject;
                    child.SetActive(true);
                }
                else
                {
                    child = NGUITools.AddChild(this.m_grid.gameObject, GetItemPrefab());
                    child.name = Item_prefix + index;
                }
                SetItemData(child, list[i], index);
                index++;
            }//for

            // index now equals the number of children in use; the rest are hidden.
            i = index;

            // The list is read again because children may have been added above.
            arr = this.m_grid.GetChildList();
            for (; i < arr.Count; i++)
            {
                Transform t = arr[i];
                t.gameObject.SetActive(false);
            }

            this.m_grid.Reposition();
        }

        // set data to unit item
        void SetItemData(GameObject _o, TeamLeader val, int index)
        {
            UI_GroupItem item = _o.GetComponent<UI_GroupItem>();
            if (item == null)
            {
                return;
            }
            item.InitItem(val, index);
        }

        public void OnGo()
        {
            PlayerBattleData pvpBattleData = UI_PvpPrepare.Instance.preBattleData;
            AsyncPvpData data = GameMgr.Data.asyncPvpData;
            GameMgr.EnterAsyncPvp(SiegeConfig.MainBaseDefenseMap, pvpBattleData, data);
        }
    }

}
