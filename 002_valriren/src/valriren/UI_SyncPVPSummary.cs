/*
 * Win or lose screen after a synchronous PvP battle. It is loaded once and kept as a static
 * instance, then placed under the given parent or the scene's UIRoot. Its exit button resumes the
 * game, leaves the network channel and returns to the prepare system.
 */
using UnityEngine;

namespace valriren
{
    public class UI_SyncPVPSummary : MonoBehaviour
    {
        [SerializeField]
        public GameObject m_win;

        [SerializeField]
        public GameObject m_fail;

        private static UI_SyncPVPSummary m_Instance;
        private static UI_SyncPVPSummary instance
        {
            get
            {
                if (m_Instance == null)
                {
                    // Loaded on first use only, so later Show calls reuse the same screen.
                    m_Instance = UtilGO.Load<UI_SyncPVPSummary>("UI/syncPVPSummary");
                }
                return m_Instance;
            }
        }

        public static void Show(Transform parent = null, bool update = true)
        {
            // With no parent given, the screen goes under the first UIRoot found in the scene.
            parent = !parent ? Transform.FindObjectOfType<UIRoot>().transform : parent;
            UI_SyncPVPSummary summary = instance; if (summary == null) return;
            summary.transform.parent = parent;
            summary.transform.localScale = Vector3.one;
            summary.transform.localPosition = Vector3.zero;
            summary.gameObject.SetActive(true);
            // Only GameWin shows the win view; any other game state shows the fail view.
            if (GameMgr.gameState == GameState.GameWin)
            {
                summary.showWin();
            }
            else
            {
                summary.showFail();
            }
        }
        public void showWin()
        {
            m_win.SetActive(true);
            m_fail.SetActive(false);
        }
        public void showFail()
        {
            m_win.SetActive(false);
            m_fail.SetActive(true);
        }

        public void OnExit()
        {
            // Resumes the game first, then leaves the room, so no stale channel remains when the
            // prepare system is entered.
            GameMgr.GameResume();
            if (TNManager.isInChannel)
            {
                // Leave the channel
                TNManager.LeaveChannel();
            }
            GameMgr.SwitchSys(new PrepareSysPara());
        }
    }
}
