/*
 * Manages the battle report window: a tab toggle, a grid of UI_NotificationItem rows and a close
 * button. Button and tab events are passed on to the OnClose and OnTabChanged actions set by the
 * owner. ResetItems sizes the grid to the row count the owner needs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// The window of NotificationUI: a tab that switches between defence and attack reports, a
    /// grid of UI_NotificationItem rows and a close button.
    /// </summary>
    public class UI_Notification : MonoBehaviour
    {
        private const string ItemPrefabPath = "UI/Defense/NotificationItem";

        public UIToggle m_defenceTab;
        public UIGrid m_grid;
        public UIButton m_closeButton;

        /// <summary>
        /// Either action may stay null; the handlers check before calling.
        /// </summary>
        public Action OnClose;
        public Action OnTabChanged;

        public bool IsDefenceShown
        {
            get { return m_defenceTab.value; }
        }

        void Awake()
        {
            EventDelegate.Add(m_closeButton.onClick, HandleClose);
            EventDelegate.Add(m_defenceTab.onChange, HandleTabChanged);
        }

        void OnDestroy()
        {
            EventDelegate.Remove(m_closeButton.onClick, HandleClose);
            EventDelegate.Remove(m_defenceTab.onChange, HandleTabChanged);
        }

        /// <summary>
        /// Returns count rows, reusing the grid's rows in order and destroying the extra ones.
        /// </summary>
        public List<UI_NotificationItem> ResetItems(int count)
        {
            // Example: with 3 rows in the grid, count 5 reuses rows 0 to 2 and adds 2 more; count
            // 1 reuses row 0 and removes rows 1 and 2. Count 0 returns an empty list and removes
            // every row.
            List<Transform> children = m_grid.GetChildList();
            List<UI_NotificationItem> items = new List<UI_NotificationItem>();
            for (int i = 0; i < count; i++)
            {
                if (i < children.Count)
                {
                    items.Add(children[i].GetComponent<UI_NotificationItem>());
                }
                else
                {
                    items.Add(UtilUI.AddChild<UI_NotificationItem>(m_grid.gameObject, ItemPrefabPath));
                }
            }
            for (int i = count; i < children.Count; i++)
            {
                // Destroy only takes effect at the end of the frame, so the row is deactivated now
                // to leave the screen at once.
                children[i].gameObject.SetActive(false);
                Destroy(children[i].gameObject);
            }
            m_grid.Reposition();
            return items;
        }

        private void HandleClose()
        {
            if (OnClose != null)
            {
                OnClose();
            }
        }

        private void HandleTabChanged()
        {
            if (OnTabChanged != null)
            {
                OnTabChanged();
            }
        }
    }
}
