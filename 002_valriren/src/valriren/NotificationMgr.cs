/*
 * Singleton that owns the notification data and its UI, and answers the UI's row actions through
 * INotificationCallBack. Read actions first mark the shared message read locally. They then send a
 * ReadBattleMessageRequest, and its response applies the server balance. Display actions download
 * and play the row's replay, showing alert tips on failure. InitUI builds the UI on first use and
 * re-enables it later. Quit only hides the UI, while Destroy drops it so the next InitUI builds it
 * again.
 */
using valriren.GameServer.Models;
using valriren.GameServer;
using valriren.UI.Framework;
using valriren;
using ZenneRex.GameServerSDK;
using System;

namespace valriren
{
	public class NotificationMgr : INotificationCallBack
	{
	    private NofiticationData m_data;
	    private NotificationUI m_ui;
	    private UnreadMsgChangedDelegate m_unreadMsgChangedCallBack;

	    private static NotificationMgr m_instance;
	    private NotificationMgr()
	    {
	        m_data = new NofiticationData();
	        m_ui = null;
	    }
		
	    void INotificationCallBack.ReadAttackReplay(int i)
	    {
	        if (i < m_data.m_attackReplays.Count)
	        {
	            // Attack reads are sent every time, even for rows already read.
	            m_data.m_attackReplays[i].SetRead();
	            ReadMsgReq(m_data.m_attackReplays[i].MsgID, true);
	        }
	    }

	    void INotificationCallBack.DisplayAttackReplay(int i)
	    {
	        if (i < m_data.m_attackReplays.Count)
	        {
	            var id = m_data.m_attackReplays[i].ReplayID;
	            if (!string.IsNullOrEmpty(id))
	            {
	                // An empty replay ID skips the download.
	                ReplayManager.DownloadAndPlayGameRecord(id, OnReplayError, OnReplayDownloadFailed);
	            }
	        }
	    }

	    void INotificationCallBack.ReadDefendReplay(int i)
	    {
	        // The HasRead check grants the diamond reward once per message. The unread-count
	        // delegate below is still called on every call.
	        if (i < m_data.m_defenceReplays.Count && !m_data.m_defenceReplays[i].HasRead)
	        {
	            // Update data
	            if(m_data.m_defenceReplays[i].RewardDiamond > 0)
	            GameMgr.Data.userAsset.diamond += m_data.m_defenceReplays[i].RewardDiamond;
	            m_data.m_defenceReplays[i].SetRead();
	            ReadMsgReq(m_data.m_defenceReplays[i].MsgID, false);
	        }
	        m_unreadMsgChangedCallBack(UnReadCount);
	    }

	    void INotificationCallBack.DisplayDefendReplay(int i)
	    {
	        if(i < m_data.m_defenceReplays.Count)
	        {
	            string id = m_data.m_defenceReplays[i].ReplayID;
	            ReplayManager.DownloadAndPlayGameRecord(id, OnReplayError, OnReplayDownloadFailed);
	        }
	    }

	    void INotificationCallBack.GetReward(int i)
	    {

	    }

	    void INotificationCallBack.Quit()
	    {
	        m_ui.SetEnable(false);
	    }

	    public int UnReadCount
	    {
	        get { return m_data.UnReadCount; }
	    }

	    /// <summary>
	    /// ReadDefendReplay calls this delegate without checking it, so it must be set before the
	    /// UI can trigger a defence read.
	    /// </summary>
	    public void SetUnreadMsgChangedCallBack(UnreadMsgChangedDelegate callBack)
	    {
	        m_unreadMsgChangedCallBack = callBack;
	    }

	    public static NotificationMgr GetInstance()
	    {
	        if (m_instance == null)
	        {
	            m_instance = new NotificationMgr();
	        }
	        return m_instance;
	    }

	    public void RefreshData()
	    {
	        m_data.RefreshData();
	    }

	    public void InitUI()
	    {
	        if (m_ui == null)
	        {
	            m_ui = new NotificationUI(m_data, this);
	        }
	        m_ui.SetEnable(true);
	    }

	    public void Update()
	    {
	    }

	    public void Destroy()
	    {
	        if (m_ui != null)
	        {
	            m_ui.Destroy();
	        }
	        m_ui = null;
	    }

	    private void OnReplayDownloadFailed()
	    {
			UIAlert.ShowTip(UtilLocalization.GetDisplayName("ReplayFail"), UtilLocalization.GetDisplayDesc("ReplayDownloadFailed"), AlertStyle.Normal);
	    }

	    private void OnReplayError()
	    {
			UIAlert.ShowTip(UtilLocalization.GetDisplayName("ReplayFail"), UtilLocalization.GetDisplayDesc("ReplayFail"), AlertStyle.Normal);
	    }

	    private void ReadMsgReq(int id, bool localAttack)
	    {
	        ReadBattleMessageRequest req = new ReadBattleMessageRequest();
	        req.id = id;
	        // type is 1 for an attack message and 0 for a defence one.
	        req.type = localAttack ? 1 : 0;

	        GameServerAPI.Client.Game(req, HandleReadMsgCallback);
	    }

	    private void HandleReadMsgCallback(ReadBattleMessageResponse data)
	    {
	        // A nonzero ret is only logged; the balance is applied either way.
	        if (data.ret != 0)
	        {
	            UniLog.LogError("ReadBattleMessageResponse: " + data.ret);
	        }
			GameMgr.Data.SetByBalence(data.balance);
	    }
	}
}
