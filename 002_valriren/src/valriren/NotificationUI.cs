using System.Collections.Generic;

namespace valriren
{
    /// <summary>
    /// The battle report window of the home land, driven by NotificationMgr: it lists the defence
    /// or the attack reports of NofiticationData and passes the player's clicks back through
    /// INotificationCallBack, by the report's index in its list.
    /// </summary>
    public class NotificationUI
    {
        private const string PrefabPath = "UI/Defense/Notification";

        private NofiticationData m_data;
        private INotificationCallBack m_callBack;
        private UI_Notification m_window;

        public NotificationUI(NofiticationData data, INotificationCallBack callBack)
        {
            m_data = data;
            m_callBack = callBack;
            m_window = UtilUI.AddChild<UI_Notification>(UI_Defense.Instance.transform, PrefabPath);
            m_window.OnClose = m_callBack.Quit;
            m_window.OnTabChanged = Refresh;
        }

        /// <summary>
        /// Showing rebuilds the list, so it reflects the data refreshed before.
        /// </summary>
        public void SetEnable(bool enable)
        {
            m_window.gameObject.SetActive(enable);
            if (enable)
            {
                Refresh();
            }
        }

        public void Destroy()
        {
            UnityEngine.Object.Destroy(m_window.gameObject);
            m_window = null;
        }

        private void Refresh()
        {
            bool defence = m_window.IsDefenceShown;
            List<ReplayNofitication> list = defence ? m_data.m_defenceReplays : m_data.m_attackReplays;
            List<UI_NotificationItem> items = m_window.ResetItems(list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                int index = i;
                if (defence)
                {
                    items[i].Show(list[i], () => OnRead(true, index), () => m_callBack.DisplayDefendReplay(index));
                }
                else
                {
                    items[i].Show(list[i], () => OnRead(false, index), () => m_callBack.DisplayAttackReplay(index));
                }
            }
        }

        private void OnRead(bool defence, int index)
        {
            if (defence)
            {
                m_callBack.ReadDefendReplay(index);
            }
            else
            {
                m_callBack.ReadAttackReplay(index);
            }
            Refresh();
        }
    }
}
