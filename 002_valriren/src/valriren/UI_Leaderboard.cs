using UnityEngine;

namespace valriren
{
    /// <summary>
    /// The ranking window that LeaderboardManager creates under the home land UI. Show fills the
    /// list from the manager's player list once the server has answered.
    /// </summary>
    public class UI_Leaderboard : MonoBehaviour
    {
        public UI_Leaderboard_PlayerList m_playerList;
        public UIButton m_closeButton;

        void Awake()
        {
            EventDelegate.Add(m_closeButton.onClick, OnClose);
        }

        void OnDestroy()
        {
            EventDelegate.Remove(m_closeButton.onClick, OnClose);
        }

        public void Show()
        {
            gameObject.SetActive(true);
            m_playerList.RefreshData();
        }

        private void OnClose()
        {
            LevelSingleton<LeaderboardManager>.Instance.HideLeaderboard();
        }
    }
}
