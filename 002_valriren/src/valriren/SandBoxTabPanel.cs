/*
 * Builds a sandbox list that switches between tabs. InitListData, called from the base list's
 * start, builds unit, skill and menu item lists once from the sandbox data. dataList hands the
 * wrap list whichever one listMode selects. SetListTab picks the mode from the clicked tab
 * object's name, then reloads the list.
 */
using UnityEngine;
using valriren.UI.Framework;

public class UI_SandBoxTabData : MonoBehaviour
{
    public valriren.UI_SandBoxItemList.ListMode listMode;
}

namespace valriren
{
    public class UI_SandBoxItemList : UI_SandBoxBaseList
    {
        public enum ListMode 
        {
            Menu,
            Unit,
            Skill,
        }

        public ListMode listMode = ListMode.Unit; 

        /// <summary>
        /// Returns null for a mode with no list, and Count then reports 0.
        /// </summary>
        protected override System.Collections.Generic.List<SandBoxBaseItemData> dataList
        {
            get
            {
                switch (listMode)
                {
                    case ListMode.Menu: return m_menuItemDataList;
                    case ListMode.Unit: return m_unitItemDataList;
                    case ListMode.Skill: return m_skillItemDataList;
                }
                return null;
            }
        }

        protected System.Collections.Generic.List<SandBoxBaseItemData> m_unitItemDataList;
        protected System.Collections.Generic.List<SandBoxBaseItemData> m_skillItemDataList;
        protected System.Collections.Generic.List<SandBoxBaseItemData> m_menuItemDataList;

        protected override void InitListData()
        {
            // When the controller or data is missing, all three lists stay null and the list shows
            // nothing.
            if (sandBoxController == null || data == null)
            {
                return;
            }

            m_unitItemDataList = new System.Collections.Generic.List<SandBoxBaseItemData>();
            foreach (UnitIDEnum id in data.availableUnits)
            {
                m_unitItemDataList.Add(new SandBoxUnitItemData(id));
            }

            m_skillItemDataList = new System.Collections.Generic.List<SandBoxBaseItemData>();
            foreach (SkillIDEnum id in data.availableSkills)
            {
                m_skillItemDataList.Add(new SandBoxSkillItemData(id));
            }

            m_menuItemDataList = new System.Collections.Generic.List<SandBoxBaseItemData>();
            // The control tab gets a pause/resume toggle and an exit entry, both bound to
            // controller methods.
            m_menuItemDataList.Add(new SandBoxMenuItemData("暂停/继续", "icon_blank", sandBoxController.SwitchPause));
            m_menuItemDataList.Add(new SandBoxMenuItemData("退出", "icon_blank",  sandBoxController.QuitSandBox));
        }

        public void SetListTab(GameObject go)
        {
            if (go == null)
            {
                return;
            }
            // A name matching none of the three tabs keeps the current mode, yet the list is still
            // refreshed.
            if (go.name=="Control")
            listMode = ListMode.Menu;
            
            if (go.name == "Unit")
                listMode = ListMode.Unit;
   
            if (go.name == "Skill")
                listMode = ListMode.Skill;

            RefreshList();
        }
    }
}
