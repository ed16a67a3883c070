using UnityEngine;

namespace valriren
{
    /// <summary>
    /// The slots of the commanders chosen on the scout screen. The commander list adds and removes
    /// commanders here; CommanderNum counts the filled slots, and the battle can only be entered
    /// while it is above zero.
    /// </summary>
    public class UI_Scout_CommanderPanel : MonoBehaviour
    {
        /// <summary>
        /// One icon per slot; an empty slot hides its icon.
        /// </summary>
        public UISprite[] m_commanderIcons;
        public GameObject m_infoPanel;

        private static int s_commanderNum;
        private CommanderListItemData[] m_commanders;

        public static int CommanderNum
        {
            get { return s_commanderNum; }
        }

        void Awake()
        {
            s_commanderNum = 0;
            m_commanders = new CommanderListItemData[m_commanderIcons.Length];
            for (int i = 0; i < m_commanderIcons.Length; i++)
            {
                ShowSlot(i);
            }
        }

        void OnDestroy()
        {
            s_commanderNum = 0;
        }

        /// <summary>
        /// Puts the commander in the first free slot and returns that slot, or -1 when every slot
        /// that ScoutData allows is taken.
        /// </summary>
        public int AddCommander(CommanderListItemData data)
        {
            int max = Mathf.Min(m_commanders.Length, LevelSingleton<ScoutData>.Instance.maxLeaderCount);
            for (int i = 0; i < max; i++)
            {
                if (m_commanders[i] == null)
                {
                    m_commanders[i] = data;
                    s_commanderNum++;
                    ShowSlot(i);
                    return i;
                }
            }
            return -1;
        }

        public void RemoveCommander(int position)
        {
            if (m_commanders[position] != null)
            {
                m_commanders[position] = null;
                s_commanderNum--;
                ShowSlot(position);
            }
        }

        /// <summary>
        /// Closes the commander details that a slot may have opened.
        /// </summary>
        public void CancelSelect()
        {
            if (m_infoPanel)
            {
                m_infoPanel.SetActive(false);
            }
        }

        private void ShowSlot(int index)
        {
            CommanderListItemData data = m_commanders[index];
            m_commanderIcons[index].gameObject.SetActive(data != null);
            if (data != null)
            {
                m_commanderIcons[index].spriteName = data.CommanderIcon;
            }
        }
    }
}
