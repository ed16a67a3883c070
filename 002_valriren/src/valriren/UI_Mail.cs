using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    /// <summary>
    /// The mail window of the home land: one tab lists MailManager's mails, the other its notices,
    /// each as a UI_MailItem in the grid. It is loaded once and reused on later shows.
    /// </summary>
    public class UI_Mail : MonoBehaviour
    {
        private const string PrefabPath = "UI/MailUI35";
        private const string ItemPrefabPath = "UI/MailItem";

        public UIGrid m_grid;
        public UIToggle m_mailTab;
        public UIButton m_closeButton;

        private static UI_Mail s_instance;

        public static void Show(Transform parent, float zoffset)
        {
            if (s_instance == null)
            {
                s_instance = UtilGO.Load<UI_Mail>(PrefabPath);
            }
            s_instance.transform.parent = parent;
            s_instance.transform.localScale = Vector3.one;
            s_instance.transform.localPosition = new Vector3(0f, 0f, zoffset);
            s_instance.gameObject.SetActive(true);
            s_instance.Refresh();
        }

        void Awake()
        {
            EventDelegate.Add(m_mailTab.onChange, Refresh);
            EventDelegate.Add(m_closeButton.onClick, OnClose);
        }

        void OnDestroy()
        {
            EventDelegate.Remove(m_mailTab.onChange, Refresh);
            EventDelegate.Remove(m_closeButton.onClick, OnClose);
            s_instance = null;
        }

        /// <summary>
        /// Rebuilds the grid from the list of the tab that is on.
        /// </summary>
        private void Refresh()
        {
            MailManager manager = LevelSingleton<MailManager>.Instance;
            List<MailItem> items = m_mailTab.value ? manager.GetMails() : manager.GetNotices();
            UtilUI.ClearGrid(m_grid);
            foreach (MailItem item in items)
            {
                UI_MailItem ui = UtilUI.AddChild<UI_MailItem>(m_grid.gameObject, ItemPrefabPath);
                ui.SetID(item.id);
                ui.SetTime(item.Time);
                ui.SetTitle(item.Title);
                ui.SetText(item.Text);
                ui.SetLink(item.Link);
                ui.SetDiamond(item.DiamondCount);
                ui.SetCrystal(item.CrystalCount);
                ui.SetTitanium(item.TitaniumCount);
                ui.SetIron(item.IronCount);
                ui.SetUranium(item.UraniumCount);
                ui.SetReadMask(item.bRead);
            }
            m_grid.Reposition();
        }

        private void OnClose()
        {
            gameObject.SetActive(false);
        }
    }
}
