/*
 * Keeps a badge on a button showing how many battle reports are unread. Awake wires the click
 * handler, hides the badge and registers OnUnreadMsgChanged with the NotificationMgr singleton,
 * which pushes new counts. Start then seeds the per-type replay cache. Replay list responses go
 * through CachedListReplays, which stores a non-empty list, re-enables the button and may raise
 * the count from the manager. DisplayTip turns the count into badge text, or hides the badge at
 * zero or below. Clicking refreshes and opens the notification UI and hides the badge.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using valriren.GameServer;
using valriren.GameServer.Models;

namespace valriren.UI.Defense
{
    /// <summary>
    /// 战报按钮
    /// </summary>
    public class UI_BattleLogButton : MonoBehaviour
    {
        public UILabel m_battleLogLabel;
        public UIButton m_button;
        public GameObject m_tipGO;

        private int mUnRead = 0;
        /// <summary>
        /// One cached replay list per replay type; both keys start as null until a non-empty
        /// response arrives.
        /// </summary>
        private Dictionary<ReplayType, List<ReplayInfo>> mReplays = new Dictionary<ReplayType, List<ReplayInfo>>();

        void Awake()
        {
			EventDelegate.Add(m_button.onClick, OnBattleLog);
            DisplayTip(0);
            NotificationMgr.GetInstance().SetUnreadMsgChangedCallBack(OnUnreadMsgChanged);
        }

        void Start()
        {
            mReplays.Add(ReplayType.Defense, null);
            mReplays.Add(ReplayType.Attack, null);

            mUnRead = 0;
        }

        private void HandleOnAttackListReplays(ListReplaysResponse data)
        {
            CachedListReplays(data, ReplayType.Attack); 
        }

        private void HandleOnDefenseListReplays(ListReplaysResponse data)
        {
            CachedListReplays(data, ReplayType.Defense);
        }

        private void OnUnreadMsgChanged(int unreadCount)
        {
            // Redraws only when the pushed count differs from the one already held.
            if (mUnRead != unreadCount)
            {
                mUnRead = unreadCount;
                DisplayTip(mUnRead);
            }
        }

        private void CachedListReplays(ListReplaysResponse data, ReplayType rt)
        {
            if (data.replays != null && data.replays.Count > 0)
            {
                mReplays[rt] = data.replays;
                CheckUnread(data.replays);
                m_button.disabled = false;
            }
            else
            {
                // An empty or missing list leaves the count alone, except that a negative value is
                // lifted to zero.
                mUnRead = Mathf.Max(mUnRead, 0);
            }

            DisplayTip(mUnRead);
        }

		void OnDestroy()
		{
            EventDelegate.Remove(m_button.onClick, OnBattleLog);
            mReplays = null;
        }

        private void OnBattleLog()
        {
            UniLog.Log("OnBattleLog");

            NotificationMgr.GetInstance().RefreshData();
            NotificationMgr.GetInstance().InitUI();
            // Hides the badge at once; mUnRead itself keeps its value.
            DisplayTip(0);
        }

        private void CheckUnread(List<ReplayInfo> items)
        {
            NotificationMgr data = NotificationMgr.GetInstance();
            data.RefreshData();
            int unRead = data.UnReadCount;

            // Taking the larger value means this path can raise the count but never lower it; for
            // example, a held 3 and a manager count of 1 keep 3.
            mUnRead = Mathf.Max(mUnRead, unRead);
        }

        //战报
        private void DisplayTip(int n)
        {
            // Zero or negative hides the badge without touching the label, so the last number
            // stays in the hidden label.
            if (n <= 0)
            {
                if (m_tipGO.activeSelf)
                {
                    m_tipGO.SetActive(false);
                }
            }
            else
            {
                m_battleLogLabel.text = n.ToString();

                if (!m_tipGO.activeSelf)
                {
                    m_tipGO.SetActive(true);
                }
            }
        }
    }
}
