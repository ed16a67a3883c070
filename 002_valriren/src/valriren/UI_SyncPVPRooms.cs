/*
 * Lobby panel of the synchronous PvP flow. It registers itself with the UI_SyncPVPMaster
 * singleton, rebuilds its scroll grid from each channel list the master reports, and passes the
 * create and exit buttons back to the master.
 */
using UnityEngine;

namespace valriren
{
    public class UI_SyncPVPRooms : MonoBehaviour
    {
        private const string m_NoRoomTip = "No room, tap button [CREATE].";
        [SerializeField]
        public GameObject m_ScrollViewGrid;

        [SerializeField]
        public UILabel m_ItemTitle;

        void Awake()
        {
            LevelSingleton<UI_SyncPVPMaster>.Instance.m_UI_SyncPVPRooms = this;
        }
        public void OnRoomListChange(UI_SyncPVPMaster.ChannelInfo[] channels)
        {
            // Old rows are always destroyed. With an empty list, the grid is simply left empty.
            NGUITools.DestroyChildren(m_ScrollViewGrid.transform);
            if (channels.Length > 0)
            { 
                int index = 0;
                foreach (var v in channels)
                {
                    GameObject prefab = UtilGO.Load("UI/SyncPVP/ScrollItem");
                    if (prefab)
                    {
                        // Rows are numbered from 1 for display, while Index keeps the zero-based
                        // position used for joining. The map name is built from that number, and
                        // the player count is fixed text.
                        prefab.name = "scrollItem_" + index.ToString();

                        UI_SyncPVPRoomItem roomItem = prefab.GetComponent<UI_SyncPVPRoomItem>();
                        roomItem.Index = index;
                        int roomNumber = index + 1;
                        roomItem.SetItem(roomNumber.ToString(), v.host_playername, "分基地" + roomNumber.ToString(), "1/2");
                        if (m_ScrollViewGrid)
                        {
                            prefab.transform.SetParent(m_ScrollViewGrid.transform);
                            prefab.transform.localScale = Vector3.one;
                        }
                        index += 1;
                    }
                }

                // Re-enabling and repositioning the grid lays the new rows out.
                m_ScrollViewGrid.GetComponent<UIGrid>().enabled = true;
                m_ScrollViewGrid.GetComponent<UIGrid>().Reposition();
            }
                
        }
        public void OnBtnCreate(GameObject button)
        {
            if (LevelSingleton<UI_SyncPVPMaster>.Instance)
            {
                LevelSingleton<UI_SyncPVPMaster>.Instance.OnHostCreateGame();
            }
        }
        public void OnBtnExit()
        { 
            if (LevelSingleton<UI_SyncPVPMaster>.Instance)
            {
                LevelSingleton<UI_SyncPVPMaster>.Instance.OnExitPvpMenu();
            }
            // The menu is entered even when no master exists.
            GameMgr.EnterEarthMemu(true);
        }
    }
}
