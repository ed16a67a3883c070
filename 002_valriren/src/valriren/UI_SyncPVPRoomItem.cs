/*
 * One row in the PvP room list. It shows the room number, host name, map name and player count,
 * and clicking it asks the UI_SyncPVPMaster singleton to join the room at this row's index.
 */
using UnityEngine;

namespace valriren
{
    public class UI_SyncPVPRoomItem : MonoBehaviour
    {
        [SerializeField]
        public UILabel m_roomIndexLabel;

        [SerializeField]
        public UILabel m_playerNameLable;

        [SerializeField]
        public UILabel m_mapNameLable;

        [SerializeField]
        public UILabel m_playerNumLable;

        private int m_index;
        /// <summary>
        /// Set by the room list to the room's position in the master's channel list.
        /// </summary>
        public int Index { get { return m_index; } set { m_index = value; } }

        void Awake()
        {
            // Requires a UIButton on the same object, whose click is wired here to the join call.
            UIButton button = gameObject.GetComponent<UIButton>();
            EventDelegate.Add(button.onClick, OnClickRoomItem);
        }
        private void OnClickRoomItem()
        {
            if(LevelSingleton<UI_SyncPVPMaster>.Instance)
            {
                LevelSingleton<UI_SyncPVPMaster>.Instance.OnJoinChannel(m_index);
            }
        }
        public void SetItem(string roomIndex, string playerName, string mapName, string playNum)
        {
            m_roomIndexLabel.text = roomIndex;
            m_playerNameLable.text = playerName;
            m_mapNameLable.text = mapName;
            m_playerNumLable.text = playNum;
        }
    }
}
