using System;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// One battle report row: its title, the enemy's level, the medals and diamonds it brought,
    /// whether it was read, and a replay button shown when the battle has a replay. Clicking the
    /// row marks it read.
    /// </summary>
    public class UI_NotificationItem : MonoBehaviour
    {
        public UILabel m_titleLabel;
        public UILabel m_levelLabel;
        public UILabel m_cupLabel;
        public UILabel m_diamondLabel;
        public UISprite m_unreadSprite;
        public UIButton m_replayButton;

        private Action m_onRead;
        private Action m_onReplay;

        void Awake()
        {
            UIEventListener.Get(gameObject).onClick = OnRowClick;
            UIEventListener.Get(m_replayButton.gameObject).onClick = OnReplayClick;
        }

        public void Show(ReplayNofitication msg, Action onRead, Action onReplay)
        {
            m_onRead = onRead;
            m_onReplay = onReplay;
            m_titleLabel.text = msg.MsgTitle;
            m_levelLabel.text = msg.EnemyLevel.ToString();
            m_cupLabel.text = msg.CupCount.ToString();
            m_diamondLabel.text = msg.RewardDiamond.ToString();
            m_unreadSprite.gameObject.SetActive(!msg.HasRead);
            m_replayButton.gameObject.SetActive(msg.HasReplay);
            gameObject.SetActive(true);
        }

        private void OnRowClick(GameObject go)
        {
            m_onRead();
        }

        private void OnReplayClick(GameObject go)
        {
            m_onReplay();
        }
    }
}
