using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// The research list of the tech center: one UI_UnitUpCell per entry of the chosen tab. The
    /// tabs are m_tabs[0] units, m_tabs[1] mines and m_tabs[2] skills.
    /// </summary>
    public class UI_TechCenter : MonoBehaviour
    {
        private const string CellPrefabPath = "UI/Defense/TechCenter/UI_UnitUpCell";

        public UI_TechCenterTab[] m_tabs;
        public Transform m_tGrid;
        public UIButton m_exitButton;

        private UI_TechCenterTab m_tab;
        private List<ILevelUpInfo> m_infos;

        void Awake()
        {
            UIEventListener.Get(m_exitButton.gameObject).onClick = OnExitButton;
            foreach (UI_TechCenterTab tab in m_tabs)
            {
                UIEventListener.Get(tab.gameObject).onClick = OnTabButton;
            }
        }

        /// <summary>
        /// Showing again keeps the tab and list of the last show.
        /// </summary>
        public void Show(bool isShow)
        {
            Show(isShow, null, null);
        }

        /// <summary>
        /// A null tab or list keeps the one of the last show. Grid children are reused in order,
        /// missing ones are loaded and extra ones destroyed.
        /// </summary>
        public void Show(bool isShow, UI_TechCenterTab tab, List<ILevelUpInfo> infos)
        {
            gameObject.SetActive(isShow);
            if (!isShow)
            {
                return;
            }
            if (tab != null)
            {
                m_tab = tab;
            }
            if (infos != null)
            {
                m_infos = infos;
            }

            int curCount = m_tGrid.childCount;
            int i = 0;
            for (; i < m_infos.Count; ++i)
            {
                UI_UnitUpCell cell;
                if (i < curCount)
                {
                    cell = m_tGrid.GetChild(i).GetComponent<UI_UnitUpCell>();
                }
                else
                {
                    cell = UtilUI.AddChild<UI_UnitUpCell>(m_tGrid, CellPrefabPath);
                    // Each cell saves its own original colours, before any greying.
                    cell.SaveOriginalColors();
                }
                cell.Show(true, m_tab, m_infos[i]);
            }

            List<Transform> removeTransforms = new List<Transform>();
            for (; i < curCount; ++i)
            {
                removeTransforms.Add(m_tGrid.GetChild(i));
            }
            foreach (Transform t in removeTransforms)
            {
                Destroy(t.gameObject);
            }

            UIGrid grid = m_tGrid.GetComponent<UIGrid>();
            grid.enabled = true;
            grid.Reposition();
        }

        private void OnTabButton(GameObject go)
        {
            UI_TechCenterTab tab = go.GetComponent<UI_TechCenterTab>();
            Show(true, tab, TechCenterCtrller.Instance.GetLevelUpInfos(tab.Type));
        }

        private void OnExitButton(GameObject go)
        {
            TechCenterCtrller.Instance.Close();
        }
    }
}
